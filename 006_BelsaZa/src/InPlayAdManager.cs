/*
 * Manages the one in-play ad for the mailbox. It caches the ad through the Chartboost wrapper
 * under a fixed location, wraps the fetched ad as the static CurrentAd, and clears and re-caches
 * it once used. CanShowAd applies daily limits from remote config and the saved user data.
 */
using System;
using ChartboostSDK;
using CoreEngine;
using UnityEngine;

public class InPlayAdManager : PersistentSceneSingleton<InPlayAdManager>
{
    private const string MailboxLocation = "Mailbox";
    public static AdNotif CurrentAd { get; private set; }
    public static bool HasCurrentAd { get { return CurrentAd != null; } }
    public static bool HasCachedAd { get { return ChartboostWrapper.HasInPlay(MailboxLocation); } }

    public static AdNotif GetNewAd()
    {
        CurrentAd = new AdNotif(ChartboostWrapper.GetInPlay(MailboxLocation));
        return CurrentAd;
    }

    /// <summary>
    /// Removes the current ad and requests a new one.
    /// </summary>
    public static void ConsumeAd()
    {
        CurrentAd = null;
        CacheAd();
    }

    public static void CacheAd()
    {
        ChartboostWrapper.CacheInPlay(MailboxLocation);
    }

    public static bool CanShowAd()
    {
        SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
        MailboxAdsConfig config = SwrveConfig.Get<MailboxAdsConfig>();
        DateTime prevDate = new DateTime(userData.LastMailboxAdViewedDate.Get());
        // On the first check of a new day, the seen counter resets and the stored date moves to
        // today's midnight; only cache presence decides then.
        if (prevDate.Date != TaldavexSingleton.CurrentTime.Date)
        {
            userData.DailyMailboxAdSeen.Value = 0;
            userData.LastMailboxAdViewedDate.Value = TaldavexSingleton.CurrentTime.Date.Ticks;
            return HasCachedAd;
        }

        // Example: last ad at 09:00 with 30 minutes between ads gives true after 09:30, if fewer
        // than the daily maximum were seen.
        return MarketController.IsGrinder() && HasCachedAd && userData.DailyMailboxAdSeen.Get() < config.MaxOffersPerDay && prevDate.AddMinutes(config.MinutesBetweenAds) < TaldavexSingleton.CurrentTime;
    }
}
