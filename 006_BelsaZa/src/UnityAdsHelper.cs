using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded videos, from the provider the remote config picks (Supersonic, else Unity Ads).
/// CanShowAd says whether the player may see one in a context (VideoAdsConfig: payers, sessions
/// and days played, views left today) and whether one is loaded; ShowVideoAd plays it and calls
/// the ad's callback with true only when it was watched to the end, which is when it counts as a
/// view.
/// </summary>
public static class UnityAdsHelper
{
    private const string ViewCountKey = "VideoAds_{0}_Count";
    private const string ViewDayKey = "VideoAds_{0}_Day";

    /// <summary>
    /// Raised after each video's callback, watched or not.
    /// </summary>
    public static event Action OnVideoClosed = delegate { };

    public static AdDisponibility CanShowAd(ContextualAds context)
    {
        VideoAdsConfig config = SwrveConfig.Get<VideoAdsConfig>();
        SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();

        if (config.HideForPayers && user.HasPlayerAlreadyBought.Get())
        {
            return AdDisponibility.Hidden;
        }
        if (user.Sessions.Get() < config.SessionToStart)
        {
            return AdDisponibility.Hidden;
        }
        if ((TaldavexSingleton.CurrentTime - DateTime.FromBinary(user.FirstPlayedDate.Get())).TotalDays < config.DaysToStart)
        {
            return AdDisponibility.Hidden;
        }
        if (GetViewCount(context) >= GetMaxViewCount(config, context))
        {
            return AdDisponibility.Hidden;
        }

        return IsVideoReady() ? AdDisponibility.Available : AdDisponibility.Unavailable;
    }

    /// <summary>
    /// Videos watched to the end in the context today.
    /// </summary>
    public static int GetViewCount(ContextualAds context)
    {
        if (PlayerPrefs.GetString(string.Format(ViewDayKey, context), string.Empty) != Today)
        {
            return 0;
        }
        return PlayerPrefs.GetInt(string.Format(ViewCountKey, context), 0);
    }

    public static void ShowVideoAd(AdDescription ad)
    {
        if (!UseSupersonic)
        {
            Advertisement.Show(null, new ShowOptions
            {
                resultCallback = (result) => OnVideoEnded(ad, result == ShowResult.Finished)
            });
            return;
        }

        if (SupersonicWrapper.Instance == null)
        {
            OnVideoEnded(ad, false);
            return;
        }

        bool rewarded = false;
        Action onRewarded = () => { rewarded = true; };
        Action onClosed = null;
        onClosed = () =>
        {
            SupersonicWrapper.OnRewardVideoEvent -= onRewarded;
            SupersonicWrapper.OnRewardVideoClosed -= onClosed;
            OnVideoEnded(ad, rewarded);
        };
        SupersonicWrapper.OnRewardVideoEvent += onRewarded;
        SupersonicWrapper.OnRewardVideoClosed += onClosed;
        SupersonicWrapper.ShowRewardVideo();
    }

    private static bool UseSupersonic
    {
        get { return SwrveConfig.Get<SupersonicSwitchConfig>().UseSupersonic; }
    }

    private static bool IsVideoReady()
    {
        if (UseSupersonic)
        {
            return SupersonicWrapper.Instance != null && SupersonicWrapper.Instance.IsRewardVideoReady;
        }
        return Advertisement.IsReady();
    }

    private static string Today
    {
        get { return TaldavexSingleton.CurrentTime.Date.ToString("yyyy-MM-dd"); }
    }

    private static int GetMaxViewCount(VideoAdsConfig config, ContextualAds context)
    {
        switch (context)
        {
            case ContextualAds.Market:
                return config.MarketEnergyQuantity;
            case ContextualAds.Worldmap:
                return config.WorldmapQuantity;
            case ContextualAds.Scorescreen:
                return config.ScorescreenQuantity;
            case ContextualAds.Timewall:
                return config.TimewallQuantity;
            default:
                return 0;
        }
    }

    private static void OnVideoEnded(AdDescription ad, bool isFinished)
    {
        if (isFinished)
        {
            PlayerPrefs.SetInt(string.Format(ViewCountKey, ad.Context), GetViewCount(ad.Context) + 1);
            PlayerPrefs.SetString(string.Format(ViewDayKey, ad.Context), Today);
            PlayerPrefs.Save();
            TaldavexSingleton.Context.CurrentUser.Get().TotalViewCount.Value++;
        }

        if (ad.Callback != null)
        {
            ad.Callback(isFinished);
        }
        OnVideoClosed();
    }
}
