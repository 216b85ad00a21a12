/// <summary>
/// Screens an ad can be tied to; None is the zero default.
/// </summary>
public enum ContextualAds
{
	None,
	Worldmap,
	Scorescreen,
	Market,
	Timewall
}
