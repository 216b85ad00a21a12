/*
 * Drives a minigame top panel that shows an "x{n}" reward multiplier, a progress bar for the
 * current reward step, and the icon and filter for the task's side. It also plays an animation
 * that flies a copy of the reward text onto a target object. A presenter sets the properties and
 * then calls CompleteInitialisation; after that, a PlayMaker state machine calls the methods in
 * the PlaymakerMethods region and gets "FINISHED" events back. UpdateProgression and
 * UpdateRewardTextAnimation advance by Time.deltaTime on each call.
 */
using UnityEngine;
using CoreEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Ease = Equations.Ease;

namespace BelsaZa
{
    [GUI(typeof(MinigameTopPanelPresenter))]
    public sealed class MinigameTopPanelView : GUIBaseView, IMinigameTopPanelView
    {        
        private const string DefaultLayer = "Default";
        /// <summary>
        /// When CurrentStep is at most this value during initialisation, the progress bar is fixed
        /// at 0 and never updated.
        /// </summary>
        private const int    MinimumReward = 1;

        [SerializeField]
        private SimpleProgressBar mRewardProgressBar;

        [SerializeField]
        private Animation mRewardUpdateAnimation;

        [SerializeField]
        private Text mRewardText;

        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private GameObject _whiteSideIcon;

        [SerializeField]
        private GameObject _blackSideIcon;

        [SerializeField]
        private PlayMakerFSM mStateMachine;

        [SerializeField]
        private int mRewardTextFinalSize = 100;

        [SerializeField]
        private GameObject mEnergyTextDummy_EditorFallback;

        /// <summary>
        /// Set by StartGameplay and read by CheckPlayingMode.
        /// </summary>
        private bool mIsCountdownFinished = false;
        /// <summary>
        /// Set once the reward update animation has been started, so
        /// WaitForUpdateAnimationCompletion does not report completion before it has begun.
        /// </summary>
        private bool mRewardTextAnimationHasBeenStarted = false;
        private bool mScaleAnimationHasBeenPlayed = false;
        /// <summary>
        /// Set only during initialisation; makes UpdateProgression return without doing anything.
        /// </summary>
        private bool mShouldntUpdateProgressBar = false;

        private GameObject mEnergyTextDummy;
        private RectTransform mRewardTextCopy;
        private Text mRewardTextCopyGraphic;

        private string _rewardupdateAnimName = string.Empty;
        private string _simpleScaleAnimName = string.Empty;

        private GameObject _whiteSideFilter;
        private GameObject _blackSideFilter;
        private TaskData.Side mCurrentSide = TaskData.Side.White;

        private bool mDisposed = false;
        private float _energyAnimationLength;
        public GameObject mBackground;

        /// <summary>
        /// One tween per screen axis, so X and Y can use different easing toward the same target.
        /// </summary>
        private TweenData mEnergyAnimationAxisX = new TweenData();
        private TweenData mEnergyAnimationAxisY = new TweenData();

        private MinigameTopPanelPresenter Presenter
        {
            get { return mPresenter as MinigameTopPanelPresenter; }
        }

        public string RewardUpdateAnimName
        {
            get { return _rewardupdateAnimName; }
            set { _rewardupdateAnimName = value; }
        }

        public string SimpleScaleAnimName
        {
            get { return _simpleScaleAnimName; }
            set { _simpleScaleAnimName = value; }
        }

        public float EnergyAnimationLength
        {
            get { return _energyAnimationLength; }
            set { _energyAnimationLength = value; }
        }

        public string TitleText
        {
            get { return _titleText.text; }
            set { _titleText.text = value; }
        }

        public GameObject WhiteSideIcon
        {
            get
            {
                return _whiteSideIcon;
            }

            set
            {
                _whiteSideIcon = value;
            }
        }

        public GameObject BlackSideIcon
        {
            get
            {
                return _blackSideIcon;
            }

            set
            {
                _blackSideIcon = value;
            }
        }

        public GameObject WhiteSideFilter
        {
            get
            {
                return _whiteSideFilter;
            }

            set
            {
                _whiteSideFilter = value;
            }
        }

        public GameObject BlackSideFilter
        {
            get
            {
                return _blackSideFilter;
            }

            set
            {
                _blackSideFilter = value;
            }
        }

        public TaskData.Side CurrentSide
        {
            get
            {
                return mCurrentSide;
            }

            set
            {
                mCurrentSide = value;
            }
        }

        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Guarded by mDisposed, so a repeated call only reaches base.Dispose. It drops the tween
        /// data and destroys the reward text copy made by StartRewardTextAnimation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                mEnergyAnimationAxisX = null;
                mEnergyAnimationAxisY = null;
                mEnergyTextDummy = null;
                if (mRewardTextCopy != null)
                {
                    Object.Destroy(mRewardTextCopy);
                    mRewardTextCopy = null;
                }

                mDisposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Deactivates the minigames GUI since the left edge pin can have it active for some reason.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            //If we're launching a minigame from the leftEdgePin, the GUI is opened active at the start.
            //Deactivate these GUIs by default.
            MinigameSceneController minigameController = Minigames.Internal.MinigameController.Instance as MinigameSceneController;
            // Hides the minigame GUI when the scene controller says the minigame should not start
            // on load.
            if (minigameController != null && !minigameController.ShouldStartMinigameOnLoad())
            {
                minigameController.HideGUI();
            }
        }

        public void TriggerOpenSequence()
        {
            mStateMachine.SendEvent("OnOpen");
        }

        public void CompleteInitialisation(bool displayTitle)
        {
            // The background is shown only when the title is displayed.
            mBackground.SetActive(displayTitle);

            if (!displayTitle)
            {
                HideTitle();
            }

            // For example, a CurrentStep of 5 shows "x5".
            mRewardText.text = string.Format("x{0}", Presenter.CurrentStep);
            // Reading StepProgress here also advances the model's timer once.
            if (Presenter.CurrentStep > MinimumReward)
            {
                mRewardProgressBar.UpdateFillValue(Presenter.StepProgress);
            }
            else
            {
                mShouldntUpdateProgressBar = true;
                mRewardProgressBar.UpdateFillValue(0f);
            }

            // Each side object is optional. Only the objects for the current side stay active; a
            // side other than White or Black hides all four.
            if (BlackSideFilter != null)
            {
                BlackSideFilter.SetActive(CurrentSide == TaskData.Side.Black);
            }

            if (BlackSideIcon != null)
            {
                BlackSideIcon.SetActive(CurrentSide == TaskData.Side.Black);
            }

            if (WhiteSideFilter != null)
            {
                WhiteSideFilter.SetActive(CurrentSide == TaskData.Side.White);
            }

            if (WhiteSideIcon != null)
            {
                WhiteSideIcon.SetActive(CurrentSide == TaskData.Side.White);
            }
        }

        #region PlaymakerMethods
        /// <summary>
        /// Sends FINISHED only after StartGameplay has run; before that, the call does nothing.
        /// </summary>
        public void CheckPlayingMode()
        {
            if (mIsCountdownFinished)
            {
                mStateMachine.SendEvent("FINISHED");
            }
        }

        public void StartGameplay()
        {
            mIsCountdownFinished = true;
        }

        public void StopGameplay()
        {
            mStateMachine.SendEvent("FINISHED");
        }

        public void HideTitle()
        {
            this._titleText.enabled = false;
        }

        /// <summary>
        /// Animation to reward while playing a minigame.
        /// </summary>
        /// <param name="energyTextDummy">Playmaker sends the energyTextDummy</param>
        public void StartRewardTextAnimation(GameObject energyTextDummy)
        {
            // If PlayMaker passes null, the serialized editor fallback object is used as the
            // flight target instead.
            mEnergyTextDummy = energyTextDummy;

            if (mEnergyTextDummy == null)
            {
                mEnergyTextDummy = mEnergyTextDummy_EditorFallback;
            }

            // Copy the reward text.
            mRewardTextCopy = Instantiate(mRewardText.gameObject).GetComponent<RectTransform>();
            mRewardTextCopy.SetParent(mRewardText.transform.parent, false);
            
            mRewardText.GetComponent<Canvas>().sortingLayerName = DefaultLayer;

            mRewardTextCopyGraphic = mRewardTextCopy.GetComponent<Text>();

            // Rewinding before Play restarts the animation from its first frame, even if it was
            // already playing.
            mRewardUpdateAnimation.Rewind(RewardUpdateAnimName);
            mRewardUpdateAnimation.Play(RewardUpdateAnimName);
            mRewardTextAnimationHasBeenStarted = true;

            // Must come after mEnergyTextDummy is set, because the tween targets read its
            // position.
            InitEnergyAnimation();            
        }

        public void UpdateRewardTextAnimation()
        {
            // Tween phase: both axes advance by the same time. The font size grows with the X
            // time. For example, from size 40 toward 100 at half the length gives 70.
            if (mEnergyAnimationAxisX != null && mEnergyAnimationAxisX.mCurrentTime < EnergyAnimationLength)
            {
                Vector3 position = Vector3.zero;
                mEnergyAnimationAxisX.mCurrentTime += Time.deltaTime;
                mEnergyAnimationAxisY.mCurrentTime += Time.deltaTime;
                position.x = Equations.ChangeFloat(mEnergyAnimationAxisX.mCurrentTime, mEnergyAnimationAxisX.mStartPosition, mEnergyAnimationAxisX.mChangeNeeded, EnergyAnimationLength, mEnergyAnimationAxisX.mEase);
                position.y = Equations.ChangeFloat(mEnergyAnimationAxisY.mCurrentTime, mEnergyAnimationAxisY.mStartPosition, mEnergyAnimationAxisY.mChangeNeeded, EnergyAnimationLength, mEnergyAnimationAxisY.mEase);

                mRewardTextCopyGraphic.fontSize = Mathf.RoundToInt(Mathf.Lerp(mRewardText.fontSize, mRewardTextFinalSize, mEnergyAnimationAxisX.mCurrentTime / EnergyAnimationLength));

                position.z = 100.0f;
                mRewardTextCopy.position = position;
            }
            else if (!mScaleAnimationHasBeenPlayed)
            {
                MasterAudio.PlaySoundAndForget("Mini_Game_Score_Woop");
                // Add the text as a child of the dummy transform, so we can play a simple scaling animation
                mRewardTextCopy.position = mEnergyTextDummy.GetComponent<RectTransform>().position + new Vector3(0, 0, 100);
                mRewardTextCopy.transform.parent = mEnergyTextDummy.transform;

                mRewardTextCopyGraphic.fontSize = mRewardTextFinalSize;
                mScaleAnimationHasBeenPlayed = true;
                mRewardTextCopy.GetComponent<Animation>().Play(SimpleScaleAnimName);
            }
        }

        /// <summary>
        /// StepProgress falls from 1 toward 0 within a step and jumps back up when a new step
        /// begins. So a fill that rises, for example from 0.02 to 0.98, triggers the label refresh
        /// and the update animation.
        /// </summary>
        public void UpdateProgression()
        {
            if (mShouldntUpdateProgressBar)
            {
                return;
            }

            float previousValue = mRewardProgressBar.FillAmount;
            mRewardProgressBar.UpdateFillValue(Presenter.StepProgress);
            if (mRewardProgressBar.FillAmount > previousValue)
            {
                mRewardText.text = string.Format("x{0}", Presenter.CurrentStep);
                mRewardUpdateAnimation.Play(RewardUpdateAnimName);
            }
        }
        /// <summary>
        /// Available from the inspector context menu; refreshes the label and replays the update
        /// animation without checking the bar.
        /// </summary>
        [ContextMenu("UPD")]
        public void ForceUpdate()
        {
            mRewardText.text = string.Format("x{0}", Presenter.CurrentStep);
            mRewardUpdateAnimation.Play(RewardUpdateAnimName);            
        }

        /// <summary>
        /// The change on each axis is the target position minus the start position. For example,
        /// start x 200 and target x 50 give a change of -150.
        /// </summary>
        private void InitEnergyAnimation()
        {
            MasterAudio.PlaySoundAndForget("Using_Energy");

            // Tween on X Axis.
            mEnergyAnimationAxisX.mCurrentTime = 0f;
            mEnergyAnimationAxisX.mStartPosition = mRewardText.rectTransform.position.x;
            mEnergyAnimationAxisX.mChangeNeeded = -mRewardText.rectTransform.position.x + mEnergyTextDummy.GetComponent<RectTransform>().position.x;
            mEnergyAnimationAxisX.mEase = Ease.EaseInSine;

            // Tween on Y Axis.
            mEnergyAnimationAxisY.mCurrentTime = 0f;
            mEnergyAnimationAxisY.mStartPosition = mRewardText.rectTransform.position.y;
            mEnergyAnimationAxisY.mChangeNeeded = -mRewardText.rectTransform.position.y + mEnergyTextDummy.GetComponent<RectTransform>().position.y;
            mEnergyAnimationAxisY.mEase = Ease.EaseOutSine;
        }

        /// <summary>
        /// If the RewardUpdateAnimation has been played at any point it will no longer return false when checked for.
        /// </summary>
        public void WaitForUpdateAnimationCompletion()
        {
            // Sends FINISHED only once the update animation has been started and is no longer
            // playing.
            if (mRewardTextAnimationHasBeenStarted && !mRewardUpdateAnimation.IsPlaying(RewardUpdateAnimName))
            {
                mStateMachine.SendEvent("FINISHED");
            }
        }
        #endregion

        /// <summary>
        /// Holds one axis of an easing tween: elapsed time, start value, total change and ease
        /// type.
        /// </summary>
        private class TweenData
        {
            public float mCurrentTime;
            public float mStartPosition;
            public float mChangeNeeded;
            public Ease mEase = Ease.EaseInOutSine;
        }

    }
}
