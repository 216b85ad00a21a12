/*
 * Runs the deal flow for the signed-in user as a persistent singleton: it builds a DCSStateMachine
 * from a CSV text asset, restores the saved path, jumps to a buyer-tier start node based on
 * purchase history, and then ticks about once a second to open or expire timed deals. Transitions
 * go through SetupNextState, which writes the machine's dump into the user's
 * DynamicConversionData, marks the deal unseen and reschedules the single wait-end notification.
 * Most static members read Instance and return empty, false or zero, or do nothing, while there is
 * no instance or no machine.
 */
using System.Collections.Generic;
using System.Text;
using StateMachine;
using BelsaZa;
using UnityEngine;
using SaveData;
using FenteRa.Analytics;
using CoreEngine;
using CoreEngine.BundleManager;
using TaldavexDexterApi.Taldavex;
using DexterUtils;
using System;
using Taldavex;
using Taldavex.Promise;

namespace StateMachine
{
    class DynamicConversionSystem : PersistentSceneSingleton<DynamicConversionSystem>
    {
        /// <summary>
        /// The {0} slot takes a random number from 1 to TimedLocalCount to pick one of several
        /// notification texts.
        /// </summary>
        const string TimedDealLocal = "DYNAMIC_CONVERSION_NOTIF_TIMED_{0}";
        //use to be two different strings but the flow is too similar to differtiate
        const string InstantDealLocal = "DYNAMIC_CONVERSION_NOTIF_INSTANT_{0}";
        const int TimedLocalCount = 4;
        const int InstantLocalCount = 10;
        /// <summary>
        /// One shared id, so cancelling it removes the pending deal notification before a new one
        /// is scheduled.
        /// </summary>
        const string NotifUniqueID = "ConversionDeal";

        /// <summary>
        /// Ordered none &lt; minnow &lt; dolphin &lt; whale; the int value is what HighestWarpDone
        /// stores and what CheckJumpNode compares.
        /// </summary>
        public enum WarpLevel
        {
            none,
            minnow,
            dolphin,
            whale

        }

        private DCSStateMachine mStateMachine;
        /// <summary>
        /// MaxValue keeps Update idle until InitAndRefresh sets a real time, since Time.time never
        /// exceeds MaxValue + 1.
        /// </summary>
        private float mLastTime = float.MaxValue;

        public DynamicConversionSystem()
        {
            
        }
        /// <summary>
        /// Registers debug menu actions and labels and rebuilds the machine whenever the current
        /// user changes; OnDisable removes the same ids.
        /// </summary>
        public void OnEnable()
        {
            CheatMenu.AddAction("setWaitTo15sec", "Set Deal wait to 15 seconds", KeyCode.None, () =>
            {
                mStateMachine.Current.CheatSetWait(15);
            });
            CheatMenu.AddAction("setDurationTo15Sec", "Set Current Deal to 15 seconds", KeyCode.None, () =>
            {
                mStateMachine.Current.CheatSetDuration(15);
            });
            CheatMenu.AddAction("setDurationTo3minutes", "Set Current Deal to 3 minutes", KeyCode.None, () =>
            {
                mStateMachine.Current.CheatSetDuration(180);
            });
            CheatMenu.AddLabel("DCS_DurationInfo",CurrentDCSDurationInfoCheat);
            CheatMenu.AddLabel("DCS_StateInfo", CurrentDCSStatusInfoCheat);
            TaldavexSingleton.Context.CurrentUser.OnChanged += OnUserChanged;
        }


        public void OnDisable()
        {
            CheatMenu.RemoveItem("setWaitTo15sec");
            CheatMenu.RemoveItem("setDurationTo15Sec");
            CheatMenu.RemoveItem("setDurationTo3minutes");
            CheatMenu.RemoveItem("DCS_DurationInfo");
            CheatMenu.RemoveItem("DCS_StateInfo");
            // Unsubscribes only when both the context and its current user exist.
            if (TaldavexSingleton.Context != null && TaldavexSingleton.Context.CurrentUser != null)
                TaldavexSingleton.Context.CurrentUser.OnChanged -= OnUserChanged;
        }

        /// <summary>
        /// Both users are ignored; the machine is simply rebuilt from the new current user's data.
        /// </summary>
        void OnUserChanged(UserData oldUser, UserData newUser)
        {
            InitAndRefresh();
        }

        string CurrentDCSDurationInfoCheat()
        {
            if (mStateMachine == null || mStateMachine.Current == null) return string.Empty;
            var current = mStateMachine.Current;
            // Values can be negative: a passed wait, or a duration that has not started and so
            // counts from the default DateTime.
            TimeSpan waitTimeRemaining = current.WaitRemaining(TaldavexSingleton.CurrentTime);
            TimeSpan durationRemaining = current.DurationRemaining(TaldavexSingleton.CurrentTime);

            StringBuilder b = new StringBuilder();
            b.AppendLine("Node:" + current.Identifier);
            b.AppendLine("Wait:" + waitTimeRemaining.GetTimeAsStringTotalHMS());
            b.AppendLine("Duration:" + durationRemaining.GetTimeAsStringTotalHMS());

            return b.ToString();
        }
        string CurrentDCSStatusInfoCheat()
        {
            if (mStateMachine == null || mStateMachine.Current == null) return string.Empty;
            StringBuilder b = new StringBuilder();
            b.AppendLine("IsInstantDeal:" + IsInstantDeal);
            b.AppendLine("DurationStarted:" + mStateMachine.Current.DurationStarted);

            return b.ToString();
        }
        public static string CurrentDeal
        {
            get
            {
                if (HasInstance && Instance.mStateMachine != null)
                {
                    return Instance.mStateMachine.Current.Content;
                }
                return string.Empty;
            }
        }

        public static bool HasDealAvailable
        {
            get
            {
                if (HasInstance && Instance.mStateMachine != null && IsSystemStarted)
                {
                    var node = Instance.mStateMachine.Current;

                    // Available only after the wait is over; an instant deal then stays available,
                    // while a timed one needs a running duration. E.g. Wait 1:00, Duration 0:30:
                    // false for the first hour, false until the duration is started, then true for
                    // 30 minutes.
                    if (node.WaitRemaining(TaldavexSingleton.CurrentTime).Ticks > 0)
                        return false;

                    return IsInstantDeal || node.DurationRemaining(TaldavexSingleton.CurrentTime).Ticks > 0;
                }
                return false;
            }
        }
        public static TimeSpan DurationRemaining
        {
            get
            {
                if (HasInstance && Instance.mStateMachine != null)
                {
                    var node = Instance.mStateMachine.Current ;
                    return node.DurationRemaining(TaldavexSingleton.CurrentTime);
                }
                return new TimeSpan();
            }
        }

        public static TimeSpan CurrentDealDuration
        {
            get
            {
                if (HasInstance && Instance.mStateMachine != null)
                {
                    var node = Instance.mStateMachine.Current;
                    return node.Duration;
                }
                return new TimeSpan();
            }
        }

        public static bool IsInstantDeal
        {
            get
            {
                // A zero duration, i.e. a '0:0' Duration cell, marks an instant deal.
                if (HasInstance && Instance.mStateMachine != null)
                    return Instance.mStateMachine.Current.Duration.Ticks == 0;
                return false;
            }
        }

        public static bool IsTimedDeal
        {
            get
            {
                if (HasInstance && Instance.mStateMachine != null)
                    return !IsInstantDeal;
                return false;
            }
        }

        /// <summary>
        /// Reads the persisted started flag with no instance check, so it needs a current user.
        /// </summary>
        public static bool IsSystemStarted { get { return TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().DynamicConversionSystemStarted.Get(); } }

        /// <summary>
        /// this method migrates from old DCS to new DCS
        /// </summary>
        private void MigrateDynamicConversionSystem()
        {
            // Clears seen state, warp tier, spend baseline and the saved path, and cancels the
            // notification, so the restore step that follows finds nothing to restore.
            DynamicConversionData data = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData();

            data.CurrentDealSeen.Set(false);
            data.HighestWarpDone.Set(0);
            data.TotalSpentInLastWarp.Set(0);
            data.SetDynamicConversionPath(new List<IDictionary<string, object>>());
            CancelCurrentNotif();
        }

        private void InitAndRefresh()
        {
            UserData user = TaldavexSingleton.Context.CurrentUser.Get();

            // The system switches on once the starter pack's first in-app offer was seen and the
            // starter pack bundle config is not active; in this code the started flag is only ever
            // set, never cleared.
            if (user.GetMetricsData().StarterPackFirstInAppSeen.Get() && !SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive())
                user.GetDynamicConversionData().DynamicConversionSystemStarted.Set(true);
            // Cleared first, so a user whose system has not started, and every early return below,
            // leaves no machine, and Init may try again.
            mStateMachine = null;
            if(IsSystemStarted)
            {
                DynamicConversionData data = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData();
                int currentVersion = 0;
                // A missing or unparsable version asset counts as version 0.
                TextAsset dcsVersion = AssetLoader.LoadAsset<TextAsset>("DCSGraphVersion");
                if (dcsVersion != null)
                    int.TryParse(dcsVersion.text, out currentVersion);

                // An older saved version resets the user's DCS data before the machine is built.
                if (data.LastUsedDCSVersion.Get() < currentVersion)
                {
                    MigrateDynamicConversionSystem();
                }

                // don't continue if saved version is way past
                if (data.LastUsedDCSVersion.Get() > currentVersion)
                    return;
                
                // InitStateMachine leaves the machine null when the flow asset is missing.
                InitStateMachine();
                if (mStateMachine == null)
                    return;

                // The saved path is restored first so the jump checks, which read the current node
                // and HasDealAvailable, see the user's real node; FlagSet is then taken from
                // DealBought.
                RestoreState();
                CheckJumpNode();
                mStateMachine.FlagSet = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().DealBought.Get();
                // Setting mLastTime enables Update, and UpdateTimedDeal runs once now so a deal
                // that came due while away is handled at once.
                mLastTime = Time.time;
                Instance.UpdateTimedDeal();
                // The version is stored only after a machine was built.
                data.LastUsedDCSVersion.Set(currentVersion);
                TaldavexSingleton.Context.Save(false);
            }

        }

        /// <summary>
        /// Builds only when no machine exists yet, so repeated calls do nothing after success; a
        /// user change rebuilds regardless.
        /// </summary>
        public static void Init()
        {
            if (HasInstance && Instance.mStateMachine == null)
            {
                Instance.InitAndRefresh();
            }
        }

        void InitStateMachine()
        {
            ToggleConfig toggle = SwrveConfig.Get<ToggleConfig>();
            // The flow file name comes from the toggle config, so config decides which CSV graph
            // is loaded.
            string stateFilename = toggle.DynamicConversionFlowName;
            var  textAsset = AssetLoader.LoadAsset<TextAsset>(stateFilename);
            if (textAsset == null)
            {
                UnityEngine.Debug.LogWarning(stateFilename + " not found. Dynamic Conversion System will now stop! Destroying instance...");
                // Without the flow asset the Instance is destroyed and mStateMachine stays null,
                // so the null-checked static members then do nothing.
                Destroy(Instance);
                return;
            }

            mStateMachine = new DCSStateMachine();
            var loader = new CSVLoader(textAsset.text, DCSStateMachine.DefaultSchema);
            // Fill adds each row as a node and then calls Apply once.
            loader.Fill(mStateMachine);
        }
        /// <summary>
        /// check if Dynamic Conversion System needs to jump nodes due to missing progress (player didn't buy or see)
        /// </summary>
        void CheckJumpNode()
        {
            DynamicConversionSystemConfig configs = SwrveConfig.Get<DynamicConversionSystemConfig>();
            UserData user = TaldavexSingleton.Context.CurrentUser.Get();

            Dictionary<string, int> shopBoughtType = TaldavexSingleton.Context.CurrentUser.Get().IAPTypeBought.Get();
            float totalSpent = PriceTableManager.GetTotalUSDSpent(shopBoughtType);
            float lastSeenTotalSpent = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().TotalSpentInLastWarp.Get();

            float biggestPackagePrice = 0;
            // find most expense single package bought
            foreach(KeyValuePair<string, int> item in shopBoughtType) {
                // Only the map's keys are priced, so a pack bought several times counts once
                // toward the biggest price.
                float price = PriceTableManager.GetUSDPrice(item.Key);
                if(price > biggestPackagePrice)
                    biggestPackagePrice = price;
            }

            // if player has bought packages, let's update highest level (no need to check last seen package because such package will always be bought
            // do not check for minnows, if there are no packages bought then it can be either minnow case already bought or someone minnow that didn't 
            // see package or bought it already

            WarpLevel highestWarp = (WarpLevel)TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().HighestWarpDone.Get();
            // Tier jumps are considered only when no deal is open, the current deal was not seen,
            // or the user is still on the first node.
            bool shouldUpdate = !HasDealAvailable || 
                                !TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().CurrentDealSeen.Get() || 
                                mStateMachine.Current.Identifier == configs.FirstDCSNodeName;

            if (shouldUpdate)
            {
                // Whale when the priciest pack reaches the cutoff, re-warping whenever total spend
                // has grown since the last warp; dolphin for any other purchase; minnow for a
                // non-buyer whose current case equals the config's FTUE2 case, with enough played
                // days. E.g. cutoff 20 with packs at 4.99 and 9.99: 9.99 < 20 and two types
                // bought, so dolphin if the highest tier is below dolphin.
                if (biggestPackagePrice >= configs.PackageCostCutoff)
                {
                    if (highestWarp < WarpLevel.whale || totalSpent > lastSeenTotalSpent)
                        ForceJumpToOffer(configs.WhaleBuyerStartNodeName, WarpLevel.whale, totalSpent);
                }
                else if (shopBoughtType.Count > 0)
                {
                    if (highestWarp < WarpLevel.dolphin)
                        ForceJumpToOffer(configs.DolphinBuyerStartNodeName, WarpLevel.dolphin, totalSpent);
                }
                else if(SwrveConfig.Get<FtueFixerConfig>().GetFtue2CaseName(user) == user.CurrentCase.Get() && 
                    user.TotalPlayedDays.Get() >= configs.MinnowWarpDaysPlayed && 
                    highestWarp < WarpLevel.minnow)
                {
                    ForceJumpToOffer(configs.MinnowBuyerStartNodeName, WarpLevel.minnow, totalSpent);
                }
            }
            // A user still on the first node is moved off it at once: accepted if the starter pack
            // was bought, denied otherwise.
            if (mStateMachine.Current.Identifier == configs.FirstDCSNodeName)
            {
                bool isStarterPackBought = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().StarterPackBought.Get();
                if (isStarterPackBought)
                {
                    AcceptOffer();
                }
                else
                {
                    DenyOffer();
                }
            }
        }

        private void RestoreState()
        {
            var data = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData();
            // No data or an empty path keeps the machine in the state Fill left it.
            if (data == null) return;
            var path = data.GetDynamicConversionPath();
            if(path != null && path.Count > 0)
                mStateMachine.Restore(path);
        }

        void Update()
        {
            // Time.time is in seconds, so timed deals are checked at most about once a second.
            if (Time.time > mLastTime + 1.0f)
            {
                UpdateTimedDeal();
                mLastTime = Time.time;
            }
        }

        private void UpdateTimedDeal()
        {
            // Only timed deals advance here; instant deals leave their node only through Accept,
            // Deny or a forced jump.
            if (mStateMachine != null && IsTimedDeal)
            {
                // The end of the wait starts the duration, which then has its full length left, so
                // the deny below cannot fire in the same call.
                if (mStateMachine.Current.WaitRemaining(TaldavexSingleton.CurrentTime).Ticks <= 0 && !mStateMachine.Current.DurationStarted)
                    StartDurationOffer();

                // An expired, started duration counts as a deny and moves to the next node.
                if (mStateMachine.Current.DurationRemaining(TaldavexSingleton.CurrentTime).Ticks <= 0 && mStateMachine.Current.DurationStarted)
                    DenyOffer();                
            }
        }

        public static void AcceptOffer()
        {
            // mStateMachine can be null when the user presses a buy button while the DCS is turning off
            if (HasInstance && Instance.mStateMachine != null)
            {
                var node = Instance.mStateMachine.Accept();

                // A node with IsFlag sets FlagSet and persists DealBought, so later denies follow
                // JumpOnFlag.
                if (node.IsFlag)
                {
                    Instance.mStateMachine.FlagSet = true;
                    TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().DealBought.Set(true);
                }

                Instance.SetupNextState();
            }
        }

        /// <summary>
        /// Names whichever node is current when called, so after AcceptOffer it would name the next
        /// deal.
        /// </summary>
        public static void LogPurchase()
        {
            if (HasInstance && Instance.mStateMachine != null)
            {
                string eventName = "DynamicConversion;DealBought";
                Dictionary<string,object> eventParams = new Dictionary<string, object>();
                eventParams.Add("DealName", Instance.mStateMachine.Current.Content);
                FenteRaAnalytics.LogEvent(eventName, eventParams);
            }
        }
        public static void ForceJumpToOffer(string id, WarpLevel warpLevel, float totalSpent)
        {
            if (HasInstance && Instance.mStateMachine != null)
            {
                // Warp tier and spend baseline are saved even when the user is already on the
                // target node, in which case no transition or reschedule happens.
                TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().HighestWarpDone.Set((int)warpLevel);
                TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().TotalSpentInLastWarp.Set(totalSpent);

                if (id != Instance.mStateMachine.Current.Identifier)
                {
                    Instance.mStateMachine.ForceState(id);
                    Instance.SetupNextState();
                }
            }
        }

        public static void StartDurationOffer()
        {
            if (HasInstance && Instance.mStateMachine != null)
            {
                // The path is persisted so the duration start survives a restart through the 'td'
                // and 'ds' entries.
                Instance.mStateMachine.TriggerDurationStart();

                var data = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData();
                data.SetDynamicConversionPath(Instance.mStateMachine.Dump());
            }
        }

        public static void DenyOffer()
        {
            // mStateMachine can be null when the user presses a buy button while the DCS is turning off
            if (HasInstance && Instance.mStateMachine != null)
            {
                // Deny picks JumpOnFlag or JumpOnDeny by FlagSet.
                Instance.mStateMachine.Deny();
                Instance.SetupNextState();
            }
        }

        private void SetupNextState()
        {
            var data = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData();
            // Saves the new path, marks the new deal unseen so the popup logs it once, and
            // replaces the pending notification.
            data.SetDynamicConversionPath(Instance.mStateMachine.Dump());
            data.CurrentDealSeen.Set(false);
            ScheduleNextWaitNotif();
        }

        private void ScheduleNextWaitNotif()
        {
            // Cancelling first keeps at most one pending deal notification under NotifUniqueID.
            CancelCurrentNotif();
            if (mStateMachine != null)
            {
                if(IsTimedDeal)
                {
                    // Random.Range with int bounds excludes the maximum, so the key ends in 1 to
                    // 4.
                    string waitNotif = string.Format(TimedDealLocal, UnityEngine.Random.Range(1, TimedLocalCount + 1));
                    // Fires when the node's wait ends; right after a transition StartTime is now,
                    // so that is the full Wait, e.g. 7200 s for a '2:0' wait.
                    SystemNotification.ScheduleSingleNotification(
                        new SystemNotification.Notification(
                            mStateMachine.Current.WaitRemaining(TaldavexSingleton.CurrentTime).TotalSeconds,
                            LocalizationManager.GetLocal(waitNotif),
                            false,
                            NotifUniqueID,
                            false,
                            NotificationType.LimitedTimeDeal,
                            true //most important thing about this notification, it wakes up the phone
                            )
                        );
                }
            }
        }
        
        private void CancelCurrentNotif()
        {
            SystemNotification.StopNotificationById(NotifUniqueID);
        }

        public static void DumpState()
        {
            if (HasInstance)
            {
                // Writes the current path without saving the context; the debug setters save after
                // calling this.
                TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().SetDynamicConversionPath(Instance.mStateMachine.Dump());
            }
        }

        public static void ShowLimitedTimeOfferPopup(Action onClose, Action onShowUIThen)
        {
            ConversionDeal.DealItem input;

            StarterPackBundlePackConfig starterPackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();
            // An active starter pack bundle takes priority over the DCS deal, with its duration
            // given in whole hours by Time.
            if (starterPackConfig.IsActive())
            {
                input = SwrveConfig.Get<ConversionDeal>().GetInstance(starterPackConfig.TargetBundle) as ConversionDeal.DealItem;
                input.Duration = new TimeSpan(starterPackConfig.Time, 0, 0);
            }
            else
            if (HasInstance && Instance.mStateMachine != null)
            {
                string selectedDeal = CurrentDeal;
                input = SwrveConfig.Get<ConversionDeal>().GetInstance(selectedDeal) as ConversionDeal.DealItem;
                input.Duration = CurrentDealDuration;
                var data = TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData();
                // The seen event is logged once per deal, since SetupNextState resets
                // CurrentDealSeen on each transition.
                if (!data.CurrentDealSeen.Get())
                {
                    string eventName = "DynamicConversion;DealPopupSeen";
                    var eventParams = new Dictionary<string, object>();
                    eventParams.Add("DealName", selectedDeal);
                    FenteRaAnalytics.LogEvent(eventName, eventParams);
                    data.CurrentDealSeen.Set(true);
                }
            }
            else
            {
                // Nothing to show: onClose runs right away and onShowUIThen never does.
                onClose.Invoke();
                return;
            }

            // onShowUIThen runs after the ShowUI promise resolves.
            GUIManager.ShowUI<LimitedTimeDealView>(new LimitedTimeDealModel(input), onClose).Then(() => {
                onShowUIThen.Invoke();
            }).Done();
        }
    }
}
