/*
 * Keeps analytics counters, flags and names for one user as datums looked up by string key and
 * created with a default value on first access. It also merges them with other user, settings and
 * platform state into one user-properties payload. Callers take the datum a getter returns and
 * read or write it through Get() and Set(). Apart from the booster tally and FirstVersionPlayed,
 * this class only reads the values it declares. The static LogUserProperties method finds the
 * current user's MetricsData and builds a dictionary of wire names to values. It adds the
 * conditional entries, then passes the whole dictionary to FenteRa analytics in a single
 * SetUserData call.
 */
namespace SaveData
{
    using Taldavex.Data;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Debug = IDebug;

    /// <summary>
    /// For data tracking of metrics and analytics. This is to avoid constant writing of
    /// UserData Scripts.
    /// </summary>
    public class MetricsData : DataComponent
    {
        /// <summary>
        /// Divisor for the case mastery share in LogUserProperties: a case holding 30 cached stars
        /// gives 30 / 45 = 0.667, which "P1" formats as about 66.7%. Nothing limits the ratio, so
        /// 50 stars would show about 111.1%.
        /// </summary>
        private const int StarTotalPerCase = 45;

        /// <summary>
        /// No parsing happens here. Whatever DataComponent does with json, or with the default
        /// null, decides which values exist before the getters below run.
        /// </summary>
        public MetricsData(IDictionary<string, object> json = null)
            : base(json)
        { }

        /// <summary>
        /// The get-or-create pattern written out: HasDatum checks the key, and a CachedDatum with
        /// an empty-dictionary factory goes into mDatums only when the key is missing. The typed
        /// lookup then returns the entry under that key, so repeated reads reach the same datum.
        /// </summary>
        private Datum<Dictionary<string, int>> TimewallCompletionType
        {
            get
            {
                if (!this.HasDatum("TimewallCompletionType"))
                {
                    // The factory builds a new Dictionary each time it is called, so no two datums
                    // share one default instance.
                    this.mDatums["TimewallCompletionType"] = new CachedDatum<Dictionary<string, int>>(1, "TimewallCompletionType", () => {
                        return new Dictionary<string, int>();
                    }, this);
                }

                // The generic argument must match the stored CachedDatum<Dictionary<string, int>>
                // type exactly; the property then exposes it through the Datum base type.
                return this.GetDatum<CachedDatum<Dictionary<string, int>>>("TimewallCompletionType");
            }
        }

        #region NumberOfHOPlayed
        /// <summary>
        /// Sent as NB_HO_Played. Like the other int counters here, it starts at 0 when
        /// GetOrCreateCachedDatum first creates it.
        /// </summary>
        public Datum<int> NumberOfHOPlayed
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfHOPlayed", () => {
                    return 0;
                });
            }
        }
        #endregion
        
        #region HoPlayedAtLastBooster
        /// <summary>
        /// The key string passed to the helper, not the property name, is what the datum is stored
        /// under. Renaming a property alone leaves its key, and so its stored value, unchanged.
        /// </summary>
        public Datum<int> HoPlayedAtLastBooster
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "HoPlayedAtLastBooster", () => {
                    return 0;
                });
            }
        }
        #endregion
        
        #region NumberOfFacebookShare
        /// <summary>
        /// Sent under the wire name FacebookShareCount.
        /// </summary>
        public Datum<int> NumberOfFacebookShare
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfFacebookShare", () => {
                    return 0;
                });
            }
        }
        #endregion

        #region NumberOfIAP
        public Datum<int> NumberOfIAP
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfIAP", () => {
                    return 0;
                });
            }
        }
        #endregion

        #region HighestScore
        /// <summary>
        /// HighestScore and HighestScoreHOName are separate datums with nothing linking them.
        /// Whoever records a new best must set both, or the logged score and scene name will
        /// disagree.
        /// </summary>
        public Datum<int> HighestScore
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "HighestScore", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region HighestHOName
        public Datum<string> HighestScoreHOName
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<string>(1, "HighestScoreHOName", () => {
                    return string.Empty;
                });
            }
        }
        #endregion
        #region Lowest Score
        /// <summary>
        /// LowestScore also defaults to 0, so a logged HO_lowest_score of 0 together with an empty
        /// scene name can simply mean nothing was ever recorded.
        /// </summary>
        public Datum<int> LowestScore
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "LowestScore", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region Lowest HO Name
        public Datum<string> LowestScoreHOName
        {
            get
            {
                return this.GetOrCreateCachedDatum<string>(1, "LowestScoreHOName", () => {
                    return string.Empty;
                });
            }
        }
        #endregion
        #region DailyGiftMax
        /// <summary>
        /// Sent unchanged under the wire name DailyGiftMaxDays.
        /// </summary>
        public Datum<int> DailyGiftMaxDays
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "DailyGiftMaxDays", () =>
                {
                    return 0;
                });
            }
        }

        #region ConnectedFacebookOnce
        /// <summary>
        /// Sent straight as a boolean under ConnectedFacebook, unlike the starter pack and rate-app
        /// flags, which go through YesNoNAMetricsTag.
        /// </summary>
        public Datum<bool> ConnectedFacebookOnce
        {
            get
            {
                return this.GetOrCreateCachedDatum<bool>(1, "ConnectedFacebookOnce", () =>
                {
                    return false;
                });
            }
        }

        /// <summary>
        /// Maps two flags to a three-way tag. isActive false gives "N/A" whatever isYes holds, so
        /// (false, true) is still "N/A". (true, true) gives "Yes" and (true, false) gives "No". It
        /// reads no instance state.
        /// </summary>
        public string YesNoNAMetricsTag(bool isActive, bool isYes)
        {
            if (!isActive)
            {
                return "N/A";
            }
            else if (isYes)
            {
                return "Yes";
            }
            return "No";
        }
        #endregion

        #endregion
        #region Starter Pack Bought?
        /// <summary>
        /// Paired with StarterPackFirstInAppSeen in the StarterPack tag. A purchase shows as Yes
        /// only when the first in-app was seen; otherwise the tag is N/A even if this flag is true.
        /// </summary>
        public Datum<bool> StarterPackBought
        {
            get
            {
                return this.GetOrCreateCachedDatum<bool>(1, "StarterPackBought", () =>
                {
                    return false;
                });
            }
        }
        #endregion
        #region Starter Pack First In_App Triggered?
        public Datum<bool> StarterPackFirstInAppSeen
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<bool>(1, "StarterPackFirstInAppSeen", () => {
                    return false;
                });
            }
        }
        #endregion
        #region Starter Pack Second In_App Triggered?
        public Datum<bool> StarterPackSecondInAppSeen
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<bool>(1, "StarterPackSecondInAppSeen", () => {
                    return false;
                });
            }
        }
        #endregion
        #region QuestsCompleted
        /// <summary>
        /// This counter and the quest reward totals below are sent under wire names identical to
        /// their keys.
        /// </summary>
        public Datum<int> QuestsCompleted
        {
            get
            { 
                return this.GetOrCreateCachedDatum<int>(1, "QuestsCompleted", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region QuestRewardEnergy
        public Datum<int> QuestRewardEnergy
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "QuestRewardEnergy", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region QuestRewardCoins
        public Datum<int> QuestRewardCoins
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "QuestRewardCoins", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region QuestRewardCash
        public Datum<int> QuestRewardCash
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "QuestRewardCash", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region QuestRewardConsummable
        public Datum<int> QuestRewardConsummable
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "QuestRewardConsummable", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region QuestRewardBoosters
        public Datum<int> QuestRewardBoosters
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "QuestRewardBoosters", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region RateMyApp InAPP Shown?
        /// <summary>
        /// For saving number of times the RateMyApp InAPP appeared/shown
        /// </summary>
        public Datum<int> RateMyAppInAppShown
        {
            get 
            { 
                // A count, not a flag. LogUserProperties treats any non-zero value, including a
                // negative one, as shown when it builds the RateMyApp tag.
                return this.GetOrCreateCachedDatum<int>(1, "RateMyAppInAppShown", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region RateMyApp InAPP Ready To Show?
        /// <summary>
        /// For tracking if the RateMyApp InAPP is "Ready To Show" or not.
        /// Used on Notification Center to tell RateMyApp to show/trigger.
        /// ---
        /// If the popup/inapp is Triggered then pause the execution and save this.
        /// Once player ignored the popup/inapp then resume the paused execution.
        /// Make logic in UI System Start for idle notifications.
        /// </summary>
        public Datum<bool> RateMyAppInAppReadyToShow
        {
            get 
            { 
                // Defaults to false, so it reads as not ready until something sets it.
                return this.GetOrCreateCachedDatum<bool>(1, "RateMyAppInAppReadyToShow", () => {
                    return false;
                });
            }
        }
        #endregion
        #region RateMyApp InAPP Clicked?
        /// <summary>
        /// For saving that the player custom response for clicking "Rate The App".
        /// If true mark that its clicked. If not "No Thanks" - do not record.
        /// </summary>
        public Datum<bool> RateMyAppInAppClicked
        {
            get 
            { 
                // Supplies the Yes/No half of the RateMyApp tag, and only matters while
                // RateMyAppInAppShown is non-zero.
                return this.GetOrCreateCachedDatum<bool>(1, "RateMyAppInAppClicked", () => {
                    return false;
                });
            }
        }
        #endregion
        #region Support Form (Feedback) InAPP Shown?
        /// <summary>
        /// For saving that the support form (feedback)/inapp has appeared at least once
        /// </summary>
        public Datum<bool> FeedbackInAppShown
        {
            get 
            { 
                // For the SupportForm tag the yes argument is fixed at true, so this flag alone
                // chooses between Yes and N/A; No never appears for that tag.
                return this.GetOrCreateCachedDatum<bool>(1, "FeedbackInAppShown", () => {
                    return false;
                });
            }
        }
        #endregion
        #region RateMyExpPopupShown
        public Datum<bool> RateMyExpPopupShown
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<bool>(1, "RateMyExpPopupShown", () => {
                    return false;
                });
            }
        }
        #endregion
        #region RateMyApp InApp - HO's left
        // Saving playing HO's over a period of time for a basis if we will show
        // the RateMyApp Pop-up option.
        // - 10 - Brand new player. - Initialize this variable.
        // - 5 - Started playing your 5th HO - The screen will display after a case  is solved.
        // - 3 - Started playing your 3rd HO - The screen will display after the FTUE and you re enters the world map.
        // - 0 - Playing.
        // - -1 - Player already Reviewed OR /inapp Triggered and player said "No Thanks"
        public Datum<int> RateMyAppShowHosLeft
        {
            get
            {
                // The default built on first access is -1, not 10. Reading it before anything sets
                // it therefore gives the reviewed or declined state of the scale above.
                return this.GetOrCreateCachedDatum<int>(1, "RateMyAppShowHosLeft", () =>
                {
                    return -1;
                });
            }
        }
        #endregion
        #region NumberOfHOMastered
        public Datum<int> NumberOfHOMastered
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfHOMastered", () =>
                {
                    return 0;
                });
            }
        }
        #endregion
        #region MegaWheel

        /// <summary>
        /// The general and world map wheel purchase counts are separate datums sent under their own
        /// wire names; neither is derived from the other.
        /// </summary>
        public Datum<int> NumberOfMegaWheelBought
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfMegaWheelBought", () =>
                {
                    return 0;
                });
            }
        }

        public Datum<int> NumberOfWorldmapMegaWheelBought
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfWorldmapMegaWheelBought", () =>
                {
                    return 0;
                });
            }
        }

        public Datum<int> FreeWheelSpinsOnWorldmap
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "FreeWheelSpinsOnWorldmap", () =>
                {
                    return 0;
                });
            }
        }

        #endregion
        #region TotalCashUsed
        /// <summary>
        /// The totals use double; the factory's integer literal 0 converts implicitly to 0.0.
        /// </summary>
        public Datum<double> TotalCashUsed
        {
            get
            {
                return this.GetOrCreateCachedDatum<double>(1, "TotalCashUsed", () =>
                {
                    return 0;
                });
            }
        }
        #endregion
        #region TotalRubyUsed
        public Datum<double> TotalRubyUsed
        {
            get
            {
                return this.GetOrCreateCachedDatum<double>(1, "TotalRubyUsed", () =>
                {
                    return 0;
                });
            }
        }
        #endregion
        #region TotalEnergyUsed
        public Datum<double> TotalEnergyUsed
        {
            get
            {
                return this.GetOrCreateCachedDatum<double>(1, "TotalEnergyUsed", () =>
                {
                    return 0;
                });
            }
        }
        #endregion
        #region TotalSocialCoinsUsed
        public Datum<double> TotalSocialCoinsUsed
        {
            get
            {
                return this.GetOrCreateCachedDatum<double>(1, "TotalSocialCoinsUsed", () =>
                {
                    return 0;
                });
            }
        }
        #endregion
        #region First Version Played 
        /// <summary>
        /// Stays empty until LogUserProperties first finds it empty and fills it with the app's
        /// full version number.
        /// </summary>
        public Datum<string> FirstVersionPlayed
        {
            get
            {
                return this.GetOrCreateCachedDatum<string>(1, "FirstVersionPlayed", () =>
                {
                    return string.Empty;
                });
            }
        }
        #endregion
        #region NumberOfMailboxAdsClicked
        public Datum<int> NumberOfMailboxAdsClicked
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfMailboxAdsClicked", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region NumberOfSessions
        /// <summary>
        /// The four session counters are sent as platform_apple_start, platform_google_start,
        /// platform_facebook_start and platform_amazon_start, in that order.
        /// </summary>
        public Datum<int> NumberOfIOSSessions
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfIOSSessions", () => {
                    return 0;
                });
            }
        }
        public Datum<int> NumberOfANDSessions
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfANDSessions", () => {
                    return 0;
                });
            }
        }
        public Datum<int> NumberOfWEBGLSessions
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfWEBGLSessions", () => {
                    return 0;
                });
            }
        }
        public Datum<int> NumberOfAMASessions
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "NumberOfAMASessions", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region One Time Deal And Bring Back
        public Datum<int> HowManyTimesOneTimeDealAppeared
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "HowManyTimesOneTimeDealAppeared", () =>
                {
                    return 0;
                });
            }
        }
        public Datum<int> HowManyTimesOneTimeDealAccepted
        {
            get
            {
                return this.GetOrCreateCachedDatum<int>(1, "HowManyTimesOneTimeDealAccepted", () =>
                {
                    return 0;
                });
            }
        }
        /// <summary>
        /// The key string spells Bringback with a lowercase b, unlike the property name. Lookups
        /// use the key, so changing its casing would address a different datum.
        /// </summary>
        public Datum<int> HowManyTimesOneTimeDealBringBack
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "HowManyTimesOneTimeDealBringback", () => {
                    return 0;
                });
            }
        }
        public Datum<int> HowManyTimesOneTimeDealPurchased
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "HowManyTimesOneTimeDealPurchased", () => {
                    return 0;
                });
            }
        }
        #endregion
        #region Offerwall
        public Datum<int> TotalOfferwallEnergyReceived
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "TotalOfferwallEnergyReceived", () => {
                    return 0;
                });
            }
        }

        /// <summary>
        /// Sent as stored; this class never compares it with the user's current energy.
        /// </summary>
        public Datum<int> EnergyBeforeOpeningOfferwall
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<int>(1, "EnergyBeforeOpeningOfferwall", () => {
                    return 0;
                });
            }
        }

        /// <summary>
        /// Sent under total_offerwall_ruby_received, a wire name that differs from both the
        /// property name and its key.
        /// </summary>
        public Datum<double> TotalOfferwallRubyGain
        {
            get 
            { 
                return this.GetOrCreateCachedDatum<double>(1, "TotalOfferwallRubyGain", () => {
                    return 0;
                });
            }
        }
        #endregion

        // AOTTrick until Unity works for AOT Generic List
        private static void AOTFIX()
        {
            // Building the handler and invoking it with two nulls does nothing at run time. It
            // only makes the closed type Datum<Dictionary<string, int>>.ChangedEventHandler appear
            // in compiled code.
            new Datum<Dictionary<string, int>>.ChangedEventHandler((a, b) => { return; }).Invoke(null, null);
        }

        /// <summary>
        /// Uses the same explicit get-or-create as TimewallCompletionType. The dictionary maps a
        /// booster id string to how many times it was used.
        /// </summary>
        public Datum<Dictionary<string, int>> BoosterUseCounts
        {
            get
            {
                if (!this.HasDatum("BoosterUseCounts"))
                {
                    this.mDatums["BoosterUseCounts"] = new CachedDatum<Dictionary<string, int>>(1, "BoosterUseCounts", () => {
                        return new Dictionary<string, int>();
                    }, this);
                }

                return this.GetDatum<CachedDatum<Dictionary<string, int>>>("BoosterUseCounts");
            }
        }

        /// <summary>
        /// Adds one to the tally for uniqueID and returns the new count. The first call for "x"
        /// seeds 0 and returns 1, the next returns 2. A null uniqueID makes the dictionary lookup
        /// throw ArgumentNullException.
        /// </summary>
        public int AddOneBoosterUseThenGetValue(string uniqueID)
        {
            // Works on the dictionary that Get() returns and changes it in place; no Set call
            // follows.
            Dictionary<string, int> counts = this.BoosterUseCounts.Get();
            if (!counts.ContainsKey(uniqueID))
            {
                counts[uniqueID] = 0;
            }

            int count = counts[uniqueID];
            // The chained assignment writes count + 1 into the dictionary and the local in one
            // step, so the returned value always equals the stored one.
            count = counts[uniqueID] = count + 1;

            return count;
        }

        /// <summary>
        /// Constructs a dictionary mapping Metrics wire names to their values.
        /// 
        /// Only have data that can simply be added to wire names defined in "datum.Key".
        /// 
        /// WIRE NAMES: Don't exist in local code, only in Metrics tagging code and Metrics team
        /// ex.
        /// Name:           datum2.Key
        ///                 |
        ///                 V      
        /// payload [data2.Key] = datum2.Get () -> This is not a local variable.
        /// 
        /// Every time a new property is added make sure to check this
        /// block of code to see if we can add it to "payloadDictionary"
        /// </summary>
        public static void LogUserProperties()
        {
            // The user, its settings and its metrics are fetched from the singleton context at
            // call time. This method keeps nothing between calls except FirstVersionPlayed, which
            // it may set.
            UserData user = TaldavexSingleton.Context.CurrentUser.Value;
            LocalSettings settings = TaldavexSingleton.Context.CurrentSettings.Get();
            SaveData.MetricsData userMetric = user.GetMetricsData();

            // The collection initializer calls Add for each pair, so a repeated key throws
            // ArgumentException, and so does any later Add that reuses one of these names. Level
            // is zero-padded to three digits: level 7 becomes "Level_007", while 1234 stays
            // "Level_1234". Lifetime 12 becomes "Days_12". Qty_Cash reads user.OldCash, while
            // Qty_Ruby reads user.Cash. Settings are sent as "On"/"Off" strings.
            Dictionary<string, object> payloadDictionary = new Dictionary<string, object>() {
                {"Qty_Energy", user.Energy.Value},
                {"Qty_SocialCoins", user.SocialCoins.Value},
                {"Qty_Cash", user.OldCash.Value},
                {"Qty_Ruby", user.Cash.Value},
                {"Qty_Stars", user.Stars.Value},
                {"Qty_SmallEnergy", user.GetInventoryData().SmallEnergy.Get()},
                {"Qty_MediumEnergy", user.GetInventoryData().MediumEnergy.Get()},
                {"Qty_LargeEnergy", user.GetInventoryData().LargeEnergy.Get()},
                {"SET_Music", settings.MusicOn.Get() ? "On" : "Off"},
                {"SET_Sound", settings.SoundOn.Get() ? "On" : "Off"},
                {"SET_PushGame", settings.NotificationsOn.Get () ? "On" : "Off"},
                {"SET_PushMKT", settings.UpdatesAndOffersOn.Get () ? "On" : "Off"},
                {"SET_AllowDownload", settings.DownloadOn.Get () ? "On" : "Off"},
                { "Level", string.Format("Level_{0}", user.Level.Get().ToString("000")) },
                { "DeviceID", TaldavexSingleton.Context.DeviceIdentifier },
                { "FinishedTutorial", user.GetFTUEData().FTUECompleted.Get() },
                { "NB_HO_Played", userMetric.NumberOfHOPlayed.Get() },
                { "AchievementsCount", AchievementManager.Instance.CompletedAchievementsCount },
                { "Lifetime_In_Days", string.Format("Days_{0}", user.TotalPlayedDays.Get()) },
                { "HO_highest_score", userMetric.HighestScore.Get() },
                { "HO_highest_score_scene", userMetric.HighestScoreHOName.Get() },
                { "HO_lowest_score", userMetric.LowestScore.Get() },
                { "HO_lowest_score_scene", userMetric.LowestScoreHOName.Get() },
                { "ConnectedFacebook", userMetric.ConnectedFacebookOnce.Get()},
                { "StarterPack", userMetric.YesNoNAMetricsTag(userMetric.StarterPackFirstInAppSeen.Get(), userMetric.StarterPackBought.Get() )},
                { "RateMyApp", userMetric.YesNoNAMetricsTag(userMetric.RateMyAppInAppShown.Get() != 0, userMetric.RateMyAppInAppClicked.Get() )},
                { "SupportForm", userMetric.YesNoNAMetricsTag(userMetric.FeedbackInAppShown.Get(), true)},
                { "OneTimeDealPurchased", userMetric.YesNoNAMetricsTag((userMetric.HowManyTimesOneTimeDealAppeared.Get() > 0), (userMetric.HowManyTimesOneTimeDealPurchased.Get() > 0))},
                { "FacebookShareCount", userMetric.NumberOfFacebookShare.Get()},
                { "DailyGiftMaxDays", userMetric.DailyGiftMaxDays.Get() },
                { "TotalViewCount", user.TotalViewCount.Get() },
                { "NumberOfHOMastered", userMetric.NumberOfHOMastered.Get() },
                { "NumberOfMegaWheelBought", userMetric.NumberOfMegaWheelBought.Get() },
                { "NumberOfWorldmapMegaWheelBought", userMetric.NumberOfWorldmapMegaWheelBought.Get() },
                { "FreeWheelSpinsOnWorldmap", userMetric.FreeWheelSpinsOnWorldmap.Get() },
                { "QuestsCompleted", userMetric.QuestsCompleted.Get() },
                { "QuestRewardEnergy", userMetric.QuestRewardEnergy.Get() },
                { "QuestRewardCoins", userMetric.QuestRewardCoins.Get() },
                { "QuestRewardCash", userMetric.QuestRewardCash.Get() },
                { "QuestRewardConsummable", userMetric.QuestRewardConsummable.Get() },
                { "TotalCashUsed", userMetric.TotalCashUsed.Get() },
                { "TotalRubyUsed", userMetric.TotalRubyUsed.Get() },
                { "TotalEnergyUsed", userMetric.TotalEnergyUsed.Get() },
                { "TotalSocialCoinsUsed", userMetric.TotalSocialCoinsUsed.Get() },
                { "TotalOfferwallEnergyReceived", userMetric.TotalOfferwallEnergyReceived.Get() },
                { "EnergyBeforeOpeningOfferwall", userMetric.EnergyBeforeOpeningOfferwall.Get() },
                { "total_offerwall_ruby_received", userMetric.TotalOfferwallRubyGain.Get() },
                { "NumberOfMailboxAdsClicked", userMetric.NumberOfMailboxAdsClicked.Get() },
                { "ReferredFriendsCount", user.GetFriendReferralData().FriendsRecruted.Get() },
                { "platform_apple_start", userMetric.NumberOfIOSSessions.Get() },
                { "platform_google_start", userMetric.NumberOfANDSessions.Get() },
                { "platform_facebook_start", userMetric.NumberOfWEBGLSessions.Get() },
                { "platform_amazon_start", userMetric.NumberOfAMASessions.Get() },

            };

            // Runs only while FirstVersionPlayed is empty. The first call stores the version, so
            // FirstVersionPlayed and FirstDevicePlayed are added to that payload and left out of
            // every later one.
            if (string.IsNullOrEmpty(userMetric.FirstVersionPlayed.Get()))
            {
                userMetric.FirstVersionPlayed.Set(AppInfos.FullVersionNumber);
                payloadDictionary.Add("FirstVersionPlayed", AppInfos.FullVersionNumber);
                payloadDictionary.Add("FirstDevicePlayed", UnityEngine.SystemInfo.deviceModel);
            }

            // A mastery entry is added only when a case is set and the player is not on the world
            // map scene; its wire name is built from the case name, such as "<case>_Mastered".
            string currentCase = NavigationController.CurrentCase;
            if (!string.IsNullOrEmpty(currentCase) && NavigationController.CurrentLocation != Scenes.WorldMap.UnityScene)
            {
                CaseData caseData = user.GetCaseData(currentCase);
                // The float cast comes before the division. Integer division would turn 30 / 45
                // into 0.
                float masteredRatio = (float)caseData.CachedStarsTotal.Get() / StarTotalPerCase;
                payloadDictionary.Add(string.Format("{0}_Mastered", currentCase), masteredRatio.ToString("P1"));
            }

            // Counts Facebook user details whose key is also a key in user.Friends. Without
            // Facebook the value is the string "N/A", so consumers receive either an int or a
            // string under this name.
            if (TaldavexSingleton.Context.IsFacebook)
            {
                int fbFriendsPlaying = 0;
                foreach (KeyValuePair<string, CoreEngine.Social.UserDetail> fbFriend in TaldavexSingleton.Context.FacebookUserDetails)
                {
                    if (user.Friends.ContainsKey(fbFriend.Key))
                    {
                        fbFriendsPlaying++;
                    }
                }

                payloadDictionary.Add("Playing_Friends_FB", fbFriendsPlaying);
            }
            else
            {
                payloadDictionary.Add("Playing_Friends_FB", "N/A");
            }
            // Game Center ids are first mapped to aliases, and only an alias that exists, is not
            // null and appears in user.Friends is counted. Ids without an alias are skipped rather
            // than matched directly.
            if (TaldavexSingleton.Context.IsGameCenter)
            {
                int gcFriendsPlaying = 0;
                foreach (string gcFriend in TaldavexSingleton.Context.GameCenterUserDetails.Keys)
                {
                    string alias;
                    if (TaldavexSingleton.Context.GameCenterAliases.Aliases.TryGetValue(gcFriend, out alias)
                        && alias != null && user.Friends.ContainsKey(alias))
                    {
                        gcFriendsPlaying++;
                    }
                }

                payloadDictionary.Add("Playing_Friends_GC", gcFriendsPlaying);
            }
            else
            {
                payloadDictionary.Add("Playing_Friends_GC", "N/A");
            }

            // Picks the deal name in priority order: the running dynamic conversion system's
            // current deal, else the active starter pack bundle's target. If neither applies, the
            // value is an empty string, never null from this branch.
            string dynamicConversionName = string.Empty;
            if (StateMachine.DynamicConversionSystem.IsSystemStarted)
            {
                dynamicConversionName = StateMachine.DynamicConversionSystem.CurrentDeal;
            }
            else if (SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive())
            {
                dynamicConversionName = SwrveConfig.Get<StarterPackBundlePackConfig>().TargetBundle;
            }

            payloadDictionary.Add("DynamicConversionCurrentDeal", dynamicConversionName);

            // These helpers add further keys to the same dictionary, so their names must not clash
            // with any key added above or Add will throw before SetUserData is reached.
            AddFTUE2CompletedProperties(payloadDictionary);
            AddBoosterInventoryData(user, payloadDictionary);

            //Track it
            FenteRa.Analytics.FenteRaAnalytics.SetUserData(payloadDictionary);
        }

        private static void AddFTUE2CompletedProperties(Dictionary<string, object> payloads)
        {
            // Sent as the strings "True" or "False", not as a boolean value.
            string learningCompleted = "False";
            if (FTUEUtils.FTUEData.IsLearningCompleted())
            {
                learningCompleted = "True";
            }

            payloads.Add("FTUE2_Completed", learningCompleted);
        }

        private static void AddBoosterInventoryData(UserData user, Dictionary<string,object> payloads)
        {
            // Adds the held amounts of the Time, Helper and Multiplier tactical boosters, each
            // under its own wire name.
            BoosterInventory boosterData = user.GetBoosterData();

            payloads.Add("TimeBooster", boosterData.Amount(BoosterInventory.TacticalBoosterType.Time));
            payloads.Add("HelperBooster", boosterData.Amount(BoosterInventory.TacticalBoosterType.Helper));
            payloads.Add("MultiplierBooster", boosterData.Amount(BoosterInventory.TacticalBoosterType.Multiplier));
        }
    }
}
