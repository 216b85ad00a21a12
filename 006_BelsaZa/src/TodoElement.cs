using System;
using System.Collections;
using System.Text.RegularExpressions;
using DarkTonic.MasterAudio;
using Taldavex;
using Taldavex.Data;
using UnityEngine;
using UnityEngine.UI;
using UIFX;
using CoreEngine.BundleManager;

public abstract class ToDoElement : MonoBehaviour, IDisposable
{
	protected const string PrefixTitleLocal = "GUI_TODO_ELEMENT_TITLE_";

	protected const string PulseAnimName    = "pulse";

	private Action<ToDoElement> mSelectedEvent     = (a) => {};

	private Action<ToDoElement> mTaskCompletedEvent = (a) => { };
	private Action mTouchedEvent = () => { };
	private Action<ResourceType> mResourceLackingEvent = (a) => { };
	private Action mTransitionCompletedEvent = () => { };

    private Action mElementAppearEvent = () => { };

	public event Action<ToDoElement> SelectedEvent
	{
		add { mSelectedEvent += value; }
		remove { mSelectedEvent -= value; }
	}

	protected event Action<ToDoElement> TaskCompletedEvent
	{
		add { mTaskCompletedEvent += value; }
		remove { mTaskCompletedEvent -= value; }
	}

	protected event Action TouchedEvent
	{
		add { mTouchedEvent += value; }
		remove { mTouchedEvent -= value; }
	}

	protected event Action<ResourceType> ResourceLackingEvent
	{
		add { mResourceLackingEvent += value; }
		remove { mResourceLackingEvent -= value; }
	}

	public event Action TransitionCompletedEvent
	{
		add { mTransitionCompletedEvent += value; }
		remove { mTransitionCompletedEvent -= value; }
	}

	public event Action ElementAppearEvent
	{
		add { mElementAppearEvent += value; }
		remove { mElementAppearEvent -= value; }
	}
	
	#region Variables
	[SerializeField] private Flash			 mFlash;
	[SerializeField] private PopupFadeEffect mPopupFade;
	
	public Material    mSpriteOutlineForTutorials;
	
	protected bool     mInputLocked = true;

	protected         BelsaZa.TodoView mView;
	protected         TaskSequence mTodoData;
	
    public            bool         mForceFree = false;
	protected         bool         mIsChangingState            = false;
	private           bool         mDisposed                   = false;
	protected         bool         mLkWillPulse                = false;
	protected         bool         mForceKeepSelection         = false;
	protected         bool         mKeepSelection              = false;
	private           bool         mCheatAutoComplete          = false;
	#endregion
	
	#region Properties
	/// <summary>
	/// Returns the current task
	/// </summary>
	public TaskSequence TodoData
	{
		get { return mTodoData; }
	}

	/// <summary>
	/// When user clicks on the brain or the consumable, the To do lists disappears to be replaced by the selected one.
	/// </summary>
	/// <param name="value"> The selected element.</param>
	public void OnSelected(ToDoElement value)
	{
        mSelectedEvent(value);
	}
	
	/// <summary>
	/// Determine if user input is allowed or not.
	/// </summary>
	public bool LockInput
	{
		get { return mInputLocked; }
		set { mInputLocked = value; }
	}
	#endregion
	
	#region StateMachine functions
	/// <summary>
	/// Tell if element is the current one.
	/// </summary>
	/// <returns>True if selected, false if unselected.</returns>
	public virtual bool IsSelected()
	{
		return false;
	}

	/// <summary>
	/// Called when selection has changed to another task.
	/// </summary>
	public virtual void OnDeselect()
	{
		
	}
	#endregion

	#region Callbacks
	/// <summary>
	/// Used to indicates that a task has been completed.
	/// </summary>
	/// <param name="elem">The completed task.</param>
	protected void OnTaskCompleted(ToDoElement elem)
	{
		mTaskCompletedEvent(elem);
	}

	/// <summary>
	/// Called on touch.
	/// </summary>
	protected void OnTouched()
	{
		mTouchedEvent();
	}

	/// <summary>
	/// Called when a resource a required to complete the task and is lacking.
	/// </summary>
	/// <param name="type">The type of resource lacking, starResource or energyResource.</param>
	protected void OnResourceLacking(ResourceType type)
	{
		mResourceLackingEvent(type);
	}
	#endregion

	/// <summary>
	/// Buttton should stay selected when launching a task, because the camera is tweening.
	/// Callback will reset KeepSelection to false when the going back to the investigation.
	/// </summary>
	protected bool KeepSelection
	{
		get { return false; }
		set
		{
			mKeepSelection = value;
		}
	}

	public void OnTransitionCompleted()
	{
		mTransitionCompletedEvent();
	}
	
	public virtual RectTransform GetSpendResourcesDestination()
	{
		return null;
	}

	/// <summary>
	/// Cheat speedcomplete todo
	/// </summary>
	public bool CheatAutoComplete
	{
		get
		{
#if UNITY_EDITOR
			return mCheatAutoComplete;
#else
			if(Debug.isDebugBuild)
			{
				return mCheatAutoComplete;
			}
			return false;
#endif
		}

		set 
		{
#if UNITY_EDITOR
			mCheatAutoComplete = value;
#else
			if(Debug.isDebugBuild)
			{
				mCheatAutoComplete = value;
			}
#endif
		}
	}
	

	#region Contruct
	

	/// <summary>
	/// Called when To Do element is destroyed.
	/// </summary>
	public virtual void OnDestroy()
	{
		Dispose();
	}
	

	/// <summary>
	/// Called by GUIController to initialize a To do element.
	/// </summary>
	public virtual void Init(BelsaZa.TodoView view, TaskSequence task, Action<ToDoElement> onTaskCompleted, Action onTouch, Action<ResourceType> onResourceLacking)
	{
		mView				 = view;
		mTodoData            = task;
		
		TaskCompletedEvent  += onTaskCompleted;
		TouchedEvent        += onTouch;
		ResourceLackingEvent += onResourceLacking;
	}

	public void FlashAnimation()
	{
		mFlash.enabled = true;
	}

	public void InitializeAlpha(float alpha)
	{
		if(mPopupFade != null)
		{
			mPopupFade.ForceInitalization(alpha);
		}
		else
		{
#if UNITY_EDITOR || TALDAVEX_DEBUG
			Debug.LogWarning("Composant [PopupFadeEffect] introuvable");
#endif
		}
	}

	protected virtual int GetUserResourceAmount(ResourceType type)
	{
		switch (type)
		{
			case ResourceType.Energy:
				return TaldavexSingleton.Context.CurrentUser.Value.Energy.Get();
			case ResourceType.Star:
				return TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).StarsLeft.Get();
			case ResourceType.SocialCoins:
				return TaldavexSingleton.Context.CurrentUser.Value.SocialCoins.Get();
			case ResourceType.Cash:
				return TaldavexSingleton.Context.CurrentUser.Value.Cash.Get();
		}

		return 0;
	}
    
	protected virtual void RemoveUserResource(ResourceType type, int actionCost)
	{
		switch (type)
		{
			case ResourceType.Star:
				TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).SpentStars.Value += actionCost;
				break;
			case ResourceType.Cash:
				ResourcesHelper.SpendResource(ResourceType.Cash, "BypassTimeWall", actionCost, 1, false);
				break;
		}
	}

	/// <summary>
	/// Helper to identify animation end.
	/// </summary>
	/// <param name="delay">Delay In Seconds before the animation has started.</param>
	/// <returns></returns>
	protected IEnumerator OnAnimationEnd(float delay)
	{
		mIsChangingState = true;
		yield return new WaitForSeconds(delay);
		
		while (GetComponent<Animation>().isPlaying)
		{
			yield return null;
		}

		mIsChangingState = false;
		mTransitionCompletedEvent();
	}

    public void OnAppear()
    {
        mElementAppearEvent();
    }
	/// <summary>
	/// Overrides the TODO has completed(Task finished and button has no energy for exemple).
	/// </summary>
	public void RegisterOnTouch(Action onTouch)
	{
		TouchedEvent += onTouch;
	}
	
	public void UnregisterOnTouch(Action onTouch)
	{
		TouchedEvent -= onTouch;
	}

    protected static string FormatIconName(string iconPrefix, string taskName)
    {
        return iconPrefix + Regex.Replace(taskName.Substring(3), @"_(?:\d+|kill)$", string.Empty, RegexOptions.IgnoreCase);
    }

    protected void FitRectToTexture(RawImage actionIcon, Texture texture)
    {
        Vector2 rectXY = actionIcon.rectTransform.sizeDelta;
        rectXY.x = texture.width ;
        rectXY.y = texture.height;
        actionIcon.texture = texture;
        actionIcon.rectTransform.sizeDelta = rectXY;
        if (ProfileConfigHelper.IsHiResolution())
        {
            actionIcon.rectTransform.sizeDelta *= 0.5f;
        }
        actionIcon.SetVerticesDirty();
    }

    protected string GetLocalizedText(string technical)
    {
        if (FlowToolUtils.NoLocale)
        {
            return TodoData.EntryTask.TaskName;
        }

        return LocalizationManager.GetLocal(technical);
    }
	#endregion

	/// <summary>
	/// Determinate if todo can be completed otherwise return if cost resource is available
	/// </summary>
	public virtual bool CanBeCompleted()
	{
		if (TodoData == null || TodoData.EntryTask == null)
			return false;

		TaskData.TaskType resourceTasktype = TodoData.EntryTask.Type;
		ResourceType resource = ResourceType.Star;
		if (resourceTasktype == TaskData.TaskType.HiddenClue || resourceTasktype == TaskData.TaskType.HiddenObject)
			resource = ResourceType.Energy;
		else if (resourceTasktype == TaskData.TaskType.TimeWall)
			resource = ResourceType.SocialCoins;

		int taskCost = TodoData.EntryTask.GetTaskCost();
		int availableResource = GetUserResourceAmount(resource);

		return availableResource >= taskCost;
	}

	public void OnOver()
	{
		if (!Application.isMobilePlatform)
		{
			if (!IsSelected() && !mView.IsAutoCompleteActive())
			{
				OnSelectWidget();
			}

			if (mForceKeepSelection == false)
			{
				KeepSelection = false;
			}
		}
	}

	public void OnOverEnded()
	{
		if (!Application.isMobilePlatform)
		{
			OnDeselect();
		}
	}

    public virtual void OnSelectWidget()
    {
    }

	public virtual void TriggerNextStepFeedback()
    {
		if (IsSelected() || CheatAutoComplete || IsPulsing())
			return;

		// If element becomes selected during transition, wait for call to select
		KeepSelection = true;
		Action delayedSelection = null;
		delayedSelection = () =>
		{
		    TransitionCompletedEvent -= delayedSelection;
		    OnSelectWidget();
		};

        if (mIsChangingState)
        {
            TransitionCompletedEvent += delayedSelection;
        }
        else
        {
			delayedSelection();
        }
    }

    public virtual void Pulse()
    {
		// If element becomes pulsing during transition, wait for call to pulse
		Action delayedPulse = null;
		delayedPulse = () =>
		{
		    mLkWillPulse = false;
		    TransitionCompletedEvent -= delayedPulse;
		    var anim = GetComponent<Animation>();
		    anim.PlayQueued(PulseAnimName);
		};

		if (mIsChangingState)
		{
		    TransitionCompletedEvent += delayedPulse;
		}
		else
		{
		    delayedPulse();
		}
    }

    public bool IsPulsing()
    {
        var anim = GetComponent<Animation>();
        return anim.IsPlaying(PulseAnimName) || mLkWillPulse;
    }

	public abstract void PlayAnim(string animName, bool reverse = false);
	
	/// <summary>
	/// Finish the current task that was finished
	/// </summary>
	protected virtual void CompleteTodo()
	{
		
	}

	#region IDisposable Members
	
	protected virtual void Dispose(bool disposing)
	{
		if (!mDisposed)
		{
			//Housekeeping
			mSelectedEvent			 = null;

			mTaskCompletedEvent		= null;
			mTouchedEvent			= null;
			mResourceLackingEvent	= null;
			mTransitionCompletedEvent = null;
            mElementAppearEvent = null;
			mView                    = null;
			
			mDisposed               = true;
		}
	}
	
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
}
