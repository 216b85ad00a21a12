/*
 * Runs the end-of-level score screen as a chain of coroutines and DOTween animations, with the
 * presenter deciding when each stage starts. DisplayScores, DisplayFinalScore, DisplayStars and
 * DisplayRewards each play one stage and report back through an On...Completed method, after which
 * the presenter triggers the next stage. Every stage reads the ScoreData stored by SetScores. A
 * left mouse press sets a shared skip flag that shortens waits and completes running tweens. The
 * bottom buttons (share, ignore, replay, video ad) use a shared leaving flag and saved
 * interactability so only one exit action runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Taldavex;
using Taldavex.Data;
using HeavyDutyInspector;
using Helpers.LMH;
using SaveData;
using static CoreEngine.TimeTracker.TimeTracker;
using UnityEngine.Advertisements;

namespace BelsaZa
{
    [GUI(typeof(ScoreScreenPresenter))]
    public sealed class ScoreScreenView : GUIBaseView, IScoreScreenView
    {
        /// <summary>
        /// Timing values set in the inspector. Each getter scales its base value by SpeedMultiplier
        /// unless asked not to; for example, mShort 0.5 with SpeedMultiplier 2 gives Short() = 1.0
        /// and Short(false) = 0.5.
        /// </summary>
        [Serializable]
        public class Durations
        {
            [SerializeField]
            float mShort;

            [SerializeField]
            float mMedium;

            [SerializeField]
            float mLong;

            [SerializeField]
            float mVeryLong;

            /// <summary>
            /// Also used directly, unscaled by any base duration, as the wait after the final score
            /// counters start.
            /// </summary>
            public float SpeedMultiplier;

            public float Short(bool multiplied = true)
            {
                return mShort * Multiple(multiplied);
            }

            public float Medium(bool multiplied = true)
            {
                return mMedium * Multiple(multiplied);
            }

            public float Long(bool multiplied = true)
            {
                return mLong * Multiple(multiplied);
            }

            public float VeryLong(bool multiplied = true)
            {
                return mVeryLong * Multiple(multiplied);
            }

            /// <summary>
            /// Returns the factor applied by the getters: SpeedMultiplier when scaling is wanted,
            /// otherwise 1 so the raw inspector value comes back.
            /// </summary>
            private float Multiple(bool useMultiplier)
            {
                return useMultiplier ? SpeedMultiplier : 1f;
            }
        }

        /// <summary>
        /// Localization keys for the reward button text, chosen in ShowBottomGUI; the tournament
        /// layout always uses the without-helper key.
        /// </summary>
        const string mWithHelperTag = "GUI_BUTTON_HELPER_REWARD";
        const string mWithoutHelperTag = "GUI_GENERIC_BUTTON_CONTINUE";

        /// <summary>
        /// Stored by SetScores and read by every animation stage; SetToNextStar later overwrites
        /// NewHoStarLevel after a rewarded video.
        /// </summary>
        ScoreScreenModel.ScoreData mScores;

        GameObject stars;
        /// <summary>
        /// Intermediate reward text position; the X and Y tweens in PlayRewardsAnimation change
        /// these separately, and the Y tween's OnUpdate writes both to the transform.
        /// </summary>
        float scorePosX;
        float scorePosY;
        [SerializeField]
        Durations mTiming;

        [SerializeField]
        GameObject mShareButton;

        [SerializeField]
        GameObject mIgnoreButton;

        [SerializeField]
        UnityEngine.UI.Button mReplayButton;

        [SerializeField]
        Material mGrayscale;

        [SerializeField]
        RawImage mEnergyIcon;

        [SerializeField]
        RawImage mArrowIcon;

        [SerializeField]
        Text mBreakdownBase;

        [SerializeField]
        Text mBreakdownTime;

        [SerializeField]
        Text mBreakdownHelper;

        [SerializeField]
        GameObject mBreakdownButton;

        [SerializeField]
        [ComponentSelection]
        IncrementText mScoreIncrement;

        [SerializeField]
        [ComponentSelection]
        IncrementText mTimeIncrement;

        [SerializeField]
        GameObject mDebra;

        [SerializeField]
        GameObject mHarry;

        [SerializeField]
        [ComponentSelection]
        FadeAndMove mDebraLeave;

        [SerializeField]
        [ComponentSelection]
        FadeAndMove mHarryLeave;

        [SerializeField]
        GameObject mScoreBall;

        [SerializeField]
        GameObject mTimeBall;

        [SerializeField]
        GameObject mHelperBall;

        [SerializeField]
        IncrementTextAdditive mHelperIncrement;

        [SerializeField]
        ComponentEnablerSM mScoreSM;

        [SerializeField]
        ComponentEnablerSM mTimeSM;

        [SerializeField]
        ComponentEnablerSM mHelperSM;

        [SerializeField]
        ComponentEnablerSM mStarsSM;

        [SerializeField]
        ComponentEnablerSM mRewardBarSM;

        [SerializeField]
        ComponentEnablerSM mRewardSM;

        [SerializeField]
        GameObject mPerfectObjectActivate;

        [SerializeField]
        [ComponentSelection]
        IncrementText mScoreIncrement2;

        [SerializeField]
        [ComponentSelection]
        IncrementText mTimeDecrement;

        [SerializeField]
        [ComponentSelection]
        IncrementText mHelperDecrement;

        [SerializeField]
        GameObject mNewHighScoreObjectActivate;

        [SerializeField]
        StarController mStar1Controller;

        [SerializeField]
        StarController mStar2Controller;

        [SerializeField]
        StarController mStar3Controller;

        [SerializeField]
        StarController mStar4Controller;

        [SerializeField]
        StarController mStar5Controller;

        [SerializeField]
        Text mXPAmount;

        [SerializeField]
        Text mCoinsAmount;

        [SerializeField]
        RawImage mHelperParticle;

        [SerializeField]
        RawImage mRewardScoreParticleRenderer;

        [SerializeField]
        ParticleSystem mRewardScoreParticle;

        [SerializeField]
        RawImage mRewardParticleRenderer;

        [SerializeField]
        ParticleSystem mRewardParticle;

        [SerializeField]
        Text mScoreRewardMobile;

        [SerializeField]
        Text mScoreRewardDestination;

        [SerializeField]
        GameObject mCashReward;

        [SerializeField]
        ScoreScreenLeaderboardView mLeaderboardView;

        [SerializeField]
        Text mRewardButtonText;

        [SerializeField]
        GameObject mRewardSocialCoinDock;

        [SerializeField]
        GameObject mRewardSocialCoinItem;

        [SerializeField]
        Text mRewardSocialCoinText;

        [SerializeField]
        GameObject mReplayEnergyIcon;

        [SerializeField]
        GameObject mVideoAdsDock;

        /// <summary>
        /// Starts as an empty delegate so PlayRewardsAnimation can invoke it without a null check
        /// even when nobody has subscribed.
        /// </summary>
        System.Action _ShowExperience = () => { };
        public event System.Action ShowExperience
        {
            add { _ShowExperience += value; }
            remove { _ShowExperience -= value; }
        }

        private ScoreScreenPresenter Presenter
        {
            get { return mPresenter as ScoreScreenPresenter; }
        }

        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// mSkipEverything is set by any click in Update and cleared only at the start of
        /// PlayScoreAnimation. leaving blocks a second exit action once one button has been
        /// handled. mReplayButtonInteractibility keeps the replay button state across a video ad.
        /// </summary>
        bool mSkipEverything = false;
        bool leaving = false;
        bool mReplayButtonInteractibility;

        /// <summary>
        /// Controls only whether the replay button is shown; SetupReplayButton separately decides
        /// whether it is clickable from the player's energy.
        /// </summary>
        public bool CanReplay
        {
            get;
            set;
        }

        /// <summary>
        /// When the cash resource has not been learned yet, the cash reward and the moving
        /// score-to-cash text are hidden before the scores are passed on and stored.
        /// </summary>
        public void SetScores(ScoreScreenModel.ScoreData scores)
        {
            if (!FTUEUtils.FTUEData.ResourceCashLearned.Value)
            {
                mCashReward.SetActive(false);
                mScoreRewardMobile.gameObject.SetActive(false);
            }

            Presenter.SetScores(scores);
            mScores = scores;
        }

        /// <summary>
        /// The parent canvas search starts at the parent, so this view's own Canvas is used only
        /// when no ancestor has one, and "Default" when neither exists.
        /// </summary>
        public override string SortingLayerName
        {
            get
            {
                Canvas parentCanvas = this.transform.parent != null ? this.transform.parent.GetComponentInParent<Canvas>() : null;
                if (parentCanvas != null)
                {
                    return parentCanvas.sortingLayerName;
                }
                else if (this.GetComponent<Canvas>() != null)
                {
                    return this.GetComponent<Canvas>().sortingLayerName;
                }
                return "Default"; //Defaults
            }
        }

        /// <summary>
        /// A single left mouse press anywhere switches every later wait and tween stage into skip
        /// mode until the next PlayScoreAnimation resets it.
        /// </summary>
        public void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mSkipEverything = true;
            }
        }

        /// <summary>
        /// DOTween.CompleteAll jumps every running tween to its end and fires its OnComplete
        /// callbacks, so chained reward stages run immediately once skipping is requested.
        /// </summary>
        void SkipAnimationsIfRequested()
        {
            if (mSkipEverything)
            {
                DOTween.CompleteAll();
            }
        }

        /// <summary>
        /// Waits at least one frame even for a zero delay or when skipping, then ends early as soon
        /// as the skip flag is set. Timing uses Time.timeSinceLevelLoad, so it follows the game
        /// time scale. On exit it completes all tweens if skipping was requested.
        /// </summary>
        private IEnumerator SkippableWaitForSeconds(float delay)
        {
            float next = Time.timeSinceLevelLoad + delay;

            yield return null; // wait one frame
            
            while (!mSkipEverything && Time.timeSinceLevelLoad < next)
            {
                yield return null;
            }

            SkipAnimationsIfRequested();
        }

        public void DisplayScores(ScoreScreenModel.ScoreData scores)
        {
            SetScores(scores);
            StartCoroutine(PlayScoreAnimation());
        }

        /// <summary>
        /// Fills the breakdown texts, then staggers the stages with skippable waits: the balls fly
        /// in, the score counter starts, the time counter starts, the helper state starts, then the
        /// character and perfect marker appear and the helper bonus loop runs. It ends by reporting
        /// completion to the presenter.
        /// </summary>
        public IEnumerator PlayScoreAnimation()
        {
            mSkipEverything = false;
            mBreakdownBase.text = mScores.HoScore.ToStringWithThousandsSeparator();
            mBreakdownTime.text = mScores.TimeScore.ToStringWithThousandsSeparator();
            mBreakdownHelper.text = mScores.HelperScore.ToStringWithThousandsSeparator();
            mBreakdownButton.SetActive(false);

            // The same state name drives the score, time and helper state machines so their
            // display states stay in step.
            const string state = "DisplayScores";
            yield return StartCoroutine(SkippableWaitForSeconds(mTiming.Short(true)));

            mScoreBall.SetActive(true);
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_Fly_Down");
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_Fly_Down", 1, 1, 0.5f);
            mTimeBall.SetActive(true);
            yield return StartCoroutine(SkippableWaitForSeconds(mTiming.Long(true)));
            mScoreIncrement.targetAmount = mScores.HoScore;
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_Counter_01", 1, 1, 0.3f);
            mScoreSM.ChangeState(state);
            yield return StartCoroutine(SkippableWaitForSeconds(mTiming.VeryLong(true)));
            mTimeIncrement.targetAmount = mScores.TimeScore;
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_Counter_02", 1, 1, 0.2f);
            mTimeSM.ChangeState(state);
            yield return StartCoroutine(SkippableWaitForSeconds(mTiming.VeryLong(true)));

            mHelperSM.ChangeState(state);
            
            // A character is shown unless the player skipped after the FTUE was completed. With no
            // current task, mDebra is used.
            if (!mSkipEverything || !FTUEUtils.IsFtueCompleted)
            { 
                if (NavigationController.CurrentTaskData == null || NavigationController.CurrentTaskData.TaskSide == TaskData.Side.White)
                {
                    mDebra.SetActive(true);
                }
                else if (NavigationController.CurrentTaskData.TaskSide == TaskData.Side.Black)
                {
                    mHarry.SetActive(true);
                }
            }
            
            if (mScores.IsPerfectScore)
            {
                mPerfectObjectActivate.SetActive(true);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("HO_Completed_Case", 1, 1, 0.1f);
            }
            yield return StartCoroutine(SkippableWaitForSeconds(mTiming.VeryLong(true)));

            // Each loop pass shows mHelperBall once and waits until it is no longer active in the
            // hierarchy. The pass count is HelperScore / 20000 with integer division, so 45000
            // gives 2 passes and the remainder gets no ball. A click during the loop stops further
            // passes.
            mHelperParticle.gameObject.SetActive(true);
            mHelperIncrement.incrementAmount = 20000;
            for (int i = 0; i < mScores.HelperScore / 20000; i++)
            {
                if (mSkipEverything)
                    break;

                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_Helper_Bonus");
                mHelperBall.SetActive(true);
                while (mHelperBall.activeInHierarchy)
                {
                    yield return null;
                }
            }
            // Hides the ball in case the loop was stopped by a skip while it was still showing.
            mHelperBall.SetActive(false);
            yield return StartCoroutine(SkippableWaitForSeconds(mTiming.VeryLong(true)));
            mHelperParticle.gameObject.SetActive(false);

            OnScoreAnimationCompleted();
        }

        public void OnScoreAnimationCompleted()
        {
            Presenter.OnScoreAnimationCompleted();
        }

        public void DisplayFinalScore()
        {
            StartCoroutine(PlayFinalScoreAnimation());
        }

        /// <summary>
        /// Counts the main score up from HoScore to the sum of all three parts while the time and
        /// helper counters count down to zero. For example, Ho 10000, Time 3000 and Helper 40000
        /// make the main counter run from 10000 to 53000. Stars are skipped in tournaments.
        /// </summary>
        public IEnumerator PlayFinalScoreAnimation()
        {
            const string state = "DisplayFinalScores";
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_Counter_Final_Score");

            mScoreIncrement2.baseAmount = mScores.HoScore;
            mScoreIncrement2.targetAmount = mScores.HoScore + mScores.TimeScore + mScores.HelperScore;
            mTimeDecrement.baseAmount = mScores.TimeScore;
            mTimeDecrement.targetAmount = 0;
            mHelperDecrement.baseAmount = mScores.HelperScore;
            mHelperDecrement.targetAmount = 0;
            mScoreSM.ChangeState(state);
            mTimeSM.ChangeState(state);
            mHelperSM.ChangeState(state);

            // Waits exactly SpeedMultiplier seconds rather than one of the scaled durations.
            yield return StartCoroutine(SkippableWaitForSeconds(mTiming.SpeedMultiplier));

            mBreakdownButton.SetActive(true);
            if (!NavigationController.IsTournament)
            {
                SetupStars();
                mStarsSM.ChangeState(state);
                yield return StartCoroutine(SkippableWaitForSeconds(mTiming.Short(true)));
            }
            if (mScores.IsHighScore)
            {
                mNewHighScoreObjectActivate.SetActive(true);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_High_Score");
            }

            if (!NavigationController.IsTournament)
            {
                // While the FTUE is not completed, only the third star stays visible; SetupStars
                // and PlayStarAnimation use that star in the same case.
                if (!FTUEUtils.IsFtueCompleted)
                {
                    mStar1Controller.gameObject.SetActive(false);
                    mStar2Controller.gameObject.SetActive(false);
                    mStar4Controller.gameObject.SetActive(false);
                    mStar5Controller.gameObject.SetActive(false);
                }
                mScoreSM.ChangeState("DisplayStars");

                yield return StartCoroutine(SkippableWaitForSeconds(mTiming.VeryLong(true)));
            }

            OnFinalScoreAnimationCompleted();
        }

        /// <summary>
        /// Shows the stars at the level held before this play, so the later fill animates from old
        /// to new. During the FTUE only the third star is initialized.
        /// </summary>
        void SetupStars()
        {
            if (FTUEUtils.IsFtueCompleted)
            {
                mStar1Controller.InitStar((float)mScores.OldHoStarLevel);
                mStar2Controller.InitStar((float)mScores.OldHoStarLevel);
                mStar4Controller.InitStar((float)mScores.OldHoStarLevel);
                mStar5Controller.InitStar((float)mScores.OldHoStarLevel);
            }
            mStar3Controller.InitStar((float)mScores.OldHoStarLevel);
        }

        public void OnFinalScoreAnimationCompleted()
        {
            Presenter.OnFinalScoreAnimationCompleted();
        }

        public void DisplayStars()
        {
            StartCoroutine(PlayStarAnimation());
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_Filling_Star");
        }

        /// <summary>
        /// Fills star 1 to the new level after the FTUE, or star 3 to the new level plus 2 during
        /// it (new level 1 fills to 3). It waits for the fill callback or a skip, then finishes
        /// every star and lets the star count increase call OnStarsAnimationCompleted.
        /// </summary>
        public IEnumerator PlayStarAnimation()
        {
            bool moveNext = false;
            if (FTUEUtils.IsFtueCompleted)
            {
                mStar1Controller.FillStar((float)mScores.NewHoStarLevel, () =>
                {
                    moveNext = true;
                });
            }
            else
            {
                mStar3Controller.FillStar((float)mScores.NewHoStarLevel + 2f, () =>
                {
                    moveNext = true;
                });
            }

            while (!moveNext && !mSkipEverything)
            {
                yield return null;
            }

            yield return StartCoroutine(SkippableWaitForSeconds(mTiming.Short(true)));
            mScoreSM.ChangeState("DisplayStarsDone");
            mStar1Controller.OnCompleteFillAllAnimation();
            mStar2Controller.OnCompleteFillAllAnimation();
            mStar3Controller.OnCompleteFillAllAnimation();
            mStar4Controller.OnCompleteFillAllAnimation();
            mStar5Controller.OnCompleteFillAllAnimation();
            if (FTUEUtils.IsFtueCompleted)
            {
                mStar1Controller.IncreaseStarCount(OnStarsAnimationCompleted, true);
            }
            else
            {
                mStar3Controller.IncreaseStarCount(OnStarsAnimationCompleted, true);
            }

            SkipAnimationsIfRequested();
        }

        /// <summary>
        /// Logs a UI event at the current mouse position before the presenter moves on to the
        /// rewards stage.
        /// </summary>
        public void OnStarsAnimationCompleted()
        {
            UIEventManager.LogEvent(stars, Input.mousePosition);
            Presenter.OnStarsAnimationCompleted();
        }

        /// <summary>
        /// The score-to-coins sound plays only when the cash resource has been learned, which is
        /// the same condition under which the cash flight animation runs.
        /// </summary>
        public void DisplayRewards()
        {
            PlayRewardsAnimation();

            if (FTUEUtils.FTUEData.ResourceCashLearned.Value)
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("SCR_SCR_Score_To_Coins");
        }

        /// <summary>
        /// Shows XP and the cash earned from the total score, then, if cash is learned, flies the
        /// cash text to its destination. The text scales up to 1.2, nudges 10 units left, then
        /// moves to the destination X while a linear Y tween carries it down. On arrival it plays a
        /// particle, sets the destination text to CashGained, hides the moving text and reports
        /// completion when the font-size tween ends. These tweens use unscaled durations. Without
        /// cash learned, completion is reported immediately.
        /// </summary>
        public void PlayRewardsAnimation()
        {
            const string state = "DisplayRewards";
            mXPAmount.text = mScores.XPGained.ToString();

            int totalScore = mScores.HoScore + mScores.TimeScore + mScores.HelperScore;
            mScoreRewardMobile.text = SwrveConfig.Get<EconomyConfig>().GetCashFromScore(totalScore).ToString();
            mScoreRewardMobile.color = Color.white;
            mRewardScoreParticleRenderer.gameObject.SetActive(true);
            mRewardScoreParticle.Play();
            // The score particle renderer is hidden again after one second regardless of skip
            // state.
            this.DelayedAction(() => 
                {
                    mRewardScoreParticleRenderer.gameObject.SetActive(false); 
                }, 1f);
            mRewardBarSM.ChangeState(state);
            mRewardSM.ChangeState(state);

            if (!FTUEUtils.IsFtueCompleted)
            {
                _ShowExperience();
            }

            if (FTUEUtils.FTUEData.ResourceCashLearned.Value)
            {
                float shortTime = mTiming.Short(false);
                float mediumTime = mTiming.Medium(false);
                float longTime = mTiming.Long(false);
                // Each nested stage creates new tweens after earlier CompleteAll calls have run,
                // which is why SkipAnimationsIfRequested is repeated inside the callbacks: it lets
                // a skip propagate through the whole chain.
                DOTween.To(() => mScoreRewardMobile.rectTransform.localScale, x => mScoreRewardMobile.rectTransform.localScale = x, new Vector3(1.2f, 1.2f, 1.2f), longTime).OnComplete(() =>
                    {
                        scorePosX = mScoreRewardMobile.rectTransform.position.x;
                        scorePosY = mScoreRewardMobile.rectTransform.position.y;

                        DOTween.To(() => scorePosX, x => scorePosX = x, mScoreRewardMobile.rectTransform.position.x - 10f, longTime).SetDelay(longTime *0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
                        {
                        DOTween.To(() => scorePosX, x => scorePosX = x, mScoreRewardDestination.rectTransform.position.x, longTime).SetEase(Ease.InCubic);
                            SkipAnimationsIfRequested();
                        });

                        // Only this tween writes the transform position, combining its Y with the
                        // X held by the separate X tweens. Because of its 2×long duration and
                        // medium delay, it also sets when the arrival stage starts.
                        DOTween.To(() => scorePosY, x => scorePosY = x, mScoreRewardDestination.rectTransform.position.y, 2f * longTime).SetDelay(mediumTime).SetEase(Ease.Linear).OnUpdate(() =>
                        {
                            mScoreRewardMobile.rectTransform.position = new Vector3(scorePosX, scorePosY, 0);
                        }).OnComplete(() =>
                        {
                            mRewardParticleRenderer.gameObject.SetActive(true);
                            mRewardParticle.Play();
                            this.DelayedAction(() =>
                            {
                                mScoreRewardDestination.text = mScores.CashGained.ToString();
                                mScoreRewardMobile.gameObject.SetActive(false);
                            }, shortTime);

                            DOTween.To(() => mScoreRewardMobile.rectTransform.localScale, x => mScoreRewardMobile.rectTransform.localScale = x, Vector3.one, longTime).SetDelay(mediumTime);
                            DOTween.To(() => mScoreRewardMobile.fontSize, x => mScoreRewardMobile.fontSize = 96, 84, longTime).SetDelay(mediumTime).OnComplete(() =>
                            {
                                OnRewardsAnimationCompleted();
                            });
                            SkipAnimationsIfRequested();
                        });
                        SkipAnimationsIfRequested();
                    });
            }
            else
            {
                OnRewardsAnimationCompleted();
            }

            SkipAnimationsIfRequested();
        }

        /// <summary>
        /// Subscribed to OnUserResetCanceled in OnRewardsAnimationCompleted; it rebuilds the
        /// leaderboard with no completion action.
        /// </summary>
        public void RefreshLeaderboard()
        {
            InitLeaderboardView(() => { });
        }

        /// <summary>
        /// Unsubscribes the refresh handler first, so a refresh does not stay registered after it
        /// fires. It picks the no-friends or friends leaderboard by the number of friends returned,
        /// and onComplete is passed on to that view.
        /// </summary>
        public void InitLeaderboardView(System.Action onComplete)
        {
            TaldavexSingleton.Context.OnUserResetCanceled -= RefreshLeaderboard;

            var friends = TaldavexSingleton.Context.GetFriends(
                (userId, userDetail, friendData) => new Helper(userId, userDetail, friendData), new Helper.HelperComparer());
            if (friends.Count == 0)
            {
                mLeaderboardView.InitNoFriends(mScores, onComplete);
            }
            else
            {
                mLeaderboardView.InitFriends(mScores, onComplete);
            }
        }

        /// <summary>
        /// Starts the character exit (mDebraLeave for a test showcase with no task, otherwise by
        /// task side after the FTUE is completed). It shows the not-connected leaderboard when
        /// neither social login is active. The presenter is told only after the leaderboard
        /// finishes, except during the FTUE, when it is told at once and the refresh handler is
        /// removed again.
        /// </summary>
        public void OnRewardsAnimationCompleted()
        {
            TaldavexSingleton.Context.OnUserResetCanceled += RefreshLeaderboard;

            bool isTestShowcase = NavigationController.CurrentTaskData == null;

            if (isTestShowcase)
                mDebraLeave.enabled = true;
            else
            {
                if (FTUEUtils.FTUEData.FTUECompleted.Get())
                {
                    if (NavigationController.CurrentTaskData.TaskSide == TaskData.Side.White)
                        mDebraLeave.enabled = true;
                    else if (NavigationController.CurrentTaskData.TaskSide == TaskData.Side.Black)
                        mHarryLeave.enabled = true;
                }
            }

            if (!TaldavexSingleton.Context.IsFacebook && !TaldavexSingleton.Context.IsGameCenter)
            {
                mLeaderboardView.InitNotConnected(mScores, () => { });
            }

            if (FTUEUtils.FTUEData.FTUECompleted.Get() || isTestShowcase)
            {
                InitLeaderboardView(() => Presenter.OnRewardsAnimationCompleted());
                mLeaderboardView.gameObject.SetActive(true);
            }
            else
            {
                TaldavexSingleton.Context.OnUserResetCanceled -= RefreshLeaderboard;
                Presenter.OnRewardsAnimationCompleted();
            }
        }

        /// <summary>
        /// Tournament layout: continue text, no social coin dock, no ignore or replay button, and
        /// only the share button.
        /// </summary>
        public void ShowTournamentBottomGUI()
        {
            TaldavexSingleton.Context.Logger.Silly("ShowBottomGUI");
            mRewardButtonText.text = LocalizationManager.GetLocal(mWithoutHelperTag);

            mRewardSocialCoinDock.SetActive(false);
            mIgnoreButton.SetActive(false);
            mShareButton.SetActive(true);
            mReplayButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the social coin reward only when cash is learned and the current helper is a
        /// player. It shows the video ad dock if the presenter allows ads, and keeps the replay
        /// button in sync with energy changes.
        /// </summary>
        public void ShowBottomGUI()
        {
            TaldavexSingleton.Context.Logger.Silly("ShowBottomGUI");
            var helperData = HelperHolder.HelperData;
            if (FTUEUtils.FTUEData.ResourceCashLearned.Get() && 
                    helperData != null && 
                    helperData.IsPlayer)
            {
                mRewardButtonText.text = LocalizationManager.GetLocal(mWithHelperTag);
                mRewardSocialCoinText.text = "+" + SwrveConfig.Get<SocialConfig>().CashGain_SendHelperGift;
                mRewardSocialCoinDock.SetActive(true);
            }
            else
            {
                mRewardButtonText.text = LocalizationManager.GetLocal(mWithoutHelperTag);
                mRewardSocialCoinDock.SetActive(false);
            }

            mIgnoreButton.SetActive(false);
            mShareButton.SetActive(true);

            if (Presenter.IsVideoAdsEnable())
                   mVideoAdsDock.SetActive(true);

            // Kept in a field so Dispose can unsubscribe the exact same delegate from the energy
            // change event.
            mSetupReplay = (int pOld, int pNew) => { SetupReplayButton(); };
            TaldavexSingleton.Context.CurrentUser.Get().Energy.OnChanged += mSetupReplay;
            SetupReplayButton();
        }

        Datum<int>.ChangedEventHandler mSetupReplay;
        Material mIconMaterialHolder;

        bool mDisposed;

        /// <summary>
        /// The mDisposed guard makes the unsubscriptions and the clearing of references run once,
        /// while base.Dispose still runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (mSetupReplay != null)
                {
                    TaldavexSingleton.Context.CurrentUser.Get().Energy.OnChanged -= mSetupReplay;
                    mSetupReplay = null;
                }

                TaldavexSingleton.Context.OnUserResetCanceled -= RefreshLeaderboard;

                _ShowExperience = null;
                mIconMaterialHolder = null;
                mDisposed = true;
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Before graying out the first time, it saves the arrow icon's material and later restores
        /// both icons to it; an icon that was never grayed keeps its own material. Visibility is
        /// set from CanReplay separately from the energy check.
        /// </summary>
        void SetupReplayButton()
        {
            if (!Presenter.UserHasEnoughtEnergyForReplay())
            {
                if (mIconMaterialHolder == null)
                    mIconMaterialHolder = mArrowIcon.material;
                mReplayButton.interactable = false;
                mArrowIcon.material = mGrayscale;
                mEnergyIcon.material = mGrayscale;
            }
            else
            {
                if (mIconMaterialHolder != null)
                {
                    mArrowIcon.material = mIconMaterialHolder;
                    mEnergyIcon.material = mIconMaterialHolder;
                }
                mReplayButton.interactable = true;
            }

            mReplayButton.gameObject.SetActive(CanReplay);
        }

        /// <summary>
        /// Blocks input and sets leaving so later share, ignore, replay or video clicks do nothing.
        /// The social coin event is logged only when that reward is visible.
        /// </summary>
        public void OnShareClicked()
        {
            if (!leaving)
            {
                InputBlockerMask.AddBlockValue(1);
                leaving = true;

                if (mRewardSocialCoinDock.activeSelf)
                    UIEventManager.LogEvent(mRewardSocialCoinItem, Input.mousePosition);

                Presenter.OnShareClicked();
            }
        }

        /// <summary>
        /// Disables the buttons while the ad plays and restores them when the video closes.
        /// SetupVideoStars receives the result. Hiding the dock prevents a second ad request from
        /// this screen.
        /// </summary>
        public void OnVideoAdsClicked()
        {
            if (!leaving)
            {
                SetButtonsUninteractable();

                AdDescription add = new AdDescription(ContextualAds.Scorescreen, SetupVideoStars);
                UnityAdsHelper.OnVideoClosed += this.RestoreButtonsInteractability;
                UnityAdsHelper.ShowVideoAd(add);
                mVideoAdsDock.SetActive(false);
            }
        }

        /// <summary>
        /// An unfinished video only restores the buttons. A finished one resets all stars to the
        /// current new level, raises the saved score to the next star and replays the fill.
        /// </summary>
        void SetupVideoStars(bool isFinished)
        {
            if (!isFinished)
            {
                RestoreButtonsInteractability();
                return;
            }

            mStar1Controller.InitStar((float)mScores.NewHoStarLevel);
            mStar2Controller.InitStar((float)mScores.NewHoStarLevel);
            mStar3Controller.InitStar((float)mScores.NewHoStarLevel);
            mStar4Controller.InitStar((float)mScores.NewHoStarLevel);
            mStar5Controller.InitStar((float)mScores.NewHoStarLevel);
            SetToNextStar();
            StartCoroutine(ReplayStarAnimation());
        }

        /// <summary>
        /// Adds the score needed for the next star to this task's saved total and rounds the
        /// resulting star count up (2.4 becomes 3). That value is saved, then the in-memory count
        /// is set one lower until SaveNewHoData writes the full value after the animation.
        /// </summary>
        void SetToNextStar()
        {
            string hoName = NavigationController.CurrentTaskData.TaskName;
            HiddenObjectData hod = TaldavexSingleton.Context.CurrentUser.Get().GetHiddenObjectData(hoName);
            hod.TotalScore.Value += HiddenObjectSceneController.GetHoScoreNeededForNextStar(hod.TotalScore.Get());
            mScores.NewHoStarLevel = Math.Ceiling(hod.TotalStars.Get());
            hod.TotalStars.Set(mScores.NewHoStarLevel);
            TaldavexSingleton.Context.Save(true);
            hod.TotalStars.Set(mScores.NewHoStarLevel - 1);
        }

        /// <summary>
        /// Unlike PlayStarAnimation, this wait does not check the skip flag and continues only when
        /// star 1 reports the fill is done.
        /// </summary>
        IEnumerator ReplayStarAnimation()
        {
            bool moveNext = false;
            mStar1Controller.FillStar((float)mScores.NewHoStarLevel, () => { moveNext = true; });

            while (!moveNext)
            {
                yield return null;
            }

            mStar1Controller.OnCompleteFillAllAnimation();
            mStar2Controller.OnCompleteFillAllAnimation();
            mStar3Controller.OnCompleteFillAllAnimation();
            mStar4Controller.OnCompleteFillAllAnimation();
            mStar5Controller.OnCompleteFillAllAnimation();
            mStar1Controller.IncreaseStarCount(SaveNewHoData, false);
        }

        /// <summary>
        /// Writes the final star count back. Flooring the level to exactly 5 (5.0 gives 5) tells
        /// the presenter that the fifth star was earned through the ad, and then the buttons are
        /// restored.
        /// </summary>
        void SaveNewHoData()
        {
            string hoName = NavigationController.CurrentTaskData.TaskName;
            HiddenObjectData hiddenObjectData = TaldavexSingleton.Context.CurrentUser.Get().GetHiddenObjectData(hoName);
            hiddenObjectData.TotalStars.Set(mScores.NewHoStarLevel);
            double stars = mScores.NewHoStarLevel;
            if (Mathf.FloorToInt((float)stars) == 5)
                Presenter.FifthStarFilledByAd();

            RestoreButtonsInteractability();
        }

        /// <summary>
        /// Same one-time exit guard as share: input is blocked and leaving is set before the
        /// presenter is told.
        /// </summary>
        public void OnIgnoreClicked()
        {
            if (!leaving)
            {
                InputBlockerMask.AddBlockValue(1);
                leaving = true;

                Presenter.OnIgnoreClicked();
            }
        }

        /// <summary>
        /// Loads the highscore for the lower-cased task name first. The Finally callback runs
        /// whether the load succeeds or fails, so the replay always proceeds after it.
        /// </summary>
        public void OnReplayClicked()
        {
            if (!leaving)
            {
                InputBlockerMask.AddBlockValue(1);
                leaving = true;

                Leaderboard_Highscore.LoadSingleHoHighscore(NavigationController.CurrentTaskData.TaskName.ToLowerFast())
                    .Finally(() =>
                    {
                        UIEventManager.LogEvent(mReplayEnergyIcon, Vector2.zero);
                        Presenter.OnReplayClicked();
                    }).Done();
            }
        }

        /// <summary>
        /// Stores the replay button's current interactability before disabling every button under
        /// the share object, so a button grayed out for low energy is not re-enabled after the ad.
        /// </summary>
        void SetButtonsUninteractable()
        {
            mReplayButtonInteractibility = mReplayButton.interactable;
            Button[] buttons = mShareButton.GetComponentsInChildren<Button>();
            foreach (Button iButton in buttons)
                iButton.interactable = false;
            if (mIgnoreButton.activeSelf)
                mIgnoreButton.GetComponentInChildren<Button>().interactable = false;
        }

        /// <summary>
        /// Removes itself from OnVideoClosed so repeated ads do not stack handlers. It re-enables
        /// every button except replay, which returns to its saved state, and re-enables the ignore
        /// button only if it is shown.
        /// </summary>
        void RestoreButtonsInteractability()
        {
            UnityAdsHelper.OnVideoClosed -= this.RestoreButtonsInteractability;
            Button[] buttons = mShareButton.GetComponentsInChildren<Button>();
            foreach (Button iButton in buttons)
            {
                if (iButton == mReplayButton)
                    continue;
                
                iButton.interactable = true;
            }
            mReplayButton.interactable = mReplayButtonInteractibility;
            if (mIgnoreButton.activeSelf)
                mIgnoreButton.GetComponentInChildren<Button>().interactable = true;
        }
    }
}
