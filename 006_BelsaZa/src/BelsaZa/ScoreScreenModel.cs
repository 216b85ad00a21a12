/*
 * Holds the results of one finished hidden-object scene and drives the score screen's animation
 * sequence by raising events that a presenter turns into view calls. The view reports each
 * finished animation back through the On...Completed methods, and each of these raises the next
 * show event: final score, then stars, then rewards. Tournaments skip the stars and rewards and go
 * straight to the bottom buttons. The user and scene name are read once in the data constructor.
 * Leaving, replay, share and ignore either go through BackToCase or raise events for other
 * listeners, and Dispose clears the user and every event's backing delegate.
 */
using System;
using FenteRa.Analytics;
using FenteraNotificationCenter;
using CoreEngine;
using CoreEngine.Ads;
using CoreEngine.Diagnostics;
using CoreEngine.GUIData;
using CoreEngine.Loader;
using CoreEngine.Social;
using CoreEngine.UIToolkit.Model;
using CoreEngine.UIToolkit.Presenter;
using Taldavex.UI;

namespace BelsaZa
{
    public sealed class ScoreScreenModel : IDisposable, IGUIModel, IScoreScreenModel
    {
        /// <summary>
        /// Compared against a scene's total star count; reaching it switches replay to the master
        /// energy cost.
        /// </summary>
        const float MaxStarCount = 5f;

        ScoreData mScoreData;
        /// <summary>
        /// Scene name used for the energy lookup; it stays null in tournaments and after the
        /// parameterless constructor, which makes the replay energy check pass.
        /// </summary>
        string mHoName;

        /// <summary>
        /// Set from the current user context in the data constructor and cleared by Dispose.
        /// </summary>
        SaveData.UserData mUser;

        #region IGUIModel

        public bool CanReplay { get; set; }

        #endregion

        #region IScoreScreenModel

        public bool UserHasEnoughtEnergyForReplay
        {
            get
            {
                // Without a scene name there is no per-scene star data to price against, so replay
                // is allowed without checking energy.
                if (string.IsNullOrEmpty(mHoName))
                {
                    return true;
                }
                EconomyConfig config = SwrveConfig.Get<EconomyConfig>();

                // Example: a scene with TotalStars 5 costs HoMasterEnergyCost and one with 4 costs
                // HoEnergyCost; the user needs at least that much energy.
                int energyCost = mUser.GetHiddenObjectData(mHoName).TotalStars.Get() >= MaxStarCount ? config.HoMasterEnergyCost : config.HoEnergyCost;
                return mUser.Energy >= energyCost;
            }
        }

        #endregion

        /// <summary>
        /// Builds a preview model from fixed sample data; CanReplay ends up false, and no user or
        /// scene name is loaded.
        /// </summary>
        public ScoreScreenModel()
        {
            mScoreData = CreateDummyData();
        }

        public ScoreScreenModel(ScoreData data, bool canReplay = true)
        {
            mScoreData = data;
            CanReplay = canReplay;

            mUser = TaldavexSingleton.Context.CurrentUser.Value;

            // Tournaments leave mHoName null, so UserHasEnoughtEnergyForReplay returns true for
            // them.
            if (!NavigationController.IsTournament)
            {
                string hoName = NavigationController.CurrentTaskData.TaskName;
                HoLaunchTask hoLaunchTask = NavigationController.CurrentTaskData as HoLaunchTask;
                if (hoLaunchTask != null)
                {
                    // For a hidden-object launch task, the scene name replaces the task name as
                    // the lookup key.
                    hoName = hoLaunchTask.HiddenObjectSceneName;
                }

                mHoName = hoName;
            }
        }

        /// <summary>
        /// Clears the user and every event backing field, so all subscribers are dropped together
        /// rather than removed one by one.
        /// </summary>
        public void Dispose()
        {
            mUser = null;
            mOnScoreAnimationShowed = null;
            mOnStarAnimationShowed = null;
            mOnRewardAnimationShowed = null;
            mOnFifthStarFilledByAd = null;
            mShowFinalScore = null;
            mShowStars = null;
            mShowRewards = null;
            mShowBottomGUI = null;
            mOnQuitScoreScreen = null;
            mOnReplay = null;
            mOnReward = null;
        }

        public ScoreData GetScoreData()
        {
            return mScoreData;
        }

        public void SetScoreData(ScoreData scores)
        {
            mScoreData = scores;
        }

        /// <summary>
        /// Fixed sample values for showing the screen without a played round; this also turns
        /// replay off.
        /// </summary>
        ScoreData CreateDummyData()
        {
            ScoreData data = new ScoreData();
            data.CashGained = 100;
            data.HelperScore = 3000;
            data.HoScore = 500000;
            data.OldHoStarLevel = 1.5;
            data.NewHoStarLevel = 2.99f;
            data.OldUserStarCount = 1;
            data.NewUserStarCount = 2;
            data.TimeScore = 25000;
            data.XPGained = 100;
            data.IsHighScore = true;
            data.IsPerfectScore = true;
            data.Level = 4;
            data.OldMaxXp = 2345;
            CanReplay = false;
            return data;
        }

        /// <summary>
        /// First step of the sequence: it notifies listeners, then asks the view to show the final
        /// score.
        /// </summary>
        public void OnScoreAnimationCompleted()
        {
            if (mOnScoreAnimationShowed != null)
            {
                mOnScoreAnimationShowed();
            }
            mShowFinalScore();
        }

        /// <summary>
        /// Tournaments skip the stars and rewards steps and go straight to the bottom buttons;
        /// otherwise the stars step follows.
        /// </summary>
        public void OnFinalScoreAnimationCompleted()
        {
            if (NavigationController.IsTournament)
            {
                mShowBottomGUI();
            }
            else
            {
                mShowStars();
            }
        }

        /// <summary>
        /// Notifies listeners that the stars have finished, then starts the rewards step.
        /// </summary>
        public void OnStarAnimationCompleted()
        {
            if (mOnStarAnimationShowed != null)
            {
                mOnStarAnimationShowed();
            }
            mShowRewards();
        }

        /// <summary>
        /// Only forwards the event to subscribers; the score data is left unchanged.
        /// </summary>
        public void FifthStarFilledByAd()
        {
            if (mOnFifthStarFilledByAd != null)
            {
                mOnFifthStarFilledByAd();
            }
        }

        /// <summary>
        /// Last animation step; it raises no further show event, and the bottom buttons are raised
        /// separately by ShowContinueButtons.
        /// </summary>
        public void OnRewardsAnimationCompleted()
        {
            if (mOnRewardAnimationShowed != null)
            {
                mOnRewardAnimationShowed();
            }
        }

        public void ShowContinueButtons()
        {
            mShowBottomGUI();
        }

        #region Events

        /// <summary>
        /// Each event below has an explicit backing delegate that starts as an empty delegate, so
        /// raising it with no subscribers does nothing until Dispose sets it to null.
        /// </summary>
        System.Action mOnScoreAnimationShowed = delegate { };

        public event System.Action OnScoreAnimationShowed
        {
            add { mOnScoreAnimationShowed += value; }
            remove { mOnScoreAnimationShowed -= value; }
        }

        System.Action mOnStarAnimationShowed = delegate { };

        public event System.Action OnStarAnimationShowed
        {
            add { mOnStarAnimationShowed += value; }
            remove { mOnStarAnimationShowed -= value; }
        }

        System.Action mOnRewardAnimationShowed = delegate { };

        public event System.Action OnRewardAnimationShowed
        {
            add { mOnRewardAnimationShowed += value; }
            remove { mOnRewardAnimationShowed -= value; }
        }

        System.Action mOnFifthStarFilledByAd = delegate { };

        public event System.Action OnFifthStarFilledByAd
        {
            add { mOnFifthStarFilledByAd += value; }
            remove { mOnFifthStarFilledByAd -= value; }
        }

        System.Action mShowFinalScore = delegate { };

        public event System.Action ShowFinalScore
        {
            add { mShowFinalScore += value; }
            remove { mShowFinalScore -= value; }
        }

        System.Action mShowStars = delegate { };

        public event System.Action ShowStars
        {
            add { mShowStars += value; }
            remove { mShowStars -= value; }
        }

        System.Action mShowRewards = delegate { };

        public event System.Action ShowRewards
        {
            add { mShowRewards += value; }
            remove { mShowRewards -= value; }
        }

        System.Action mShowBottomGUI = delegate { };

        public event System.Action ShowBottomGUI
        {
            add { mShowBottomGUI += value; }
            remove { mShowBottomGUI -= value; }
        }

        System.Action mOnQuitScoreScreen = delegate { };

        public event System.Action OnQuitScoreScreen
        {
            add { mOnQuitScoreScreen += value; }
            remove { mOnQuitScoreScreen -= value; }
        }

        System.Action mOnReplay = delegate { };

        public event System.Action OnReplay
        {
            add { mOnReplay += value; }
            remove { mOnReplay -= value; }
        }
        System.Action mOnReward = delegate { };

        public event System.Action OnReward
        {
            add { mOnReward += value; }
            remove { mOnReward -= value; }
        }

        #endregion

        /// <summary>
        /// Leaves the score screen by one of three routes. First it arranges for the input block
        /// count to drop by one when the next load begins.
        /// </summary>
        public void BackToCase()
        {
            // Declared before it is assigned so that the lambda can refer to itself and
            // unsubscribe, which makes the handler run at most once.
            Action callback = null;
            callback = new Action(() =>
            {
                LoadingController.BeginLoadEvent -= callback;
                InputBlockerMask.AddBlockValue(-1);
            });
            LoadingController.BeginLoadEvent += callback;

            if (NavigationController.IsTournament)
            {
                ScoreScreenController.GoToWorldMapDelayed();
            }
            else if (DeepLinkData.TargetType == DeepLinkData.TargetTypeEnum.HO)
            {
                // A deep link that targeted a hidden-object scene is cleared before the world map
                // is loaded.
                DeepLinkData.Clear();
                NavigationController.LoadScene(Scenes.WorldMap);
            }
            else
            {
                // In all other cases, leaving is handed to OnQuitScoreScreen subscribers.
                mOnQuitScoreScreen();
            }
        }

        /// <summary>
        /// Rewards the helper only when cash resources have been learned and the helper is a
        /// player; otherwise it just leaves the screen.
        /// </summary>
        public void ShareScoreScreen()
        {
            Helper helper = HelperHolder.HelperData;

            if (FTUEUtils.FTUEData.ResourceCashLearned.Get()
                && helper != null
                && helper.IsPlayer)
            {
                // Keeps its initial value for networks other than Facebook and GameCenter.
                string userIdHased = string.Empty;
                if (helper.UserDetail.Network == SocialNetwork.Facebook)
                {
                    userIdHased = FacebookUtil.HashFacebookID(helper.UserDetail.UserId);
                }
                else if (helper.UserDetail.Network == SocialNetwork.GameCenter
                         && !TaldavexSingleton.Context.GameCenterAliases.Aliases.TryGetValue(helper.UserDetail.UserId, out userIdHased))
                {
                    // In case GameCenter is removed before user got reward
                    BackToCase();
                }

                // Reached for every player helper, including when the GameCenter alias lookup
                // failed and BackToCase has already run.
                ScoreScreenController.GiveHelperReward(userIdHased);
                mOnReward();
            }
            else
            {
                BackToCase();
            }
        }

        /// <summary>
        /// Logs a declined reward only for a user logged in to Facebook with an eligible player
        /// helper; the screen is left in every case.
        /// </summary>
        public void IgnoreShare()
        {
            if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
            {
                Helper helper = HelperHolder.HelperData;

                if (FTUEUtils.FTUEData.ResourceCashLearned.Get()
                    && helper != null
                    && helper.IsPlayer)
                {
                    // User has Facebook but didn't accept to give reward to helper/buddy
                    FenteRaAnalytics.LogEvent("Social.NoRewardFriend");
                }
            }

            BackToCase();
        }

        public void Replay()
        {
            mOnReplay();
        }

        /// <summary>
        /// Offers the video ad when the fractional part of the new star level reaches the
        /// configured percentage for the next star. Example: NewHoStarLevel 2.4 gives star 2 and a
        /// fraction of about 0.4, so ScorescreenToStar3 applies, and a value of 30 gives a
        /// threshold of 0.3, so the check passes if an ad is available.
        /// </summary>
        public bool IsVideoAdsEnable()
        {
            int star = (int)Math.Floor(mScoreData.NewHoStarLevel);
            double decimalScoreLevel = mScoreData.NewHoStarLevel - star;
            VideoAdsConfig config = SwrveConfig.Get<VideoAdsConfig>();
            // Kept for star levels outside 0 to 4. At 5.0 the fraction is 0, which is below the
            // 0.01 threshold, so only the cheat toggle can enable the ad.
            float unlockScore = 1;

            switch (star)
            {
                case 0:
                    {
                        unlockScore = config.ScorescreenToStar1;
                        break;
                    }
                case 1:
                    {
                        unlockScore = config.ScorescreenToStar2;
                        break;
                    }
                case 2:
                    {
                        unlockScore = config.ScorescreenToStar3;
                        break;
                    }
                case 3:
                    {
                        unlockScore = config.ScorescreenToStar4;
                        break;
                    }
                case 4:
                    {
                        unlockScore = config.ScorescreenToStar5;
                        break;
                    }
            }

            // The cheat toggle is enough on its own; otherwise both the progress threshold and ad
            // availability must hold.
            return CheatMenu.ToggleVal("VideoAd") 
                || (decimalScoreLevel >= (unlockScore / 100) //User has enough time to watch the video
                       && UnityAdsHelper.CanShowAd(ContextualAds.Scorescreen) == AdDisponibility.Available);//Video is not ready, no need to propose the option
        }

        /// <summary>
        /// Plain result container; every field is public except the raw cash value.
        /// </summary>
        public class ScoreData
        {
            public int HoScore;
            public int TimeScore;
            public int HelperScore;

            public int XPGained;
            public int OldXP;
            public int OldCash;
            /// <summary>
            /// Raw cash as it was set, before any modifier.
            /// </summary>
            int Cash;
            public int CashGained
            {
                // Applies the HappyHoursConfig cash modifier on each read, so reading the value
                // back may not return what was set.
                get
                {
                    return SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(Cash, ResourceType.Cash, false, false);
                }
                set { Cash = value; }
            }

            public double OldHoStarLevel;
            public double NewHoStarLevel;
            public int OldUserStarCount;
            public int NewUserStarCount;
            public bool IsHighScore;
            public bool IsPerfectScore;
            public int Level;
            public int OldMaxXp;
            
        }
    }
}
