/*
 * Shows a to-do entry that sells one energy pack for stars and drives it through a small state
 * machine. Init stores the pack and the callbacks, then enters InitializeState, which fills the
 * labels and icon and moves straight on to UnselectedState. Selecting the entry while unselected
 * moves it to SelectedState. Selecting it again raises ConsumableBoughtEvent with OnComplete as
 * the continuation. OnComplete reports the task as done and returns the entry to UnselectedState.
 * The nested state classes each hold the parent and call its private members, so each transition
 * goes through ChangeState.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public sealed class ToDoConsumable : ToDoElement
{
    /// <summary>
    /// The state classes play this clip forward on selection and in reverse on deselection.
    /// </summary>
    private const string SelectionAnimName = "SelectToDoConsumable";
    private const string DescriptionRef = "GUI_TODO_CONSUMABLE_DESCRIPTION";
    /// <summary>
    /// The pack's mName is appended to build the name key, e.g. a pack named Coffee reads
    /// GUI_TODO_CONSUMABLE_Coffee.
    /// </summary>
    private const string NameRef = "GUI_TODO_CONSUMABLE_";

    [SerializeField]
    private Text mDescriptionLabel;
    [SerializeField]
    private Text mCostLabel;
    [SerializeField]
    private Text mEnergyLabel;
    [SerializeField]
    private Text mNameLabel;
    [SerializeField]
    private Text mButtonLabel;
    /// <summary>
    /// SetConsumableIcon enables only the icon matching the pack type, and GetConsumableIcon
    /// returns it using the same mapping.
    /// </summary>
    [SerializeField]
    private RawImage mConsumableCoffeeIcon;
    [SerializeField]
    private RawImage mConsumableDonutIcon;
    [SerializeField]
    private RawImage mConsumableSteakIcon;
    /// <summary>
    /// Returned by GetSpendResourcesDestination as the target of the star spend animation.
    /// </summary>
    [SerializeField]
    private RawImage mStarIcon;

    /// <summary>
    /// Null until Init runs, and IsSelected and OnSelectWidget dereference it, so Init must come
    /// first.
    /// </summary>
    private ConsumableState mCurrentState;
    private EconomyConfig.EnergyPack mPack;

    /// <summary>
    /// Starts as an empty delegate, so raising it without subscribers does nothing; handlers are
    /// added only through Init.
    /// </summary>
    private event Action<EconomyConfig.EnergyPack, Action> ConsumableBoughtEvent = delegate { };

    /// <summary>
    /// This property and the two after it read the pack given to Init.
    /// </summary>
    public int StarCost
    {
        get
        {
            return mPack.mStarCost;
        }
    }

    public string PackName
    {
        get
        {
            return mPack.mName;
        }
    }

    public EconomyConfig.EnergyPackType PackType
    {
        get
        {
            return mPack.mEnergyPackType;
        }
    }

    public override void OnDestroy ()
    {
        OnTransitionCompleted ();
        base.OnDestroy();
    }

    /// <summary>
    /// mPack must be assigned before ChangeState, because InitializeState.EnterState calls
    /// SetupWidgetValues synchronously and that reads the pack.
    /// </summary>
    public void Init(BelsaZa.TodoView view, EconomyConfig.EnergyPack pack, Action<ToDoElement> callbackComplete, Action callbackTouch, Action<EconomyConfig.EnergyPack, Action> callbackOnBuyConsumable)
    {
        mView = view;
        TaskCompletedEvent += callbackComplete;
        TouchedEvent += callbackTouch;
        ConsumableBoughtEvent += callbackOnBuyConsumable;

        mPack = pack;

        // Runs synchronously: Initialize enters, sets up the widgets and switches to Unselected
        // before Init returns.
        this.ChangeState(new InitializeState(this));
    }

    private void SetupWidgetValues()
    {
        SetConsumableIcon();
        this.mDescriptionLabel.text = GetLocalizedText(DescriptionRef);
        this.mCostLabel.text = mPack.mStarCost.ToString();
        this.mEnergyLabel.text = mPack.mEnergyGain.ToString();
        this.mNameLabel.text = GetLocalizedText(NameRef + mPack.mName);
        // The button repeats the star cost shown in mCostLabel.
        this.mButtonLabel.text = mPack.mStarCost.ToString();

        // Entering UnselectedState plays the selection clip in reverse, from its end back to the
        // start.
        this.ChangeState(new UnselectedState(this));
    }

    /// <summary>
    /// In reverse the clip runs at speed -1 starting at its full length; otherwise it runs at speed
    /// 1 from 0. A missing Animation component or clip logs an error and returns before the end
    /// coroutine starts.
    /// </summary>
    public override void PlayAnim(string animName, bool reverse = false)
    {
        Animation anim = GetComponent<Animation>();

        if (anim == null)
        {
            Debug.LogError("Pas de composant animation attache au GameObject");
            return;
        }

        if (anim.GetClip(animName) == null)
        {
            Debug.LogError("Animation with name " + animName + " not found!");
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

    public override void OnSelectWidget()
    {
        // Runs before the lock check, so the touch callback fires even while input is locked or a
        // state change is in progress.
        OnTouched();

        if (mIsChangingState || mInputLocked)
        {
            return;
        }

        mCurrentState.OnSelect();
    }

    /// <summary>
    /// The old state is left before the new one is stored; on the first call there is no state, so
    /// LeaveState is skipped.
    /// </summary>
    private void ChangeState(ConsumableState state)
    {
        if (mCurrentState != null)
            mCurrentState.LeaveState();

        mCurrentState = state;
        mCurrentState.EnterState();
    }

    public void OnStartButtonClick()
    {
        UIEventManager.LogEvent(this.gameObject, Vector2.zero);

        OnTouched();

        // Hands OnComplete to the handler, which completes the entry when it invokes it.
        ConsumableBoughtEvent(mPack, OnComplete);
    }

    /// <summary>
    /// Only enables an icon and disables none; unknown pack types fall back to the coffee icon.
    /// </summary>
    private void SetConsumableIcon()
    {
        switch (mPack.mEnergyPackType)
        {
            case EconomyConfig.EnergyPackType.Small:
            mConsumableCoffeeIcon.enabled = true;
            break;

            case EconomyConfig.EnergyPackType.Medium:
            mConsumableDonutIcon.enabled = true;
            break;

            case EconomyConfig.EnergyPackType.Large:
            mConsumableSteakIcon.enabled = true;
            break;

            default:
            mConsumableCoffeeIcon.enabled = true;
            break;
        }
    }

    public class InitializeState : ConsumableState
    {
        public InitializeState(ToDoConsumable parent)
        {
            mParent = parent;
        }

        public override void EnterState()
        {
            mParent.SetupWidgetValues();
        }
    }

    public class UnselectedState : ConsumableState
    {
        public UnselectedState(ToDoConsumable parent)
        {
            mParent = parent;
        }

        public override void EnterState()
        {
            mParent.PlayAnim(SelectionAnimName, true);
        }

        /// <summary>
        /// The view is notified through OnSelected before the visual switch to SelectedState.
        /// </summary>
        public override void OnSelect()
        {
            mParent.OnSelected(mParent);

            mParent.ChangeState(new SelectedState(mParent));
        }
    }

    public class SelectedState : ConsumableState
    {
        public SelectedState(ToDoConsumable parent)
        {
            mParent = parent;
        }

        public override void EnterState()
        {
            mParent.PlayAnim(SelectionAnimName, false);
        }

        public override bool IsSelected()
        {
            return true;
        }

        /// <summary>
        /// A second selection while already selected starts the purchase.
        /// </summary>
        public override void OnSelect()
        {
            mParent.OnStartButtonClick();
        }

        public override void OnDeselect()
        {
            mParent.ChangeState(new UnselectedState(mParent));
        }
    }

    /// <summary>
    /// Base defaults: a state reports not selected and ignores selection and deselection.
    /// </summary>
    public abstract class ConsumableState
    {
        protected ToDoConsumable mParent;

        public virtual void EnterState() { }
        public virtual void LeaveState() { }

        public virtual bool IsSelected()
        {
            return false;
        }

        public virtual void OnDeselect()
        {
        }

        public virtual void OnSelect()
        {
        }
    }

    public override bool IsSelected()
    {
        return mCurrentState.IsSelected();
    }

    public override void OnDeselect()
    {
        // Deselection is forwarded only when KeepSelection is off and the view accepts input;
        // SelectedState then returns to UnselectedState.
        if (!KeepSelection && mView.IsInputActive)
        {
            mCurrentState.OnDeselect();
        }
    }

    /// <summary>
    /// Reports completion first, then returns to UnselectedState, which plays the selection clip in
    /// reverse.
    /// </summary>
    public void OnComplete()
    {
        OnTouched();

        OnTaskCompleted(this);

        ChangeState(new UnselectedState(this));
    }

    public override RectTransform GetSpendResourcesDestination()
    {
        return mStarIcon.rectTransform;
    }

    public RawImage GetConsumableIcon()
    {
        switch (mPack.mEnergyPackType)
        {
            case EconomyConfig.EnergyPackType.Small:
            return mConsumableCoffeeIcon;

            case EconomyConfig.EnergyPackType.Medium:
            return mConsumableDonutIcon;

            case EconomyConfig.EnergyPackType.Large:
            return mConsumableSteakIcon;

            default:
            return mConsumableCoffeeIcon;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Drops all purchase handlers before the base cleanup.
        this.ConsumableBoughtEvent = null;
        base.Dispose(disposing);
    }
}
