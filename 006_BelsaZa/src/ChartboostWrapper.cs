using ChartboostSDK;

/// <summary>
/// The game's calls to Chartboost in-play ads, by location name.
/// </summary>
public static class ChartboostWrapper
{
    public static void CacheInPlay(string location)
    {
        Chartboost.cacheInPlay(CBLocation.locationFromName(location));
    }

    public static bool HasInPlay(string location)
    {
        return Chartboost.hasInPlay(CBLocation.locationFromName(location));
    }

    public static CBInPlay GetInPlay(string location)
    {
        return Chartboost.getInPlay(CBLocation.locationFromName(location));
    }
}
