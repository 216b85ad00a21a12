/*
 * Drives one to-do list entry for an instant action: it shows the task's title, descriptions, cost
 * and icon, and lets the player start it for free, with a star or with rubies. Init decides
 * whether the action is forced free, reads the task cost and enters InitializeState, whose
 * EnterState fills in the widget and then switches to UnselectedState. After that, selection input
 * goes through the current InstantActionState, and the nested states call back into the parent's
 * private members. The ruby, star and free handlers each set mClickRecieved, lock the view's input
 * and end in CompleteTodo, which either auto-completes the task through the view or starts its
 * task list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BelsaZa;
using CoreEngine.BundleManager;
using DarkTonic.MasterAudio;

public sealed class TodoInstantAction : ToDoElement
{
    /// <summary>
    /// Played forward when entering SelectedState, and backward when UnselectedState follows
    /// SelectedState.
    /// </summary>
    const string SelectionAnimName = "SelectToDoButton";
    /// <summary>
    /// Joined to the task name to form the icon asset name, e.g. a task named "X" loads "IC_X".
    /// </summary>
    const string PrefixIconAsset   = "IC_";
    const string NextLKTitle = "GUI_TODO_ELEMENT_TITLE_NEXT_LK";
    /// <summary>
    /// Anchored Y given to the action icon when it shows the LK star wall texture; its X is kept.
    /// </summary>
    const float LKActionIconYPos = 3.0f;

    #region Views
    [SerializeField]
    Text mTitleLabel;
    [SerializeField]
    Text mSmallDescriptionLabel;
    [SerializeField]
    Text mLargeDescriptionLabel;
    [SerializeField]
    Text mCostLabel;
    [SerializeField]
    Text mButtonLabel;
    [SerializeField]
    RawImage mRessourceStarIcon;
    [SerializeField]
    RawImage mRessourceEnergyIcon;
    [SerializeField]
    RawImage mActionIcon;
    [SerializeField]
    RawImage mDialogIcon;

    [SerializeField]
    RawImage mActionIconMinigamePlaceholder;
    [SerializeField]
    RawImage mActionIconDialogPlaceholder;
    [SerializeField]
    RawImage mActionIconStarWallPlaceholder;

    [SerializeField]
    RawImage mActionIconStarWallLK;
    /// <summary>
    /// Enabled only for an LK star wall in SetupWidgetValues; nothing in this class disables them
    /// again.
    /// </summary>
    [SerializeField]
    Graphic[] mLKGraphics;

    [SerializeField]
    RawImage mRessourceEnergyButtonIcon;
    [SerializeField]
    RawImage mRessourceStarButtonIcon;
    [SerializeField]
    Text mButtonStartLabel;
    [SerializeField]
    Text mButtonStartLabelFree;
    [SerializeField]
    GameObject mTutorialPulsingElement;
    #endregion

    #region State and ressources
    /// <summary>
    /// Set by the ruby, star and free handlers and never cleared in this class, so after one
    /// accepted click all three return at once.
    /// </summary>
    bool mClickRecieved;
    /// <summary>
    /// Read by GetSpendResourcesDestination to choose where the spend animation lands; the free
    /// path sets it to None, which resolves to the ruby icon.
    /// </summary>
    ResourceType mResourceTypePaid = ResourceType.Star;
    /// <summary>
    /// Read in Init before any state change, because SetupWidgetValues and SetButton depend on it;
    /// zero shows the free label.
    /// </summary>
    int mActionCost;
    /// <summary>
    /// Fallback portrait names for dialog tasks that have no icon asset but reference a character.
    /// </summary>
    string mDefaultMaleIcon= "ic_man_generic";
    string mDefaultFemaleIcon= "ic_woman_generic";
    InstantActionState mCurrentState;
    /// <summary>
    /// Lets UnselectedState.EnterState tell whether it follows SelectedState.
    /// </summary>
    InstantActionState mPreviousState;
    #endregion

    #region new
    [SerializeField]
    GameObject mHOButton;
    [SerializeField]
    GameObject mRubyButton;
    [SerializeField]
    GameObject mStarButtonLayout;
    [SerializeField]
    GameObject mStarButton;

    [SerializeField]
    GameObject mFreeButton;
    [SerializeField]
    ButtonPulse mStarPulse;
    [SerializeField]
    ButtonPulse mRubyPulse;
    [SerializeField]
    RawImage mStarIcon;
    [SerializeField]
    RectTransform mRubyIcon;
    [SerializeField]
    Text mRubyLabel;
    [SerializeField]
    RectTransform mStarButtonRect;
    [SerializeField]
    LayoutElement mStarButtonLayoutElement;
    #endregion

    #region Init/Update
    /// <summary>
    /// mForceFree must be set before ChangeState, because the InitializeState entry runs SetButton,
    /// which reads it. In an LK case the action is free once no stars are left for consumables.
    /// After the FTUE it is free once no stars are left before the LK. During the FTUE mForceFree
    /// keeps its existing value.
    /// </summary>
    public override void Init(TodoView view, TaskSequence data, Action<ToDoElement> callbackComplete, Action callbackTouch, Action<ResourceType> onResourceLacking)
    {
        base.Init(view, data, callbackComplete, callbackTouch, onResourceLacking);

        if (CaseProgressionUtils.IsLKCase)
        {
            this.mForceFree = view.GetAvailableStarLeftForConsumable() <= 0;
        }
        else if(FTUEUtils.IsFtueCompleted) {
            this.mForceFree = view.GetAvailableStarLeftBeforeLK() <= 0;
        }

        mActionCost = TodoData.EntryTask.GetTaskCost();
        // Trace: mPreviousState becomes null and InitializeState's entry runs setup, which
        // switches to UnselectedState with InitializeState as the previous state, so no animation
        // plays.
        ChangeState(new InitializeState(this));
    }

    /// <summary>
    /// Reverse play starts at the clip's end with speed -1 and runs back to zero. Forward play
    /// starts at zero with speed 1. Either way OnAnimationEnd waits the full clip length, e.g. 0.4
    /// seconds for a 0.4-second clip. A missing component or clip is logged and no coroutine
    /// starts.
    /// </summary>
    public override void PlayAnim(string animName, bool reverse = false)
    {
        Animation anim = gameObject.GetComponent<Animation>();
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
            anim[animName].time = 0.0f;
        }

        anim.Play (animName);
        StartCoroutine(OnAnimationEnd (anim[animName].length));
    }

    private void NotifyLKAvailability()
    {
        // Unsubscribes first so the notification and pulse run once per subscription.
        ElementAppearEvent -= NotifyLKAvailability;

        mView.NotifyUnlockLKAvailable();
        Pulse();
    }

    /// <summary>
    /// Runs only from InitializeState.EnterState, and its last step switches to UnselectedState.
    /// </summary>
    private void SetupWidgetValues()
    {
        // CTA title
        if (TodoData.EntryTask.Type == TaskData.TaskType.StarWall && ((StarWallData)TodoData.EntryTask).IsLK)
        {
            // An LK star wall gets its own title and pulses when the element appears.
            mLkWillPulse = true;

            mTitleLabel.text = GetLocalizedText(NextLKTitle);
            ElementAppearEvent += NotifyLKAvailability;

            for (int i = 0; i < this.mLKGraphics.Length; ++i)
            {
                this.mLKGraphics[i].enabled = true;
            }
        }
        else
        {
            // The key is PrefixTitleLocal plus GetTaskTitle, e.g. a StealInfo minigame gives a key
            // ending in "Minigame_StealInfo".
            mTitleLabel.text = GetLocalizedText (PrefixTitleLocal+GetTaskTitle());
        }
        SetButton(TodoData.EntryTask.Type);
        mSmallDescriptionLabel.text = TodoData.EntryTask.GetSmallDescription();
        mLargeDescriptionLabel.text = TodoData.EntryTask.GetLongDescription ();
        // A positive cost shows the start label, the numeric cost and the resource icon. A zero
        // cost shows the free label and hides the cost text.
        if (mActionCost > 0)
        {
            mButtonStartLabel.gameObject.SetActive(true);
            mButtonStartLabelFree.gameObject.SetActive(false);
            mButtonLabel.text = mActionCost.ToString ();
            SetResourceIcon(TodoData.EntryTask.Type);
        }
        else
        {
            mButtonStartLabel.gameObject.SetActive(false);
            mButtonStartLabelFree.gameObject.SetActive(true);
            mButtonLabel.text = string.Empty;
            mButtonLabel.gameObject.SetActive(false);
        }

        SetActionIcon (TodoData.EntryTask.Type, TodoData.EntryTask.TaskName);
        ChangeState(new UnselectedState(this));
    }

    /// <summary>
    /// Completes only when input is not locked and no popup is open or queued. It clears
    /// mIsChangingState first so that CompleteInstantAction's guard lets the call through. It
    /// returns whether completion was attempted.
    /// </summary>
    bool ForceCompleteInstantAction()
    {
        bool actionResult = false;
        if(!this.mInputLocked && !GUIManager.HasOpenedPopup && !GUIManager.HasQueuedPopup)
        {
            LoadingController.ForceSpecificLoading (LoadingController.LoadingScreenType.CaseTitle);
            this.mIsChangingState = false;
            actionResult = true;
            CompleteInstantAction();
        }

        return actionResult;
    }
    #endregion

    #region Input
    public override void OnSelectWidget()
    {
        // For a non-LK star wall after RateMyAppInAppShown is nonzero, selecting completes at
        // once. If that is refused, selection is abandoned. If it succeeds, normal selection still
        // continues below.
        if(TodoData.EntryTask.Type == TaskData.TaskType.StarWall && 
            !((StarWallData)TodoData.EntryTask).IsLK && 
            TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().RateMyAppInAppShown.Get() != 0 && 
            !ForceCompleteInstantAction()
        )
        {
            return;
        }

        KeepSelection = true;
        // During the FTUE the selection is pinned so OnDeselect cannot drop it.
        if (!FTUEUtils.IsFtueCompleted) {
            mForceKeepSelection = true;
        }

        // The cheat path completes directly, skipping the states, unless input is locked.
        if (this.CheatAutoComplete)
        {
            if (!mInputLocked)
            {
                CompleteTodo ();
                return;
            }
        }

        // OnTouched runs before the guard, so a touch is reported even when the state does not
        // react to it.
        OnTouched();
        if (mIsChangingState || mInputLocked)
            return;
        mCurrentState.OnSelect();
    }

    /// <summary>
    /// Setting RessourceIsOpen makes OnStartButtonClick ignore further clicks. Without a main task
    /// the error is logged and the task is reported complete without starting any tasks.
    /// </summary>
    public void CompleteInstantAction()
    {
        if (!mIsChangingState && !mInputLocked)
        {
            InvestigationMenuController.RessourceIsOpen = true;
            UIEventManager.LogEvent(gameObject);

            if (TodoData.MainTask == null)
            {
                Debug.LogError("Error in flow configuration.  Please Check Articy data.\n");
                OnTaskCompleted(this);
                return;
            }

            CompleteTodo();
        }
    }

    public void OnStartButtonClick()
    {
        if (!InvestigationMenuController.RessourceIsOpen)
        {
            OnTouched();
            mCurrentState.OnStartButtonClick();
        }
    }

    public void OnRubyClick()
    {
        if (mClickRecieved)
            return;

        UIEventManager.LogEvent (gameObject);

        if (!mIsChangingState && !mInputLocked)
        {
            int rubyCost = SwrveConfig.Get<EconomyConfig>().TodoRubyCost;
            if (GetUserResourceAmount(ResourceType.Cash) >= rubyCost)
            {
                LockInputManager.DisableGUIInput(false);

                mClickRecieved = true;
                NavigationController.mTodoLastResourcesUsed = ResourceType.Cash;
                NavigationController.mTodoLastResourcesUsedAmount = rubyCost;
                mResourceTypePaid = ResourceType.Cash;
                mForceFree = true;
                mView.ForceLockInput = true;
                mForceKeepSelection = true;
                KeepSelection        = true;
                mView.StartSpendAnim(rubyCost, OnSpendAnimEnded);
            }
            else
            {
                OnResourceLacking(ResourceType.Cash);
            }
        }
    }

    public void OnSpendAnimEnded()
    {
        CompleteTodo();
    }

    /// <summary>
    /// Unlike the ruby path, there is no mIsChangingState or mInputLocked check. It needs at least
    /// one star, records a spend of 1, and completes from StarAnimEnded once the view's pay
    /// animation ends.
    /// </summary>
    public void OnStarClick()
    {
        if (mClickRecieved)
            return;

        if (GetUserResourceAmount(ResourceType.Star) > 0)
        {
            LockInputManager.DisableGUIInput(false);

            mClickRecieved                                 = true;
            NavigationController.mTodoLastResourcesUsed       = ResourceType.Star;
            NavigationController.mTodoLastResourcesUsedAmount = 1;
            mResourceTypePaid = ResourceType.Star;
            mForceFree = true;
            mView.ForceLockInput = true;
            mForceKeepSelection = true;
            KeepSelection = true;


            UIEventManager.LogEvent(gameObject);
            OnTouched();
            mView.PayTimeWallWithStar(StarAnimEnded);
        }
        else
        {
            OnResourceLacking(ResourceType.Star);
        }
    }

    public void StarAnimEnded()
    {
        CompleteTodo();
    }

    /// <summary>
    /// Needs no resources. It records None with amount 0 and completes at once, without any spend
    /// animation.
    /// </summary>
    public void OnFreeClick()
    {
        if (mClickRecieved)
            return;

        LockInputManager.DisableGUIInput(false);

        mClickRecieved = true;
        NavigationController.mTodoLastResourcesUsed = ResourceType.None;
        NavigationController.mTodoLastResourcesUsedAmount = 0;
        mResourceTypePaid = ResourceType.None;
        mView.ForceLockInput = true;
        mForceKeepSelection = true;
        KeepSelection = true;
        OnTouched ();
        CompleteTodo();
    }

    /// <summary>
    /// A zero-cost star wall first forces the case title loading screen. Auto-complete, from the
    /// view or from the cheat, hands the task to the view. Otherwise the to-do's task list is
    /// started.
    /// </summary>
    protected override void CompleteTodo()
    {
        // Display loading screen for the next ToDo if it's a StarWall
        if (TodoData.EntryTask.Type == TaskData.TaskType.StarWall && this.mActionCost == 0)
        {
            LoadingController.ForceSpecificLoading (LoadingController.LoadingScreenType.CaseTitle);
        }

        if (mView.IsAutoCompleteActive() || this.CheatAutoComplete)
        {
            mView.AutoCompleteTask(this);
        }
        else
        {
            mView.StartTasks(this, TodoData.Tasks);
        }
    }
    #endregion

    #region Helpers

    /// <summary>
    /// On the first call there is no state to leave. The previous state is recorded before the new
    /// EnterState runs, so EnterState can read it or call ChangeState itself.
    /// </summary>
    void ChangeState(InstantActionState state)
    {
        if (mCurrentState != null)
            mCurrentState.LeaveState();

        mPreviousState = mCurrentState;
        mCurrentState = state;
        mCurrentState.EnterState();
    }


    /// <summary>
    /// Produces the task type name, e.g. "Dialog", with "_StealInfo" appended only for a StealInfo
    /// minigame.
    /// </summary>
    string GetTaskTitle()
    {
        if (TodoData.EntryTask.Type == TaskData.TaskType.Minigame && ((MinigameData)TodoData.EntryTask).Minigame.MinigameType == (int)MinigameData.MinigameType.StealInfo)
        {
            return TodoData.EntryTask.Type.ToString() + "_" + MinigameData.MinigameType.StealInfo.ToString();
        }

        return TodoData.EntryTask.Type.ToString();
    }

    /// <summary>
    /// HiddenClue and HiddenObject use the energy icons, and every other type uses the star icons.
    /// Icons are only enabled here, never disabled.
    /// </summary>
    private void SetResourceIcon(TaskData.TaskType type)
    {
        if (type == TaskData.TaskType.HiddenClue || type == TaskData.TaskType.HiddenObject)
        {
            mRessourceEnergyIcon.enabled = true;
            mRessourceEnergyButtonIcon.enabled = true;

        }
        else
        {
            mRessourceStarIcon.enabled = true;
            mRessourceStarButtonIcon.enabled = true;
        }
    }



    /// <summary>
    /// HiddenObject and HiddenClue show only the HO button with the cost. Dialog-like types and
    /// Minigame show only the free button when forced free; otherwise the star button is shown,
    /// plus the ruby button in some cases. StarWall and NextCase show the HO button with an empty
    /// cost label and leave the other buttons as they are.
    /// </summary>
    void SetButton(TaskData.TaskType type)
    {
        EconomyConfig economySwrveConfig = SwrveConfig.Get<EconomyConfig>();
        switch (type)
        {
            case TaskData.TaskType.HiddenObject:
            case TaskData.TaskType.HiddenClue:
                mCostLabel.text = mActionCost.ToString ();
                mFreeButton.SetActive(false);
                mRubyButton.SetActive(false);
                mHOButton.SetActive(true);
                mStarButton.SetActive(false);

                break;

            case TaskData.TaskType.Examination:
            case TaskData.TaskType.Dialog:
            case TaskData.TaskType.Minigame:
            case TaskData.TaskType.KillDialog:
            case TaskData.TaskType.ArrestDialog:
            case TaskData.TaskType.MeetingDialog:
            {
                if(mForceFree)
                {
                    mRubyButton.SetActive(false);
                    mStarButton.SetActive(false);
                    mFreeButton.SetActive(true);
                    mCostLabel.text = "0";
                }
                else
                {
                    mRubyLabel.text =  economySwrveConfig.TodoRubyCost.ToString();
                    // Exactly one of the two pulses is enabled: the star pulse while stars remain,
                    // the ruby pulse when none do.
                    mStarPulse.enabled = GetUserResourceAmount (ResourceType.Star) > 0;
                    mRubyPulse.enabled = GetUserResourceAmount (ResourceType.Star) <= 0;
                    mFreeButton.SetActive(false);
                    // The ruby button appears only once cash has been learned and the player has
                    // no stars.
                    mRubyButton.SetActive(TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().ResourceCashLearned.Get() &&  !(GetUserResourceAmount(ResourceType.Star) > 0));
                    // This condition holds exactly when the ruby button was hidden, so the lone
                    // star button is widened and centred.
                    if (GetUserResourceAmount (ResourceType.Star) > 0 || !FTUEUtils.FTUEData.ResourceCashLearned.Value)
                    {
                        MoveStarButton();
                    }
                    mHOButton.SetActive(false);
                    mStarButton.SetActive(true);
                }
                break;
            }

            case TaskData.TaskType.StarWall:
            case TaskData.TaskType.NextCase:
            {
                mHOButton.SetActive(true);
                mCostLabel.text = string.Empty;
                break;
            }

            default:
                break;
       }
    }

    void MoveStarButton()
    {
        // The width is fixed at 260 and X is zeroed, while Y and Z are kept.
        mStarButtonLayoutElement.minWidth=260;
        mStarButtonRect.localPosition = new Vector3(0, mStarButtonRect.localPosition.y, mStarButtonRect.localPosition.z);
    }

    /// <summary>
    /// HiddenObject and HiddenClue keep the current texture when the asset fails to load. A
    /// Minigame looks up the lowercased name and falls back to the minigame placeholder.
    /// Dialog-like types prefer the dialog icon and fall back to a generic portrait. StarWall and
    /// NextCase use fixed textures.
    /// </summary>
    void SetActionIcon(TaskData.TaskType type, string titleTask)
    {
        string iconName = string.Empty;
        Texture texture = null;
        switch (type)
        {
            case TaskData.TaskType.HiddenObject:
            case TaskData.TaskType.HiddenClue:
                iconName = PrefixIconAsset + titleTask;
                texture = AssetLoader.LoadAsset<Texture>(iconName);
                

                if (texture != null)
                {
                    FitRectToTexture(mActionIcon, texture);
                }
                break;
            case TaskData.TaskType.Minigame:

                // StealInfo minigames build the name through FormatIconName instead of plain
                // concatenation.
                if (((MinigameData)TodoData.EntryTask).Minigame.MinigameType == (int)MinigameData.MinigameType.StealInfo)
                {
                    iconName = FormatIconName(PrefixIconAsset, titleTask);
                }
                else
                {
                    iconName = PrefixIconAsset + titleTask;
                }
                texture = AssetLoader.LoadAsset<Texture>(iconName.ToLower());


                if (texture != null)
                {
                    FitRectToTexture(mActionIcon, texture);
                }
                else
                {
                    mActionIcon.texture = mActionIconMinigamePlaceholder.texture;
                }
                break;
            case TaskData.TaskType.Examination:
            case TaskData.TaskType.Dialog:
            case TaskData.TaskType.KillDialog:
            case TaskData.TaskType.ArrestDialog:
            case TaskData.TaskType.MeetingDialog:
                iconName = FormatIconName(PrefixIconAsset, titleTask);
                texture = AssetLoader.LoadAsset<Texture>(iconName);
                // Filled by trying each dialog type in turn, so when several casts match, the last
                // one wins. Any exception leaves it null.
                Access.Base.Reference todoReference = null;

                Debug.Log(mTodoData.MainTask.ArticyObject.GetType());
                try
                {
                    var articyObject = mTodoData.MainTask.ArticyObject;
                    var dialogue = articyObject as ArticyEngine.Structures.BaseDialogue;
                    var killDialog = articyObject as ArticyEngine.Structures.KillDialog;
                    var examDialog = articyObject as ArticyEngine.Structures.ExaminationDialog;
                    var meetingDialog = articyObject as ArticyEngine.Structures.MeetingDialog;
                    var arrestDialog = articyObject as ArticyEngine.Structures.ArrestDialog;

                    if (dialogue != null)
                    {
                        todoReference = dialogue.TodoReference;
                    }

                    if (killDialog != null)
                    {
                        todoReference = killDialog.TodoReference;
                    }

                    if (examDialog != null)
                    {
                        todoReference = examDialog.TodoReference;
                    }

                    if (meetingDialog != null)
                    {
                        todoReference = meetingDialog.TodoReference;
                    }

                    if (arrestDialog != null)
                    {
                        todoReference = arrestDialog.TodoReference;
                    }
                }
                catch {}


                // A loaded icon goes into the dialog icon, which replaces the action icon.
                if (texture != null)
                {
                    FitRectToTexture(mDialogIcon, texture);
                    mDialogIcon.gameObject.SetActive(true);
                    mActionIcon.gameObject.SetActive(false);
                }
                else
                {
                    if (todoReference != null)
                    {
                        ArticyEngine.Structures.BaseCharacter character = new ArticyEngine.Structures.BaseCharacter(todoReference);
                        // Sex 0 picks the male portrait and any other value picks the female one.
                        // With no reference the texture stays null and only the placeholder below
                        // applies.
                        if (character.Sex == 0) // male
                        {
                            texture = (Texture2D)new SafeTexture2D(mDefaultMaleIcon);
                        }
                        else
                        {
                            texture = (Texture2D)new SafeTexture2D(mDefaultFemaleIcon);
                        }
                    }
                    
                    if (texture != null)
                    {
                        FitRectToTexture(mDialogIcon, texture);
                        mDialogIcon.gameObject.SetActive(true);
                        mActionIcon.gameObject.SetActive(false);
                    }

                    // Set in every fallback case, even when the dialog icon has already replaced
                    // the now hidden action icon.
                    mActionIcon.texture = mActionIconDialogPlaceholder.texture;
                }

                break;
            case TaskData.TaskType.StarWall:
            case TaskData.TaskType.NextCase:
                // An LK star wall shows the LK texture at native size, halved on high resolution,
                // e.g. 200x100 becomes 100x50. Any other star wall or next case uses the
                // placeholder at scale 0.8.
                if (TodoData.EntryTask is StarWallData && ((StarWallData)TodoData.EntryTask).IsLK)
                {
                    this.mActionIcon.texture = this.mActionIconStarWallLK.texture;
                    this.mActionIcon.SetNativeSize();
                    if(ProfileConfigHelper.IsHiResolution())
                        this.mActionIcon.rectTransform.sizeDelta *= 0.5f;

                    float xPos = this.mActionIcon.rectTransform.anchoredPosition.x;
                    this.mActionIcon.rectTransform.anchoredPosition = new Vector2(xPos, LKActionIconYPos);
                }
                else
                {
                    mActionIcon.texture = mActionIconStarWallPlaceholder.texture;
                    mActionIcon.transform.localScale= new Vector3 (0.8f,0.8f,0.8f);
                }
                break;
            default:
                break;
        }
    }

    public override bool IsSelected()
    {
        // Only SelectedState answers true.
        return mCurrentState.IsSelected();
    }

    public override void OnDeselect()
    {
        // Ignored while either keep flag is set or view input is inactive, so a widget pinned by
        // payment or during the FTUE stays selected.
        if (!KeepSelection && !mForceKeepSelection && mView.IsInputActive)
        {
            mCurrentState.OnDeselect();
        }
    }

    public override RectTransform GetSpendResourcesDestination()
    {
        // HiddenObject, HiddenClue and NextCase send the animation to the energy button icon.
        // Otherwise a star payment uses the star icon, and every other case uses the ruby icon.
        if(TodoData.EntryTask.Type == TaskData.TaskType.HiddenObject || TodoData.EntryTask.Type == TaskData.TaskType.HiddenClue || TodoData.EntryTask.Type == TaskData.TaskType.NextCase)
        {
            return mRessourceEnergyButtonIcon.rectTransform;
        }

        if(mResourceTypePaid == ResourceType.Star)
        {
            return mStarIcon.rectTransform;
        }

        return mRubyIcon;
    }

    public GameObject GetStartButton()
    {
        return mStarButtonLayout.gameObject;
    }

    public void StopPulsingOutline()
    {
        // Removes the outline material and turns off the outline effect on the tutorial element.
        mTutorialPulsingElement.GetComponent<Image>().material = null;
        mTutorialPulsingElement.GetComponent<UIFX.UISpriteOutline>().enabled = false;
    }
    #endregion

    /// <summary>
    /// Every hook does nothing by default and IsSelected is false. Each subclass stores its parent
    /// in its constructor, since the base constructor does not.
    /// </summary>
    public abstract class InstantActionState
    {
        protected TodoInstantAction mParent;

        protected InstantActionState()
        {
        }


        public virtual void EnterState()
        {
        }

        public virtual void LeaveState()
        {
        }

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

        public virtual void OnStartButtonClick()
        {
        }
    }

    public class InitializeState : InstantActionState
    {
        public InitializeState(TodoInstantAction parent)
        {
            mParent = parent;
        }

        public override void EnterState()
        {
            mParent.SetupWidgetValues();
        }
    }


    public class UnselectedState : InstantActionState
    {
        public UnselectedState(TodoInstantAction parent)
        {
            mParent = parent;
        }

        public override void EnterState()
        {
            // Reverses the selection animation only after SelectedState, so the first entry from
            // InitializeState plays nothing.
            if (mParent.mPreviousState is SelectedState)
                mParent.PlayAnim(SelectionAnimName, true);
        }

        public override void OnSelect()
        {
            // The parent is told about the selection before the state switch plays the forward
            // animation.
            mParent.OnSelected(mParent);
            mParent.ChangeState(new SelectedState(mParent));

            MasterAudio.PlaySoundAndForget("Open_Task_List");
        }

        public override void OnDeselect()
        {
        }
    }


    public class SelectedState : InstantActionState
    {
        public SelectedState(TodoInstantAction parent)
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
        /// A second tap on a selected dialog-like task or minigame completes only when forced free,
        /// through OnFreeClick. Otherwise the player must use the star or ruby button. Other types
        /// go through OnStartButtonClick, which RessourceIsOpen can block.
        /// </summary>
        public override void OnSelect()
        {
            TaskData.TaskType type = mParent.TodoData.EntryTask.Type;
            if (type == TaskData.TaskType.Minigame ||
                type == TaskData.TaskType.Examination ||
                type == TaskData.TaskType.Dialog ||
                type == TaskData.TaskType.KillDialog ||
                type == TaskData.TaskType.MeetingDialog ||
                type == TaskData.TaskType.ArrestDialog)
            {
                if (mParent.mForceFree == false)
                {
                    return;
                }
                else
                {
                    mParent.OnFreeClick();
                }
            }
            else {
                mParent.OnStartButtonClick ();
            }
        }

        public override void OnDeselect()
        {
            // Switching back plays the selection animation in reverse.
            mParent.ChangeState(new UnselectedState(mParent));
        }

        public override void OnStartButtonClick()
        {
            // Reached only while selected, so an unselected widget ignores the start button.
            mParent.CompleteInstantAction();
        }
    }
}
