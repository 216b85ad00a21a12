/*
 * Sets up the download configuration files and a two-object story: a cinematic that leads to a
 * dialogue. It then starts the file download manager, queues the story's tasks and loads the
 * cinematic scene, which the test builds itself. A PlayMaker event hook records the events sent
 * during the run and is restored at the end. The test expects the video to be fetched into the
 * temporary cache, played, deleted, and the dialogue task loaded next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using CoreEngine.BundleManager;
using Game.Tests.CoreEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// A cinematic task: the cinematic scene's CinematicController downloads the video the story
	/// names, plays it (the movie stand-in finishes at once), deletes it and hands on to the next
	/// queued task.
	/// </summary>
	[Collection("Engine")]
	public class CinematicTests
	{
		public CinematicTests()
		{
			TestEngine.Reset("CinematicTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
			// The bundle manager config uses a single download thread.
			Write("BMConfiger.json", "{\"bundleSuffix\":\"unity3d\",\"downloadThreadsCount\":1,\"downloadRetryTime\":1}");
			Write("BundleData.json", "{}");
			// Maps the video name the story uses to its path under "videos"; the download manager
			// must list this single entry before the story starts.
			Write("FileData.txt", "Intro_Cinematic_Video=videos/Intro_Cinematic_Video.mp4;5\n");
			Write("videos/Intro_Cinematic_Video.mp4", "movie");
		}

		/// <summary>
		/// Registers a story object by id, with its template, fragment name and the ids it leads
		/// to.
		/// </summary>
		static ObjectData Add(uint id, ushort template, string fragmentName, params uint[] outputs)
		{
			var data = new ObjectData { ObjectId = id, PrototypeId = template, TechnicalName = "Obj" + id };
			data.Properties["FragmentName"] = fragmentName;
			data.Outputs.AddRange(outputs);
			ObjectStore.Add(data);
			return data;
		}

		[Fact]
		public void TheCinematicPlaysItsDownloadedVideoThenHandsOnToTheNextTask()
		{
			// Object 10 leads to 11. Its VideoName must match the key in FileData.txt for the
			// download to find the file.
			Add(10, BaseCinematic.TemplateId, "Intro", 11).Properties["VideoName"] = "Intro_Cinematic_Video";
			Add(11, BaseDialogue.TemplateId, "Dialog_After_Intro").Properties["DialogType"] = 2;

			TestGame.Start();
			var events = new List<string>();
			// The previous hook is kept so that the finally block can restore it even when an
			// assertion fails.
			var previousHook = PlayMakerFSM.EventSent;
			PlayMakerFSM.EventSent = (fsm, name) => events.Add(name);
			try
			{
				var navigation = new GameObject("NavigationController").AddComponent<NavigationController>();
				SetField(navigation, "mPlayMakerFSM", navigation.gameObject.AddComponent<PlayMakerFSM>());
				// The download objects of the boot scenes, kept across scene loads.
				UnityEngine.Object.DontDestroyOnLoad(BundleJobTests.StartBundleScene().gameObject);
				var files = new GameObject("Files").AddComponent<FileDownloadManager>();
				UnityEngine.Object.DontDestroyOnLoad(files.gameObject);
				SetField(files, "mServerConfig", BundleJobTests.MakeServerConfig());
				// Waits until there is one source that knows the single file from FileData.txt.
				Assert.True(EngineHost.RunUntil(() => files.Sources.Count == 1 && files.Sources[0].KnownFiles.Count == 1, 300));

				NavigationController.CurrentCase = "Case_Intro";
				ArticyWrapper.SetupRepository("Case_Intro", true);
				var tasks = GameData.Instance.GetAllTaskData();
				// The tasks are reversed before queueing, and LoadNextQueuedScene must then give
				// the cinematic task, as the type check below requires.
				tasks.Reverse();
				NavigationController.SetupQueuedTasks(tasks);
				Assert.True(NavigationController.LoadNextQueuedScene());
				var cinematic = Assert.IsType<CinematicData>(NavigationController.CurrentTaskData);

				CinematicScene scene = null;
				// The factory runs when the scene loads and keeps the built scene so its player
				// can be checked.
				EngineHost.RegisterScene("CinematicScene", () => scene = new CinematicScene());
				// The navigation graph (scene data) loads the scene the task names.
				Scenes.Cinematic.LoadLevel().Done();

				// The video is fetched into the cache, played, then deleted; the next task loads.
				var video = Path.Combine(Application.temporaryCachePath, "cinematic", "Intro_Cinematic_Video.mp4");
				// The played path is the temporary cache folder, then "cinematic", then the file
				// name.
				Assert.True(EngineHost.RunUntil(() => scene != null && scene.Player.Path == video, 300));
				Assert.True(EngineHost.RunUntil(() => NavigationController.CurrentTaskData != cinematic, 30));
				// After playback the downloaded video must be gone from the cache.
				Assert.False(File.Exists(video));
				Assert.False(scene.Player.gameObject.activeSelf);
				Assert.Equal("Dialog_After_Intro", NavigationController.CurrentTaskData.TaskName);
				Assert.True(ArticyWrapper.IsFragmentCompleted(cinematic.Cinematic));
				// Two "OnCheckForDownload" events are expected in total; waiting first keeps the
				// order check from racing the frame loop.
				Assert.True(EngineHost.RunUntil(() => events.Count == 2, 60));
				Assert.Equal(new[] { "OnCheckForDownload", "OnCheckForDownload" }, events);
			}
			finally
			{
				PlayMakerFSM.EventSent = previousHook;
			}
		}

		/// <summary>
		/// The objects of the cinematic scene with their serialized values.
		/// </summary>
		sealed class CinematicScene
		{
			/// <summary>
			/// The movie player object, exposed so the test can read the path it plays and whether
			/// it is active.
			/// </summary>
			public readonly MobileMovieTexture Player;

			public CinematicScene()
			{
				var root = new GameObject("CinematicScene");
				// The root stays inactive while fields are set, so the components' Awake and
				// OnEnable run only after activation at the end, with every reference already in
				// place.
				root.SetActive(false);
				var controller = Child(root, "CinematicController").AddComponent<CinematicController>();
				SetField(controller, "mMobileMovieStrat", new CinematicController.MobileMovieStrategy());
				SetField(controller, "mWebGLMovieStrat", new CinematicController.WebGLMovieStrategy());
				SetField(controller, "mSplashscreen", Child(root, "Splashscreen"));
				SetField(controller, "mAnimEnd", Child(root, "AnimEnd").AddComponent<ActionAnimEnd>());
				var captions = Child(root, "Captions").AddComponent<Animation>();
				// The captions get a one-second clip.
				captions.clip = new AnimationClip { name = "Captions", length = 1f };
				SetField(controller, "mCaptions", captions);
				var bar = Child(root, "ProgressBar").AddComponent<SimpleProgressBar>();
				SetField(bar, "mProgressSprite", Child(bar.gameObject, "Fill").AddComponent<Image>());
				SetField(controller, "mProgressBar", bar);
				var skip = Child(root, "SkipIndicator").AddComponent<SkipIndicator>();
				SetField(skip, "mMobileCursor", Child(skip.gameObject, "Mobile"));
				SetField(skip, "mDesktopCursor", Child(skip.gameObject, "Desktop"));
				SetField(controller, "mSkipIndicator", skip);
				Player = Child(root, "MoviePlayer").AddComponent<MobileMovieTexture>();
				SetField(controller, "mMoviePlayerGO", Player.gameObject);
				SetField(controller, "mMoviePlane", Child(root, "MoviePlane"));
				SetField(controller, "mMovieImage", Child(root, "MovieImage"));
				root.SetActive(true);
			}
		}
	}
}
