// Stand-in for UnityEngine.Application and its enums: paths under EngineHost.DataRoot, host-set platform switches, scene loading through the EngineHost registry.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
		WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, TizenPlayer = 23, PSP2 = 24, PS4 = 25,
		XboxOne = 27, SamsungTVPlayer = 28, WiiU = 30, tvOS = 31
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
		Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
		Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
		Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
		Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
		ChineseTraditional = 41, Unknown = 42, Hungarian = 18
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
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void ExternalCall(string functionName, params object[] args) { Debug.Log("Application.ExternalCall: " + functionName); }
	}
}
