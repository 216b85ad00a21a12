/// <summary>
/// Internal list of two ad providers; UnityAds is the zero default.
/// </summary>
internal enum AdProvider
{
	UnityAds,
	Supersonic
}
