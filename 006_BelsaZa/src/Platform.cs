/// <summary>
/// The platforms the game tells apart (see PlatformConfig).
/// </summary>
public enum Platform
{
	WebGL,
	Android,
	iOS,
	Windows_Editor,
	MacOS_Editor
}
