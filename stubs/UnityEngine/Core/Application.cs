// Stand-in for UnityEngine.Application and its enums: paths under EngineHost.DataRoot, host-set platform switches, scene loading through the EngineHost registry.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public sealed partial class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get; set; }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isWebPlayer { get { return platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer; } }
		/// <summary>
		/// Always true, even with isEditor set, whereas Unity gives false in the editor outside
		/// Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		public static string persistentDataPath { get { return EngineHost.PathUnder("persistent"); } }
		public static string temporaryCachePath { get { return EngineHost.PathUnder("cache"); } }
		public static string streamingAssetsPath { get { return EngineHost.PathUnder("StreamingAssets"); } }
		public static string dataPath { get { return EngineHost.PathUnder("data"); } }

		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0";

		public static string loadedLevelName { get { return Runtime.sLoadedLevelName; } }
		public static int loadedLevel { get { return Runtime.sLoadedLevel; } }

		public static void LoadLevel(string name) { Runtime.LoadLevel(name, false); }
		public static void LoadLevel(int index) { Runtime.LoadLevel(EngineHost.SceneName(index), false); }
		public static void LoadLevelAdditive(string name) { Runtime.LoadLevel(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Runtime.LoadLevelAsync(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Runtime.LoadLevelAsync(name, true); }

		public static void Quit() { Runtime.Quit(); }
		/// <summary>
		/// Only logs the address, while Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Only logs the function name and drops args, while Unity calls that function in the
		/// hosting web page.
		/// </summary>
		public static void ExternalCall(string functionName, params object[] args) { Debug.Log("Application.ExternalCall: " + functionName); }
	}
}
