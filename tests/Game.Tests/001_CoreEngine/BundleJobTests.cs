using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CoreEngine.BundleManager;
using UnityEngine;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.CoreEngine
{
	/// <summary>
	/// 001 jobs on a bundle server that is a local folder reached through file://: bundle download
	/// and cache, loading an asset by name, plain-file download.
	/// </summary>
	[Collection("Engine")]
	public class BundleJobTests
	{
		public BundleJobTests()
		{
			ResetWithBundleServer("BundleJobTests");
		}

		/// <summary>
		/// Resets the engine to a fresh data root holding a bundle server folder: two bundles, one
		/// listed but absent, and one plain file.
		/// </summary>
		internal static void ResetWithBundleServer(string testName)
		{
			TestEngine.Reset(testName);
			Write("BMConfiger.json", "{\"bundleSuffix\":\"unity3d\",\"downloadThreadsCount\":1,\"downloadRetryTime\":1}");
			// absent is listed here, but no Common/absent.unity3d is ever written, so its download
			// ends in the Failed state in the first test.
			Write("BundleData.json",
				"{\"heroes\":{\"size\":20,\"version\":{\"maj\":1,\"min\":2,\"rev\":0},\"resourceType\":\"Common\"}," +
				"\"props\":{\"size\":10,\"version\":{\"maj\":1,\"min\":0,\"rev\":0},\"resourceType\":\"Common\"}," +
				"\"absent\":{\"size\":10,\"version\":{\"maj\":1,\"min\":0,\"rev\":0},\"resourceType\":\"Common\"}}");
			// Each line of a bundle file is an asset name that the tests look up: Detective and
			// Suspect in heroes, and Lamp in props.
			Write("Common/heroes.unity3d", "Detective\nSuspect\n");
			Write("Common/props.unity3d", "Lamp\n");
			// A catalog line gives a file name, its path on the server and, after the semicolon, a
			// number that matches the file's byte count here (5 for hello).
			Write("FileData.txt", "notes=docs/notes.txt;5\n");
			Write("docs/notes.txt", "hello");
		}

		[Fact]
		public void DownloadsListedBundlesAndKeepsThemCachedForTheNextStart()
		{
			var strategy = StartBundleScene();
			var finished = new List<IDownload>();
			// The callback runs for the failed bundle too, because the wait below needs all three
			// calls.
			DownloadManager.FetchAssetBundle("heroes", finished.Add);
			DownloadManager.FetchAssetBundle("props", finished.Add);
			DownloadManager.FetchAssetBundle("absent", finished.Add);

			Assert.True(EngineHost.RunUntil(() => finished.Count == 3, 300));
			Assert.Equal(DownloadState.Completed, DownloadManager.GetDownloadState("heroes"));
			Assert.Equal(DownloadState.Completed, DownloadManager.GetDownloadState("props"));
			Assert.Equal(DownloadState.Failed, DownloadManager.GetDownloadState("absent"));
			Assert.True(DownloadManager.GetAssetBundleByName("heroes").Contains("Suspect"));

			// The next start reads the cache-version file written in the background and finds
			// both bundles in the cache.
			var versionFile = Path.Combine(Application.temporaryCachePath, "CachedVersions.bin");
			// A file that already has content may still be mid-write, so the pause that follows
			// gives the background writer time to finish before the first session is torn down.
			Assert.True(EngineHost.RunUntil(() => File.Exists(versionFile) && new FileInfo(versionFile).Length > 0, 300));
			System.Threading.Thread.Sleep(200);
			// Destroy takes effect at the end of a frame, so one Step removes the old strategy
			// before the new one starts and reads the version file.
			UnityEngine.Object.Destroy(strategy.gameObject);
			EngineHost.Step();
			StartBundleScene();
			Assert.Equal(DownloadState.Cached, DownloadManager.GetDownloadState("heroes"));
			Assert.Equal(DownloadState.Cached, DownloadManager.GetDownloadState("props"));

			// Unloading a bundle that is only cached keeps it cached, and it still loads.
			DownloadManager.UnloadAssetBundle("heroes");
			Assert.Equal(DownloadState.Cached, DownloadManager.GetDownloadState("heroes"));
			var fetched = false;
			DownloadManager.FetchAssetBundle("heroes", d => fetched = true);
			Assert.True(EngineHost.RunUntil(() => fetched, 300));
			Assert.True(DownloadManager.GetAssetBundleByName("heroes").Contains("Detective"));
		}

		[Fact]
		public void LoadsAndInstantiatesAnAssetByNameFromALoadedBundle()
		{
			StartBundleScene();
			new GameObject("Loader").AddComponent<DownlodAssetLoader>();
			var done = false;
			DownloadManager.FetchAssetBundle("heroes", d => done = true);
			Assert.True(EngineHost.RunUntil(() => done, 300));

			// Suspect is in heroes, the only bundle fetched here. Lamp is in props, which this
			// test never fetches, so loading it gives null.
			var asset = AssetLoader.LoadAsset<GameObject>("Suspect");
			var copy = AssetLoader.Instantiate<GameObject>("Suspect");

			Assert.Equal("Suspect", asset.name);
			Assert.NotNull(copy);
			Assert.NotSame(asset, copy);
			Assert.Null(AssetLoader.LoadAsset<GameObject>("Lamp"));
		}

		[Fact]
		public void DownloadsAListedFileIntoTheCacheFolderTwice()
		{
			StartBundleScene();
			StartFileDownloadManager();
			var paths = new List<string>();

			// The second argument names the cache subfolder. The file lands at
			// temporaryCachePath/texts/notes.txt, named after the last part of its catalog path,
			// and the repeat download reports that same path again.
			DownloadManager.DownloadFile("notes", "texts", null, paths.Add);
			Assert.True(EngineHost.RunUntil(() => paths.Count == 1, 300));
			DownloadManager.DownloadFile("notes", "texts", null, paths.Add);
			Assert.True(EngineHost.RunUntil(() => paths.Count == 2, 300));

			var expected = Path.Combine(Application.temporaryCachePath, "texts", "notes.txt");
			Assert.Equal(new[] { expected, expected }, paths);
			Assert.Equal("hello", File.ReadAllText(expected));
		}

		[Fact]
		public void ReadsFileCatalogEntriesPastBlankLines()
		{
			// Blank lines before and between catalog entries are skipped, so the later entry is still known.
			Write("FileData.txt", "\nnotes=docs/notes.txt;5\n\nsketch=docs/sketch.txt;3\n");
			Write("docs/sketch.txt", "ink");
			StartBundleScene();
			// Two known files are expected because this catalog lists notes and sketch.
			StartFileDownloadManager(2);
			var paths = new List<string>();

			DownloadManager.DownloadFile("sketch", "texts", null, paths.Add);
			Assert.True(EngineHost.RunUntil(() => paths.Count == 1, 300));

			Assert.Equal("ink", File.ReadAllText(Path.Combine(Application.temporaryCachePath, "texts", "sketch.txt")));
		}

		/// <summary>
		/// The scene object holding the bundle strategy, with its serialized server settings;
		/// returns once the bundle lists are read.
		/// </summary>
		internal static DownloadStrategy StartBundleScene()
		{
			var strategy = new GameObject("Bundles").AddComponent<DownloadStrategy>();
			// The server settings go straight into the private mServerConfig field before any
			// frame runs, in place of values set in a scene.
			SetField(strategy, "mServerConfig", MakeServerConfig());
			Assert.True(EngineHost.RunUntil(() => DownloadManager.Initialized && strategy.Initialized, 300));
			return strategy;
		}

		private static FileDownloadManager StartFileDownloadManager(int knownFiles = 1)
		{
			var files = new GameObject("Files").AddComponent<FileDownloadManager>();
			SetField(files, "mServerConfig", MakeServerConfig());
			// The manager counts as ready once its one configured source has read the catalog and
			// knows knownFiles entries.
			Assert.True(EngineHost.RunUntil(() => files.Sources.Count == 1 && files.Sources[0].KnownFiles.Count == knownFiles, 300));
			return files;
		}

		/// <summary>
		/// The config has one profile and one platform that matches the running platform. Its
		/// single active URL source points at the server folder under the persistent data path,
		/// through the Folder setting and the $(...) placeholders.
		/// </summary>
		internal static ServerConfig MakeServerConfig()
		{
			var profile = ScriptableObject.CreateInstance<ProfileConfig>();
			profile.name = "Live";
			var platform = ScriptableObject.CreateInstance<global::CoreEngine.BundleManager.PlatformConfig>();
			platform.name = "Desktop";
			platform.MatchingTargets = new[] { Application.platform };
			platform.ProfileConfigs = new[] { profile };
			var config = ScriptableObject.CreateInstance<ServerConfig>();
			config.mSettings = ScriptableObject.CreateInstance<ScriptableStringDictionary>();
			config.mSettings["Folder"] = "server";
			config.mValidPlatforms = new[] { platform };
			config.mBundleSources = new[]
			{
				new ServerConfig.BundleSourceEntry { mActive = true, mLocation = ServerConfig.BundleLocation.URL, mPath = "file://$(PersistentDataPath)/$(Folder)/" },
			};
			return config;
		}
	}
}
