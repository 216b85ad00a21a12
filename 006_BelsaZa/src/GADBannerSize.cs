/// <summary>
/// Banner sizes start at 1, so default(GADBannerSize) is the unnamed value 0.
/// </summary>
public enum GADBannerSize
{
	BANNER = 1,
	SMART_BANNER,
	FULL_BANNER,
	LEADERBOARD,
	MEDIUM_RECTANGLE
}
