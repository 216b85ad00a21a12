/*
 * Shows a to-do entry for a time wall task that can be finished by paying a star, by paying rubies
 * (the Cash resource), or for free. Init reads costs and the task, then InitializeState builds the
 * labels and buttons and moves to WaitUnselected; selection toggles between WaitUnselected and
 * WaitSelected. Each click handler checks mClickRecieved, locks input and selection, and records
 * the paid resource, which GetSpendResourcesDestination uses. It then lets the view run a spend
 * animation whose callback finishes through CompleteTodo. The static PendingSpentSocialCoins is
 * shared by every instance and tracks rubies committed but not yet removed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class TodoTimewall : ToDoElement
{
    /// <summary>
    /// The click handlers record the chosen payment path in mCompletionType.
    /// </summary>
    public enum CompletionType
    {
        Star,
        BloodRuby,
        Free
    }

    /// <summary>
    /// Update is forwarded every frame from the component's own Update to the current state.
    /// </summary>
    public abstract class TimeWallState
    {
        protected TodoTimewall mParent;

        public virtual void EnterState() { }
        public virtual void LeaveState() { }
        public virtual void Update() { }
        public virtual void OnSelect() { }
        public virtual void OnDeselect() { }
        public virtual bool IsSelected()
        {
            return false;
        }
    }

    public class InitializeState : TimeWallState
    {
        public InitializeState(TodoTimewall parent)
        {
        mParent = parent;
        }

        public override void EnterState()
        {
            mParent.SetupWidgetValues();
        }
    }

    public class WaitUnselected : TimeWallState
    {
        public WaitUnselected(TodoTimewall parent)
        {
            mParent = parent;
        }

        /// <summary>
        /// The reverse clip plays only when coming back from WaitSelected, so the first entry from
        /// InitializeState plays nothing.
        /// </summary>
        public override void EnterState()
        {
            if (mParent.mPreviousState is WaitSelected)
            {
                mParent.DeselectWait();
            }
        }

        public override void Update()
        {


        }

        public override void OnSelect()
        {
            mParent.ChangeState(new WaitSelected(mParent));
        }

        public override void OnDeselect()
        {
        }
    }

    public class WaitSelected : TimeWallState
    {
        public WaitSelected(TodoTimewall parent)
        {
            mParent = parent;
        }

        public override void EnterState()
        {
            // The forward clip plays only on a transition from WaitUnselected.
            if (mParent.mPreviousState is WaitUnselected)
            {
                mParent.PlayAnim(SelectTimewallAnimationWaitState, false);
            }
        }

        public override void LeaveState()
        {

        }

        public override void Update() { }

        public override void OnDeselect()
        {
            if (!mParent.KeepSelection)
            {
                mParent.ChangeState(new WaitUnselected(mParent));
            }
        }

        public override bool IsSelected()
        {
            return true;
        }
    }

    private const string SelectTimewallAnimationWaitState = "SelectToDoTimewallWaitState";
    /// <summary>
    /// Combined with the task name by FormatIconName to form the icon asset name.
    /// </summary>
    private const string PrefixIconAsset = "IC_";

    [SerializeField]
    private Text mTitleLabel;
    [SerializeField]
    private Text mCostSocialCoinButtonLabel;
    [SerializeField]
    private Text mBloodRubyLabel;
    [SerializeField]
    private Text mStarLabel;
    [SerializeField]
    private Text mStarCostLabel;
    [SerializeField]
    private GameObject mBloodOrRubyLabel;
    [SerializeField]
    private RawImage mStarIcon;
    [SerializeField]
    private RectTransform mBloodyRubyIcon;
    [SerializeField]
    private RawImage mStarButtonIcon;
    [SerializeField]
    private ButtonPulse mBloodRubyButtonPulse;
    [SerializeField]
    private ButtonPulse mStarButtonPulse;
    [SerializeField]
    private GameObject mStarButton;
    [SerializeField]
    private GameObject mBloodRuby;
    [SerializeField]
    private GameObject mNoCostButton;
    [SerializeField]
    private RawImage mActionIcon;
    [SerializeField]
    private RectTransform mStarButtonRect;
    [SerializeField]
    private LayoutElement mStarButtonLayoutElement;

    /// <summary>
    /// ChangeState stores the outgoing state here, and the wait states read it in EnterState to
    /// choose which animation to play.
    /// </summary>
    private TimeWallState mPreviousState = null;
    private TimeWallState mCurrentState = null;
    private bool mAutoStart = false;
    /// <summary>
    /// Shared by every instance, and subtracted from the ruby balance before each purchase check.
    /// Example: balance 10 and cost 6; after one click 6 is pending, so a second wall sees 10 - 6 =
    /// 4 &lt; 6 and reports a lack of rubies.
    /// </summary>
    public static int PendingSpentSocialCoins = 0;
    private bool BoughtWithSocialCoin;
    private TimeWallData mTimeWallData;
    /// <summary>
    /// Replaced in Init by the task cost read as seconds.
    /// </summary>
    private TimeSpan ActionDuration = new TimeSpan(0, 0, 0, 20);
    private int mCurrentSocialCoinCost = 0;
    private ResourceType mResourceTypePaid = ResourceType.Star;

    private CompletionType mCompletionType;
    /// <summary>
    /// Set once a payment path starts, after which all three click handlers return immediately.
    /// </summary>
    private bool mClickRecieved = false;
    /// <summary>
    /// Set while a ruby purchase is in progress; cleared when the spend animation ends or the
    /// purchase fails for lack of rubies.
    /// </summary>
    private bool mSkipTimeWallLock = false;

    void Update()
    {
        if (mCurrentState != null)
            mCurrentState.Update();
    }

    void UpdateCosts(TimeSpan timeRemaining)
    {
        // The star price always shows 1, while the ruby price comes from the economy config.
        this.mStarLabel.text = "1";

        var investigationConfig = SwrveConfig.Get<EconomyConfig>();

        this.mBloodRubyLabel.text = investigationConfig.TodoRubyCost.ToString();
    }

    public override void Init(BelsaZa.TodoView view, TaskSequence data, Action<ToDoElement> callbackComplete,
        Action callbackTouch, Action<ResourceType> onResourceLacking)
    {
        base.Init(view, data, callbackComplete, callbackTouch, onResourceLacking);

        mStarIcon.enabled = false;

        // Free when no stars remain: LK cases check the consumable budget, other cases check the
        // pre-LK budget once the FTUE is done, and otherwise mForceFree keeps its current value.
        if (CaseProgressionUtils.IsLKCase == true)
        {
            mForceFree = mView.GetAvailableStarLeftForConsumable() <= 0;
        }
        else if (FTUEUtils.IsFtueCompleted == true)
        {
            mForceFree = mView.GetAvailableStarLeftBeforeLK() <= 0;
        }

        // Cast fails with InvalidCastException if the entry task is not TimeWallData.
        this.mTimeWallData = (TimeWallData)data.EntryTask;

        var investigationConfig = SwrveConfig.Get<EconomyConfig>();
        mCurrentSocialCoinCost = investigationConfig.TodoRubyCost;
        // A task cost of 30 gives a 30-second duration.
        this.ActionDuration = TimeSpan.FromSeconds(data.EntryTask.GetTaskCost());
        mAutoStart = SwrveConfig.Get<InvestigationConfig>().AutoStartTimeWall;
        this.UpdateCosts(this.ActionDuration);
        // InitializeState sets up the widgets and switches to WaitUnselected before Init returns.
        this.ChangeState(new InitializeState(this));
    }

    private void SetActionIcon(string titleTask)
    {
        string iconName = FormatIconName(PrefixIconAsset, titleTask);

        var icon = CoreEngine.BundleManager.AssetLoader.LoadAsset<Texture>(iconName);
        // If the asset is not found, the action icon is left unchanged.
        if (icon != null)
        {
            FitRectToTexture(mActionIcon, icon);
        }
    }

    private void SetupWidgetValues()
    {
        mTitleLabel.text = LocalizationManager.GetLocal((PrefixTitleLocal + mTimeWallData.GetTimeWallTitle()));
        SetActionIcon(mTimeWallData.TaskName);
        this.mStarIcon.enabled = true;

        // SetButton must run before SetForceFree, which then overrides the button visibility.
        SetButton();

        // Also free while the user has not yet learned about the cash resource in the FTUE.
        if (mForceFree || !TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().ResourceCashLearned.Get())
        {
            SetForceFree();
        }

        this.ChangeState(new WaitUnselected(this));
    }

    /// <summary>
    /// Example with no stars and a ruby cost of 5: the ruby pulse is on, the rubies and the star
    /// button are shown, and the no-cost button is hidden. With a ruby cost of 0, only the no-cost
    /// button is shown. The star button's visibility follows the ruby cost, not the star count.
    /// </summary>
    private void SetButton()
    {
        mStarButtonPulse.enabled = GetUserResourceAmount(ResourceType.Star) > 0;
        mBloodRubyButtonPulse.enabled = GetUserResourceAmount(ResourceType.Star) <= 0;
        mBloodOrRubyLabel.SetActive(!(mCurrentSocialCoinCost == 0));
        mBloodRuby.SetActive(mCurrentSocialCoinCost > 0 && !(GetUserResourceAmount(ResourceType.Star) > 0));
        if (GetUserResourceAmount(ResourceType.Star) > 0 || !FTUEUtils.FTUEData.ResourceCashLearned.Value)
            {
                MoveStarButton();
            }
        mStarButton.SetActive(mCurrentSocialCoinCost > 0);
        mNoCostButton.SetActive(mCurrentSocialCoinCost == 0);
    }

    private void MoveStarButton()
    {
        // Widens the star button to at least 260 and centres it horizontally, keeping y and z.
        mStarButtonLayoutElement.minWidth = 260f;
        mStarButtonRect.localPosition = new Vector3(0, mStarButtonRect.localPosition.y, mStarButtonRect.localPosition.z);
    }

    public void ShowStarIcon()
    {
        mStarIcon.transform.localScale = Vector3.one;
        mStarCostLabel.color = new Color(mStarCostLabel.color.r, mStarCostLabel.color.g, mStarCostLabel.color.b, 1);
    }

    /// <summary>
    /// Leaves only the no-cost button visible and clears the star price.
    /// </summary>
    void SetForceFree()
    {
        this.mStarCostLabel.text = string.Empty;
        this.mStarIcon.enabled = false;
        this.mBloodOrRubyLabel.SetActive(false);
        this.mBloodRuby.SetActive(false);
        this.mStarButton.SetActive(false);
        this.mNoCostButton.SetActive(true);
    }

    void ChangeState(TimeWallState state)
    {
        if (mCurrentState != null)
            mCurrentState.LeaveState();

        // Saved after LeaveState and before EnterState, so the new state sees which state it
        // replaced.
        mPreviousState = mCurrentState;
        mCurrentState = state;

        mCurrentState.EnterState();
    }

    public override void PlayAnim(string animName, bool reverse = false)
    {
        Animation anim = GetComponent<Animation>();

        if (anim.GetClip(animName) == null)
        {
            Debug.LogError("Animation named " + animName + " was not found!");
            return;
        }

        if (reverse)
        {
            anim[animName].speed = -1;
            anim[animName].time = anim[animName].length;
        }
        else
        {
            anim[animName].speed = 1;
            anim[animName].time = 0;
        }

        anim.Play(animName);
        StartCoroutine(OnAnimationEnd(anim[animName].length));
    }

    /// <summary>
    /// Once past the guards, OnTouched fires even if the element is locked. mSkipTimeWallLock is
    /// raised before the affordability check and lowered again if rubies are lacking.
    /// </summary>
    public void OnClickBloodRuby()
    {
        if (this.mClickRecieved == true)
        {
            return;
        }

        if (BoughtWithSocialCoin || mSkipTimeWallLock)
        {
            return;
        }

        UIEventManager.LogEvent(this.gameObject, Vector2.zero);

        OnTouched();

        if (!mIsChangingState && !mInputLocked)
        {
            mSkipTimeWallLock = true;
            if ((GetUserResourceAmount(ResourceType.Cash) - PendingSpentSocialCoins) >= mCurrentSocialCoinCost)
            {
                // Input and selection are locked so that no deselection or second click happens
                // during the spend animation.
                LockInputManager.DisableGUIInput(false);

                this.mClickRecieved = true;
                this.mCompletionType = CompletionType.BloodRuby;
                mView.ForceLockInput = true;
                mForceKeepSelection = true;
                KeepSelection = true;
                mResourceTypePaid = ResourceType.Cash;

                BoughtWithSocialCoin = true;

                // Reserves the cost until OnSpendAnimEnded removes it from the balance.
                PendingSpentSocialCoins += mCurrentSocialCoinCost;

                mView.StartSpendAnim(mCurrentSocialCoinCost, OnSpendAnimEnded);
            }
            else
            {
                OnResourceLacking(ResourceType.Cash);
                mSkipTimeWallLock = false;
            }
        }
    }

    /// <summary>
    /// Called by the view after the star payment animation; it counts the star against the current
    /// case, then completes.
    /// </summary>
    void StarAnimEnded()
    {
        var currentCase = TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase);

        currentCase.SpentStars.Value++;

        CompleteTodo();
    }

    /// <summary>
    /// The free path sets no resource check, records ResourceType.None, and completes at once.
    /// </summary>
    public void OnClickViewResult()
    {
        if (this.mClickRecieved == true)
        {
            return;
        }

        LockInputManager.DisableGUIInput(false);

        this.mClickRecieved = true;
        this.mCompletionType = CompletionType.Free;
        mView.ForceLockInput = true;
        mForceKeepSelection = true;
        KeepSelection = true;
        mResourceTypePaid = ResourceType.None;

        OnTouched();

        CompleteTodo();
    }

    public void OnClickStar()
    {
        if (this.mClickRecieved == true)
        {
            return;
        }

        // Star checks compare against the raw balance and do not use the pending ruby reservation.
        if (GetUserResourceAmount(ResourceType.Star) > 0)
        {
            LockInputManager.DisableGUIInput(false);

            this.mClickRecieved = true;
            this.mCompletionType = CompletionType.Star;
            mView.ForceLockInput = true;
            mForceKeepSelection = true;
            KeepSelection = true;
            mResourceTypePaid = ResourceType.Star;

            UIEventManager.LogEvent(this.gameObject, Vector2.zero);

            OnTouched();

            mView.PayTimeWallWithStar(StarAnimEnded);
        }
        else
        {
            OnResourceLacking(ResourceType.Star);
            mSkipTimeWallLock = false;
        }
    }

    /// <summary>
    /// Removes the rubies and releases the matching reservation, so PendingSpentSocialCoins falls
    /// back to its value before the click.
    /// </summary>
    public void OnSpendAnimEnded()
    {
        LockInputManager.EnableBroadCast(true);

		RemoveUserResource(ResourceType.Cash, mCurrentSocialCoinCost);
		
		PendingSpentSocialCoins -= mCurrentSocialCoinCost;

		mSkipTimeWallLock = false;

        OnTouched();

        CompleteTodo();
    }

    /// <summary>
    /// Sends the time wall and task quest events, marks the main task completed, records it in
    /// GameData, then fires the completion callback.
    /// </summary>
    protected override void CompleteTodo()
    {
        UIEventManager.LogEvent(this.gameObject, Vector2.zero);

        QuestController.SendAddEvent(QuestController.QuestAction.PlayTimeWall, 1);
        QuestController.SendAddEvent(QuestController.QuestAction.PlayTask, 1);

        this.TodoData.MainTask.Completed = true;

        GameData.Instance.CompleteTask(this.TodoData.MainTask);

        OnTaskCompleted(this);
    }

    public override void OnSelectWidget()
    {
        // The cheat hands the task to the view for auto-completion and skips the state machine.
        if (CheatAutoComplete && !mInputLocked)
        {
            mView.AutoCompleteTask(this);

            return;
        }

        if (mIsChangingState || mInputLocked)
        {
            return;
        }

        // Unlike the consumable entry, no OnTouched call happens here; the view is notified before
        // the state reacts.
        this.OnSelected(this);
        mCurrentState.OnSelect();
    }


    public override bool IsSelected()
    {
        return mCurrentState.IsSelected();
    }

    public override void OnDeselect()
    {
        // prevent being invoked when on first task and Popup confirmation menu
        if (!IsSelected())
        {
            return;
        }

        // mForceKeepSelection, set by every payment path, also blocks deselection.
        if (!KeepSelection && !mForceKeepSelection && mView.IsInputActive)
        {
            mCurrentState.OnDeselect();
        }
    }


    public void DeselectWait()
    {
        PlayAnim(SelectTimewallAnimationWaitState, true);
    }

    public void DeselectDone()
    {

    }

    public override RectTransform GetSpendResourcesDestination()
    {
        // Star and None payments both fall through to the star button icon.
        if (mResourceTypePaid == ResourceType.Cash)
        {
            return mBloodyRubyIcon;
        }

        //default go at star position
        return mStarButtonIcon.rectTransform;
    }

    public override bool CanBeCompleted()
    {
        if (TodoData == null || TodoData.EntryTask == null)
        {
            return false;
        }

        // Refreshes the ruby cost from config; the result is true when the balance covers it, e.g.
        // balance 5 and cost 5 returns true.
        var investigationConfig = SwrveConfig.Get<EconomyConfig>();
        mCurrentSocialCoinCost = investigationConfig.TodoRubyCost;

        int currentUserSocialCoin = GetUserResourceAmount(ResourceType.Cash);
        return currentUserSocialCoin >= mCurrentSocialCoinCost;
    }
}
