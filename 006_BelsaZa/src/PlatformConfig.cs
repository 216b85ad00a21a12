using UnityEngine;

/// <summary>
/// The platform the game runs on, read from the engine unless a cheat simulates another one.
/// The Mac editor stands for the mobile builds and the Windows editor for the desktop (WebGL)
/// one: the "Desktop GUI" cheat switches between them.
/// </summary>
public static class PlatformConfig
{
	private static bool mIsSimulated = false;
	private static Platform mSimulatedPlatform;

	public static Platform CurrentPlatform
	{
		get
		{
			if (mIsSimulated)
			{
				return mSimulatedPlatform;
			}

			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return Platform.Android;
				case RuntimePlatform.IPhonePlayer:
					return Platform.iOS;
				case RuntimePlatform.WindowsEditor:
					return Platform.Windows_Editor;
				case RuntimePlatform.OSXEditor:
					return Platform.MacOS_Editor;
				default:
					return Platform.WebGL;
			}
		}
	}

	public static bool IsMobile
	{
		get
		{
			Platform platform = CurrentPlatform;
			return platform == Platform.Android || platform == Platform.iOS || platform == Platform.MacOS_Editor;
		}
	}

	public static float ScreenDpi
	{
		get { return Screen.dpi; }
	}

	public static void SimulatePlatformSpecificConfig(Platform platform)
	{
		mSimulatedPlatform = platform;
		mIsSimulated = true;
	}
}
