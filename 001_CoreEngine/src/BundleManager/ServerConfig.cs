/*
 * Asset holding the bundle server settings: placeholder values, bundle sources and per-platform
 * configs. CurrentBuildConfig picks the platform config for the running platform, or an index
 * stored in PlayerPrefs when the editor override is on, and CurrentProfile picks a profile inside
 * it. CurrentBundleLocations keeps the active sources that suit the current environment and
 * expands $(...) placeholders in their paths through Substitute, using the selected configs' names
 * for platform and profile. FileDownloadManager builds its file sources from that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Serialization;

namespace CoreEngine.BundleManager {
	public class ServerConfig : ScriptableObject {

		#region Constants

		/// <summary>
		/// PlayerPrefs keys. The override flag is on for any nonzero value, and the platform and
		/// profile indices default to 0.
		/// </summary>
		internal const string EditorBundleConfigOverrideKey = "ServerConfig.EditorBundleConfigOverride";
		internal const string PlatformOverrideKey = "ServerConfig.EditorBundleConfigOverride.Platform";
		internal const string ProfileOverrideKey = "ServerConfig.EditorBundleConfigOverride.Profile";
		internal const string BundleSourceKey = "ServerConfig.BundleSource";

		//Maximum time in milliseconds to wait for a query to complete
		private const int WWWDelayInMS = 1000;

		#endregion

		#region Enums

		public enum BundleLocation {
			URL = 0,
			Bundled,
			Editor,
			Network = URL, // the name the game's part reads
		}

		public enum EditorBundleSource {
			Network = 0,
			Local,
			Asset,
		}

		#endregion

		#region Serialized Fields

		[Serializable]
		internal struct BundleSourceEntry {
			public bool mActive;
			public BundleLocation mLocation;
			public string mPath;
		}

		[SerializeField]
		internal ScriptableStringDictionary mSettings;
		[SerializeField]
		[Reorderable]
		internal BundleSourceEntry[] mBundleSources = new BundleSourceEntry[0];
		[FormerlySerializedAs("ValidPlatforms")]
		[SerializeField]
		internal PlatformConfig[] mValidPlatforms = new PlatformConfig[0];
		[SerializeField]
		public bool UseStandaloneBundles = false;

		#endregion

		#region Private variables

		private ProfileConfig mCurrentProfile;

		#endregion

		#region Indexer

		public string this[string config] {
			get {
				// A missing key reads as an empty string instead of throwing.
				return mSettings.ContainsKey(config) ? mSettings[config] : String.Empty;
			}
			set {
				mSettings[config] = value;
			}
		}

		#endregion

		#region Public properties

		public static EditorBundleSource CurrentEditorBundleSource {
			get {
				var value = (EditorBundleSource)PlayerPrefs.GetInt(BundleSourceKey, (int)EditorBundleSource.Network);
				// Asset is an editor-only choice and a player treats it as Network, while Local is
				// kept as it is.
				if(!Application.isEditor && value == EditorBundleSource.Asset)
					value = EditorBundleSource.Network;

				return value;
			}

		}

		private static bool UseSpecificBundlesInEditor {
			get { return PlayerPrefs.GetInt(EditorBundleConfigOverrideKey, 0) != 0; }
		}

		private static int PlatformOverrideIndex { get { return PlayerPrefs.GetInt(PlatformOverrideKey, 0); } }

		private static int ProfileOverrideIndex { get { return PlayerPrefs.GetInt(ProfileOverrideKey, 0); } }

		internal ICollection<LocationInfo> CurrentBundleLocations {
			get {
				if(CurrentBuildConfig == null) {
					throw new UnityException("Plaform not supported: " + Application.platform);
				}
				if(CurrentProfile == null) {
					throw new UnityException("No profile found for: " + Application.platform);
				}

				var bundlesAddresses = new List<LocationInfo>(mBundleSources.Length);
				foreach(var source in mBundleSources) {
					if(!source.mActive)
						continue;

					switch(source.mLocation) {
						case ServerConfig.BundleLocation.URL:
							// This reads PlayerPrefs in players too, so a stored Local value drops
							// URL sources there as well.
							if(CurrentEditorBundleSource == EditorBundleSource.Network)
								bundlesAddresses.Add(new LocationInfo {
									mLocation = source.mLocation,
									mPath = Substitute(source.mPath)
								});
							break;

						case ServerConfig.BundleLocation.Editor:
							if(Application.isEditor)
								bundlesAddresses.Add(new LocationInfo {
									mLocation = source.mLocation,
									mPath = string.Format("file:///{0}", Substitute(source.mPath))
								});
							break;

						case ServerConfig.BundleLocation.Bundled:
							string path = Substitute(source.mPath);
							if(!Application.isEditor && (Application.platform == RuntimePlatform.Android)) {
								//On Android will need to use WWW Hack to check if this is a HTTP path or a Local Path.
								if(CheckAndroidLocalPath(path)) {
									bundlesAddresses.Add(new LocationInfo {
										mLocation = source.mLocation,
										mPath = path,
										mPrecision = BundleVersion.Precision.Minor,
									});
								}
							} else {
								//In other platform we can check if the path exists.
								if(Directory.Exists(path))
									bundlesAddresses.Add(new LocationInfo {
										mLocation = source.mLocation,
										mPath = string.Format("file:///{0}", path),
										mPrecision = BundleVersion.Precision.Minor,
									});
							}
							break;
					}
				}
				return bundlesAddresses;
			}
		}

		public ProfileConfig CurrentProfile {
			get {
				// The editor override indexes ProfileConfigs directly and bypasses
				// mCurrentProfile, so SetCurrentProfileByName has no visible effect while it is
				// on. An index past the end of the array throws.
				if(Application.isEditor && UseSpecificBundlesInEditor)
					return CurrentBuildConfig.ProfileConfigs[ProfileOverrideIndex];

				// The first profile is cached on first use. With no profiles the result is null
				// and is looked up again on every call.
				if(mCurrentProfile == null) {
					var profiles = CurrentBuildConfig.ProfileConfigs;
					mCurrentProfile = profiles.Length > 0 ? profiles[0] : null;
				}
				return mCurrentProfile;
			}
			private set {
				mCurrentProfile = value;
			}
		}

		public PlatformConfig CurrentBuildConfig {
			get {
				if(Application.isEditor && UseSpecificBundlesInEditor)
					return mValidPlatforms[PlatformOverrideIndex];

				// Returns the first config whose MatchingTargets contains the platform, or null
				// when none does; CurrentBundleLocations turns that null into an exception.
				return GetConfigForTarget(Application.platform);
			}
		}
		#endregion

		public struct LocationInfo {
			public BundleLocation mLocation;
			public string mPath;
			public BundleVersion.Precision mPrecision;
		}

		#region Public methods

		/// <summary>
		/// Matches on the asset name and the first match wins. On failure the current profile stays
		/// unchanged and null is returned.
		/// </summary>
		public ProfileConfig SetCurrentProfileByName(string profileName, bool errOnFail = true) {
			var profiles = CurrentBuildConfig.ProfileConfigs;
			for(int i = 0; i < profiles.Length; ++i)
				if(profiles[i].name == profileName) {
					CurrentProfile = profiles[i];
					return profiles[i];
				}

			if(errOnFail)
				Debug.LogError("Failed to find profile " + profileName + " for " + CurrentBuildConfig.name);

			return null;
		}
		#endregion

		#region Private and Internal methods Helpers

		private PlatformConfig GetConfigForTarget(RuntimePlatform target) {
			foreach(var config in mValidPlatforms)
				foreach(var validPlatform in config.MatchingTargets)
					if(validPlatform == target)
						return config;
			return null;
		}

		internal string Substitute(string source, string platform, string profile) {
			string ret = source;

			// Settings are replaced before the built-in names, so a setting value may itself
			// contain $(Platform) and still be expanded, and a setting keyed Platform takes
			// precedence over the built-in one. Example: with Root = "bundles/$(Platform)" and a
			// platform config named Android, "$(Root)/x" becomes "bundles/Android/x".
			foreach(var kvp in mSettings) {
				ret = ret.Replace("$(" + kvp.Key + ")", kvp.Value);
			}

			return ret.Replace("$(DataPath)", Application.dataPath)
				      .Replace("$(PersistentDataPath)", Application.persistentDataPath)
					  .Replace("$(StreamingAssetsPath)", Application.streamingAssetsPath)
					  .Replace("$(Platform)", platform)
					  .Replace("$(Profile)", profile);
		}

		private string Substitute(string source) {
			return Substitute(source, CurrentBuildConfig.name, CurrentProfile.name);
		}

		// In Android, on the main thread, it's not possible to use WWW without the risk of throwing an erroror leaving
		// the coroutine stuck (so never completing).  As such, this function query the file, wait till a certain timeout
		// and let it properly complete in another thread and in that way check if we have any error with it.  We need to
		// block here a bit, but not too much.
		private static bool CheckAndroidLocalPath(string path) {
			// The file name is appended with no separator, so path must already end with one.
			var www = new WWW(path + DownloadStrategy.BundleDataFileName);
			//Check every 10 milliseconds until the timeout is reached.
			for(int i = 0; i < WWWDelayInMS; i += 10) {
				if(www.isDone)
					break;
				
				Thread.Sleep(10);
			}
			// The error is read after the loop either way, so a request still pending at the
			// timeout is judged by whatever error it holds so far.
			return string.IsNullOrEmpty(www.error);
		}

		#endregion
	}

}
