using UnityEngine;

public class ServerConstants : MonoBehaviour
{
		public enum ResourceType
		{
				Undefined,
				Case,
				Scene,
				Dialog,
				Config,
				HiddenObjectScene,
		}

		public static string EditorFolder = "file://" + Application.dataPath + "/AssetBundles/WebPlayer";

		public static string AndroidFolder = "https://assets.example/AssetBundles/Android";
		public static string iOSFolder = "https://assets.example/AssetBundles/iOS";
		public static string WebPlayerFolder = "https://assets.example/AssetBundles/WebPlayer";

		public static string ScenesSuffix = "/Scenes/";
		public static string CasesSuffix = "/Cases/";
		public static string DialogsSuffix = "/Dialogs/";
		public static string ConfigsSuffix = "/Configs/";
		public static string HiddenObjectScenesSuffix = "/HiddenObjectScenes/";

		public const string StandardExtansion = ".unity3d";

		/// <summary>
		/// Returns AndroidFolder regardless of the running platform.
		/// </summary>
		public static string CurrentPlatformFolder {
				get {
						return AndroidFolder;
				}
		}

		public static string SceneFolder {
				get { return CurrentPlatformFolder + ScenesSuffix; }
		}

		public static string CasesFolder {
				get { return CurrentPlatformFolder + CasesSuffix; }
		}

		public static string DialogsFolder {
				get { return CurrentPlatformFolder + DialogsSuffix; }
		}

		public static string HiddenObjectScenesFolder {
				get { return CurrentPlatformFolder + HiddenObjectScenesSuffix; }
		}

		public static string ConfigFolder {
				get { return CurrentPlatformFolder + ConfigsSuffix; }
		}

		/// <summary>
		/// Example: Scene yields AndroidFolder + "/Scenes/". A type with no case here, such as
		/// Undefined, gets the platform folder with a single trailing slash.
		/// </summary>
		public static string GetFolderByResourceType (ResourceType type)
		{
				switch (type) {
				case ResourceType.Case:
						return CasesFolder;
				case ResourceType.Scene:
						return SceneFolder;
				case ResourceType.Dialog:
						return DialogsFolder;
				case ResourceType.HiddenObjectScene:
						return HiddenObjectScenesFolder;
				default:
						return CurrentPlatformFolder + "/";
				}
		}
}
