/*
 * Drives the hidden-object scene's timer, multiplier progress bar and score, and sets up the
 * time-attack and swap modes. The constructor hooks HandleTimer and HandleProgressBar to a shared
 * per-frame update event, and both only act while the timer is started. StepUp raises progress by
 * one 0.2 step while the bar drains 0.07 per second, and the current step (progress / 0.2, rounded
 * up) feeds both scoring and the multiplier sounds. InitializeTimeAttack makes the timer count
 * down and loads time and score values from config. InitializeSwap sizes the swap grid, Dispersion
 * picks the misplaced elements, and ElementFound counts finds until EndGame.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace BelsaZa
{
    public sealed class MockHo_SceneModel : IDisposable, IGUIModel, IHo_SceneModel
    {
        private const int mBaseValue = 20000;
        private const int mBonusValue = 5000;

        /// <summary>
        /// Progress lost per second; a full bar (1) empties in about 14.3 seconds.
        /// </summary>
        private const float mDropPerSeconde = 0.07f;
        /// <summary>
        /// One multiplier step; progress from 0 to 1 spans steps 0 to 5.
        /// </summary>
        private const float mOneStep = 0.2f;

        private int mScore;
        private float mTime;
        private bool mIsTimerStarted;
        private bool mIsCountDown;
        /// <summary>
        /// Step seen on the previous frame, compared against the current step to detect a fall.
        /// </summary>
        private int mOldStep;

        /// <summary>
        /// Defaults that SetTimeAttackScoreValues overwrites from EconomyConfig.
        /// </summary>
        private int mTimeAttackObjectScore = 5500;
        private int mTimeAttackMultiplierScore = 2000;

        private float mCurrentProgress;
        /// <summary>
        /// Starts true and is cleared once the bar falls to a lower step or Reset runs.
        /// </summary>
        private bool mIsPerfectScore = true;

        #region SWAP

        /// <summary>
        /// Maps each misplaced element index to the next picked index, in pick order.
        /// </summary>
        private Dictionary<int, int> move = new Dictionary<int, int>();
        private Dictionary<int, GameObject> mElements = new Dictionary<int, GameObject>();
        private Dictionary<int, GameObject> mMisplacedElement = new Dictionary<int, GameObject>();
        int mTotalToFind;
        int mTotalFound;
        /// <summary>
        /// Defaults until InitializeSwap loads the values from HO_SwapConfig.
        /// </summary>
        int mSwap = 6;
        int mSize = 4;
        #endregion

        /// <summary>
        /// Empty default handlers let these events be raised without a null check.
        /// </summary>
        public event Action<float> OnTimerChange = (a) => { };
        public event Action<float> OnProgressBarChange = (a) => { };
        public event Action<int> OnScoreChange = (a) => { };
        public event Action OnEndCountdown = () => { };
        public event Action OnTimeEnd = () => { };
        public event Action<int, int, int, int> OnSwapInitializationCompleted = (a, b, c, d) => { };
        public event Action OnTAInitializationCompleted = () => { };
        public event Action<bool> OnMultiplierBoosterActivation;

        public int Score
        {
            get { return mScore; }
            // Only this setter raises OnScoreChange; Collect and CalculateSwapScore add to mScore
            // directly, so no event fires.
            set
            {
                mScore = value;
                OnScoreChange(mScore);
            }
        }

        public int SwapPieceLeft
        {
            // Remaining swap pieces: mTotalToFind minus mTotalFound; the setter discards its
            // value.
            get
            {
                return mTotalToFind - mTotalFound;
            }
            set
            {

            }
        }


        public bool IsMultiplierBoosterActive
        {
            get { return false; }
        }

        public float CurrentTime
        {
            get { return mTime; }
            set { mTime = value; }
        }

        public float TimeAttackTimeCap
        {
            // Fixed time-attack cap of 40 seconds.
            get { return 40f; }
        }

        public bool IsTimerStarted
        {
            get { return mIsTimerStarted; }
        }

        public float Progress
        {
            get { return mCurrentProgress; }
        }

        public bool IsPerfectScore
        {
            get { return mIsPerfectScore; }
        }

        public TaskData.Side Side
        {
            get;
            set;
        }

        public MockHo_SceneModel()
        {
            Debug.Log("MockHo_SceneModel");
            // Both handlers run every frame from here on, but each returns early while the timer
            // is stopped.
            MVPMonoBehaviour.Instance.OnUpdate += HandleTimer;
            MVPMonoBehaviour.Instance.OnUpdate += HandleProgressBar;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Counts up in normal mode and down in time attack, then reports the time through
        /// OnTimerChange.
        /// </summary>
        private void HandleTimer()
        {
            if (mIsTimerStarted)
            {
                if (!mIsCountDown)
                {
                    mTime += Time.deltaTime;
                }
                else
                {
                    // Clamping keeps the time in [0, previous value], so a large deltaTime can't
                    // go negative.
                    mTime = Mathf.Clamp(mTime - Time.deltaTime, 0, mTime);

                    // At zero, OnTimeEnd fires and OnTimerChange is skipped; while the timer stays
                    // started this repeats every frame until StopTimer.
                    if (mTime <= 0)
                    {
                        OnTimeEnd();
                        return;
                    }

                }

                OnTimerChange(mTime);
            }
        }

        public void StartTimer()
        {
            mIsTimerStarted = true;
        }

        public void StopTimer()
        {
            mIsTimerStarted = false;
        }

        /// <summary>
        /// Drains the multiplier bar and reports it. The step is compared before draining, against
        /// last frame's step. Example: progress 0.41 is step 3; if the next frame reads 0.39 (step
        /// 2), 2 &lt; 3 and the perfect score is lost.
        /// </summary>
        private void HandleProgressBar()
        {
            if (mIsTimerStarted)
            {
                if (mCurrentProgress > 0)
                {
                    if (GetCurrentStep() < mOldStep)
                    {
                        mIsPerfectScore = false;
                    }
                    mOldStep = GetCurrentStep();
                    mCurrentProgress -= mDropPerSeconde * Time.deltaTime;
                }
                else
                {
                    // The last drain can overshoot below zero, so the value is pinned at 0.
                    mCurrentProgress = 0;
                }

                OnProgressBarChange(mCurrentProgress);
            }
        }

        /// <summary>
        /// Jumps to the start of the next step boundary. Example: progress 0.3 gives ceil(1.5) = 2,
        /// so progress becomes 3 × 0.2 = 0.6. An empty bar gives step 0 and becomes 0.2.
        /// </summary>
        public void StepUp()
        {
            int currentStep = (int) Math.Ceiling(mCurrentProgress / mOneStep);
            mCurrentProgress = (currentStep + 1) * mOneStep;

            // Capped at 1, which is step 5.
            if (mCurrentProgress > 1)
            {
                mCurrentProgress = 1;
            }

            // Resyncs the last-seen step so the next drain compares against the new step.
            mOldStep = GetCurrentStep();
            PlayMultiplySound();
        }

        /// <summary>
        /// Steps 1 to 5 map to the X2 to X6 sounds; step 0 plays nothing.
        /// </summary>
        private void PlayMultiplySound()
        {
            switch (GetCurrentStep())
            {
                case 1:
                    MasterAudio.PlaySoundAndForget("Multiply_White_X2");
                    break;
                case 2:
                    MasterAudio.PlaySoundAndForget("Multiply_White_X3");
                    break;
                case 3:
                    MasterAudio.PlaySoundAndForget("Multiply_White_X4");
                    break;
                case 4:
                    MasterAudio.PlaySoundAndForget("Multiply_White_X5");
                    break;
                case 5:
                    MasterAudio.PlaySoundAndForget("Multiply_White_X6");
                    break;
            }
        }

        public void BoostProgress()
        {
            // Fills the bar without playing a sound or updating mOldStep.
            mCurrentProgress = 1;
        }

        /// <summary>
        /// Rounds up, so any positive progress up to 0.2 is step 1; 0 is step 0 and 1 is step 5.
        /// </summary>
        public int GetCurrentStep()
        {
            float dotProgress = (mCurrentProgress / mOneStep);
            int roundProgress = (int)Math.Ceiling(dotProgress);
            return roundProgress;
        }

        public void Reset()
        {
            // Reset clears the perfect-score flag as well as the bar.
            mIsPerfectScore = false;
            mOldStep = 0;
            mCurrentProgress = 0;
        }

        public void Collect(int objectCollectedCount)
        {
            // Adds without going through Score, so OnScoreChange is not raised.
            mScore += CalculateScore(objectCollectedCount);
        }

        public int GetWonPoints(int objectCollectedCount)
        {
            // Same formula as Collect, but the score is left unchanged.
            return CalculateScore(objectCollectedCount);
        }

        /// <summary>
        /// In time attack, the object count is ignored. Example with the defaults: 5500 + 2000 ×
        /// step 3 = 11500. Otherwise both parts come from EconomyConfig, using the count and the
        /// current step.
        /// </summary>
        private int CalculateScore(int objectCollectedCount)
        {
            if (mIsCountDown)
                return mTimeAttackObjectScore + (mTimeAttackMultiplierScore * GetCurrentStep());

            return SwrveConfig.Get<EconomyConfig>().GetHoObjectCollectedScore(objectCollectedCount) + SwrveConfig.Get<EconomyConfig>().GetMultiplierBonus(GetCurrentStep());
        }

        public void ActivateMultiplierBooster(bool active)
        {

        }

        public void InitializeSwap()
        {
            // Two extra cells are added to the configured size before it is reported to listeners.
            int gridOverlap = 2;
            int taskScore = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(NavigationController.CurrentTaskData.TaskName).TotalScore.Value;
            mSize = SwrveConfig.Get<HO_SwapConfig>().GetSize(taskScore, true);
            // The configured swap count is doubled; that doubled count is also the number of finds
            // needed to end the game.
            mSwap = SwrveConfig.Get<HO_SwapConfig>().GetSwap(taskScore, true) * 2;
            mTotalToFind = mSwap;

            // The texture is refreshed before its width and height are read for the event.
            ExoticHOSwapController.UpdateTexture();
            int gridWidth = ExoticHOSwapController.GetRenderTextureWidth();
            int gridHeight = ExoticHOSwapController.GetRenderTextureHeight();

            // Arguments are ordered size plus overlap, swap count, height, width.
            OnSwapInitializationCompleted(mSize + gridOverlap, mSwap, gridHeight, gridWidth);
        }

        public void InitializeTimeAttack()
        {
            TaldavexSingleton.Context.Logger.Silly("Do TA initialize");
            // From here on, HandleTimer counts down and CalculateScore uses the time-attack
            // formula.
            mIsCountDown = true;
            int starsForDifficultyCalculation = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(NavigationController.CurrentTaskData.TaskName).FlooredStars.Value;
            TaldavexSingleton.Context.Logger.Debug("Stars earned: " + starsForDifficultyCalculation);
            // Start time depends on the floored star count for the current task.
            mTime = SwrveConfig.Get<HO_TimeAttackConfig>().GetTime(starsForDifficultyCalculation);
            // Listeners are notified before the score values load, so they still see the earlier
            // values.
            OnTAInitializationCompleted();
            SetTimeAttackScoreValues();
        }

        private void SetTimeAttackScoreValues()
        {
            EconomyConfig economyConfig = SwrveConfig.Get<EconomyConfig>();
            this.mTimeAttackObjectScore = economyConfig.TimeAttackObjectScore;
            this.mTimeAttackMultiplierScore = economyConfig.TimeAttackMultiplierScore;
        }

        #region SWAP

        /// <summary>
        /// Picks mSwap distinct indices at random from 0 to Count − 1, flags each SwapElement as
        /// misplaced, and records it. The retry loop needs mSwap no larger than the number of
        /// element keys not already in mMisplacedElement; otherwise it never ends.
        /// </summary>
        public void Dispersion(Dictionary<int, GameObject> element)
        {
            mElements = element;
            System.Random rand = new System.Random();
            List<int> listMove = new List<int>();

            for (int i = 0; i < mSwap; ++i)
            {
                int randIndex = rand.Next(mElements.Count);
                while (mMisplacedElement.ContainsKey(randIndex))
                {
                    randIndex = rand.Next(mElements.Count);
                }
                mElements[randIndex].GetComponent<SwapElement>().mMisplaced = true;
                mMisplacedElement[randIndex] = mElements[randIndex];
                listMove.Add(randIndex);
            }
            // The first pick is appended after the last.
            listMove.Add(listMove[0]);

            // Each pick up to the second-to-last maps to the one picked after it.
            for (int i = 0; i < mSwap - 1; ++i)
            {
                move[listMove[i]] = listMove[i + 1];
            }
        }

        public void StartSwapIntro(Action doneCallback)
        {
            // Hands the misplaced elements and the move map to the scene view, which plays the
            // intro and calls doneCallback.
            HiddenObjectSceneController.HOSceneView.StartSwapIntro(doneCallback, mMisplacedElement, move);
        }

        /// <summary>
        /// Swaps two elements' local positions. tmpPos keeps element1's original, and each
        /// SwapElement is told its new position before the transforms move.
        /// </summary>
        private void UpdatePosition(int element1, int element2)
        {
            UnityEngine.Vector3 tmpPos = mElements[element1].transform.localPosition;
            mElements[element1].GetComponent<SwapElement>().UpdatePosition(mElements[element2].transform.localPosition);
            mElements[element2].GetComponent<SwapElement>().UpdatePosition(tmpPos);
            mElements[element1].transform.localPosition = mElements[element2].transform.localPosition;
            mElements[element2].transform.localPosition = tmpPos;
        }

        public void ElementFound()
        {
            // Scores the find before it is counted, then checks for completion.
            CalculateSwapScore();
            ++mTotalFound;

            CheckIfGameCompleted();
        }

        private void CheckIfGameCompleted()
        {
            // EndGame runs only when the found count equals the target exactly.
            if (mTotalFound == mTotalToFind)
            {
                ExoticHOSwapController.EndGame();
            }
        }

        public void CalculateSwapScore()
        {
            // Same as the non-time-attack score for a single object at the current step.
            mScore += SwrveConfig.Get<EconomyConfig>().GetHoObjectCollectedScore(1) + SwrveConfig.Get<EconomyConfig>().GetMultiplierBonus(GetCurrentStep());
        }

        #endregion

        public void CreateCountdown()
        {
            WhiteCountdownModel whiteCountdownModel = new WhiteCountdownModel();
            // OnEndCountdown is raised from the countdown UI's completion callback.
            GUIManager.ShowUI<WhiteCountdownView>(whiteCountdownModel, () => { OnEndCountdown(); }).Done();
        }

        public void PresenterReady(Ho_ScenePresenter presenter)
        {
            Debug.Log("PresenterReady");
            presenter.ForceTacticalBoostersDisplay();
        }

        public void CreateBulletTime(Action onComplete, GameObject container)
        {
            // Shows the intro inside the given container, starts its sequence once it is shown,
            // and passes onComplete to ShowUI.
            GUIManager.ShowUI<BulletTimeIntroView>(new BulletTimeIntroModel(), onComplete, false, container)
                .Then(new Action<BulletTimeIntroView>[]
                    {
                        (btIntro) =>
                        {
                            btIntro.StartSequence();
                        }
                    }).Done();
        }

        public void AddTime(int timeInSeconds)
        {

        }

        public void ShowTimeAttackTutorial(Action onClose)
        {
        }
    }
}
