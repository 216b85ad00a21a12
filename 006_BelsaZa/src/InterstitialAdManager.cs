using System;

/// <summary>
/// Full-screen ads between scenes, through Supersonic. CacheAd asks for one to be loaded;
/// AttemptDisplayAd shows it when loaded and then goes on with the caller's flow. OnDisplay is
/// raised as the ad shows, ADCallback once it is done.
/// </summary>
public static class InterstitialAdManager
{
    public static event Action OnDisplay = delegate { };
    public static event Action ADCallback = delegate { };

    private static bool sInterstitialsInitialized;

    /// <summary>
    /// Ads after a hidden-object scene go to players who have never paid.
    /// </summary>
    public static bool DisplayAdAfterHO
    {
        get { return MarketController.IsGrinder(); }
    }

    public static bool IsCachedAdReady(string location)
    {
        return SupersonicWrapper.Instance != null && SupersonicWrapper.Instance.IsInterstitialReady;
    }

    public static void CacheAd(string location)
    {
        if (!sInterstitialsInitialized && SupersonicWrapper.Instance != null)
        {
            sInterstitialsInitialized = true;
            SupersonicWrapper.InitInterstitial();
        }
    }

    /// <summary>
    /// Shows the loaded ad, if any, then calls onDone.
    /// </summary>
    public static void AttemptDisplayAd(Action onDone, string location)
    {
        if (IsCachedAdReady(location))
        {
            OnDisplay();
            SupersonicWrapper.DisplayInterstitial();
            TaldavexSingleton.Context.CurrentUser.Get().HoPlayedSinceLastAd.Set(0);
            ADCallback();
        }

        onDone();
    }
}
