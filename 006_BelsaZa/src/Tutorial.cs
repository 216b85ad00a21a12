/*
 * Runs a guided tutorial as a sequence of explanation boxes. It can also point a hand at a focus
 * target and outline it, then tell registered listeners when it is done. Play logs a start event,
 * freezes hidden-object scene animations and opens the first box. NotifyComplete is handed to
 * GUIManager.ShowUI as each box's callback. It advances mPartCompleted and then either opens the
 * next part or restores animations, logs the end event and invokes mOnCompleted. Subclass
 * constructors call InitializeValues before Play, and subclasses drive their steps through
 * CompleteStep, ApplyFocus and RemoveFocus.
 */
using System;
using DarkTonic.MasterAudio;
using BelsaZa;
using CoreEngine;
using UnityEngine;
using ArticyEngine.Structures;

public class Tutorial
{
	/// <summary>
	/// Values start at 1 and rise by one. TutorialData stores them as sbyte and TutorialFactory
	/// casts them back, so inserting or reordering members changes which tutorial a stored number
	/// selects.
	/// </summary>
	public enum Type
	{
		TextOnly = 1,
		FocusTodo,
		FocusHoThumbnail,
		UseHelper,
		PinchToZoom,
		PreviewObject,
		PickUpObject,
		ChooseHelper,
		SkipTimeWall,
		StrategicBoosters,
		TacticalBoosters,
		FocusWMMarker,
		VideoAds,
		MarketInventory,
		KillDialog,
		KillSyringe
	}

	protected const string PulsingOutlineTrigger = "Focus";
	protected const string FrontLayer = "OverEverythings";
	protected const float mPointUpAngle = 316f;
	protected const float mPointDownAngle = 140f;
	protected const float mArrowPointUpAngle = 180f;
	/// <summary>
	/// Splits TutorialData.Explanation into successive boxes, so "A[next]B" shows box A, then box
	/// B.
	/// </summary>
	private const string ExplanationSeparator = "[next]";

	//----------- TUTORIAL PARTS CONFIG
	protected bool mIsContinueButtonActive;
	protected bool mIsSkipButtonActive;
	protected int mGiftAmount;

	//----------- TUTORIAL PARTS DATA
	protected string[] mDisplayedExplanation { get; private set; }
	protected TaskData.Side mExplanationBoxSide = TaskData.Side.Black;
	/// <summary>
	/// ShowExplanationBox resets this to None after building each box, so a gift set here reaches
	/// only the next box.
	/// </summary>
	protected ResourceType mResourceToGive = ResourceType.None;
	protected BelsaZa.TutorialTextBoxView mExplanationBoxView;
	protected BelsaZa.TutorialTextBoxModel mExplanationBoxModel;

	//----------- TOUCHING FOCUS ELEMENT DATA
	protected bool mIsPointingHandVisible { get; private set; }
	protected bool mIsFocusHaloVisible { get; private set; }
	protected BelsaZa.ITutorialPointingHandView mPointingHandView;

	//----------- TUTORIAL HANDLING
	protected System.Action mOnCompleted = delegate { };
	protected System.Action mOnExplanationAppear = delegate { };
	/// <summary>
	/// Index of the part being shown; NotifyComplete increments it before deciding whether another
	/// part remains.
	/// </summary>
	protected int mPartCompleted = 0;
	protected bool mTutorialGuiInModal;
	protected GameObject mContainer;
	private GameObject mFocusTarget;
	/// <summary>
	/// Set by Skip so that NotifyComplete ends the tutorial instead of showing the remaining parts.
	/// </summary>
	private bool mSkipping = false;
	public static Color OutlineColor = new Color(1.0f, 0.88f, 0f, 1f);

	/// <summary>
	/// Subclass constructor; container becomes the parent passed to GUIManager.ShowUI for
	/// explanation boxes. Subclasses must call InitializeValues themselves.
	/// </summary>
	protected Tutorial(GameObject container)
	{
		mContainer = container;
	}

	/// <summary>
	/// Reached through TutorialFactory's default branch; it logs an error but still initializes,
	/// leaving mContainer null.
	/// </summary>
	public Tutorial(TutorialData data)
	{
		Debug.LogError("Base tutorial instantiated with data. Please instantiate a specification of the Tutorial class instead.");
		InitializeValues(data);
	}

	/// <summary>
	/// With no explanation text nothing opens here, so completion must come from a subclass calling
	/// CompleteStep.
	/// </summary>
	public virtual void Play()
	{
		LogStartEvent();
		DisableAllAnim();
		if (!mDisplayedExplanation.IsNullOrEmpty())
		{
			ShowExplanationBox();
		}
	}

	/// <summary>
	/// Listeners are combined, so registering the same action twice makes it run twice on
	/// completion.
	/// </summary>
	public void RegisterOnCompleted(System.Action onCompleted)
	{
		mOnCompleted += onCompleted;
	}

	protected void ShowExplanationBox()
	{
		MasterAudio.PlaySoundAndForget("Tutorial_Bubble");

		// Uses the current part; NotifyComplete checks that mPartCompleted is below the array
		// length before calling here again.
		mExplanationBoxModel = new TutorialTextBoxModel(mDisplayedExplanation[mPartCompleted], mIsContinueButtonActive, mExplanationBoxSide, mResourceToGive, mGiftAmount, mIsSkipButtonActive);
		mExplanationBoxModel.RegisterOnSkipButtonPressed(Skip);
		// Subscribes the current value of mOnExplanationAppear, so handlers added to that field
		// later do not reach this view.
		GUIManager.ShowUI<TutorialTextBoxView>(mExplanationBoxModel, NotifyComplete, mTutorialGuiInModal, mContainer).
			Then(view =>{
				mExplanationBoxView = view;
				view.OnOpenComplete += mOnExplanationAppear;
			}).Done();
		// Cleared after the model captured it, so the gift is offered once.
		mResourceToGive = ResourceType.None;
	}

	protected void ShowTouchingHand(TutorialPointingHandModel.TutorialPointingConfig config, System.Action onHandAppearCallback = null)
	{
		TutorialPointingHandModel tph = new TutorialPointingHandModel(config);
		// The hand has an empty close callback; mPointingHandView is set, and onHandAppearCallback
		// runs, only once the view has opened.
		GUIManager.ShowUI<TutorialPointingHandView>(tph, ()=> { }, mTutorialGuiInModal).
			Then(view =>{
				mPointingHandView = view;
				if (onHandAppearCallback != null)
				{
					onHandAppearCallback();
				}
			}).Done();
	}

	/// <summary>
	/// The delayed path defers the hide through DelayedHideTouchingHand. The direct path closes the
	/// last shown view, and mPointingHandView is not cleared afterwards.
	/// </summary>
	protected void HideTouchingHand(bool delayed = false)
	{
		if (delayed)
		{
			CoroutineHelper.StartCoroutine(DelayedHideTouchingHand());
		}
		else if(mPointingHandView != null)
		{
			(mPointingHandView as GUIBaseView).CloseGui();
		}
	}

	/// <summary>
	/// Waits for the end of the frame plus one more yield, then calls the non-delayed hide.
	/// </summary>
	private System.Collections.IEnumerator DelayedHideTouchingHand()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0f);
		HideTouchingHand();
	}

	protected virtual void InitializeValues(TutorialData data)
	{
		if (!string.IsNullOrEmpty(data.Explanation))
		{
			// StringSplitOptions.None keeps empty pieces, so a trailing "[next]" produces an empty
			// last box.
			mDisplayedExplanation = data.Explanation.Split(new string[] { ExplanationSeparator }, StringSplitOptions.None);
		}

		if (NavigationController.CurrentTaskData != null)
		{
			// Otherwise the side stays at the Black default; subclasses may still override it
			// after this call, as VideoAdsTutorial does.
			mExplanationBoxSide = NavigationController.CurrentTaskData.TaskSide;
		}

		mIsPointingHandVisible = data.IsPointingHandVisible;
		mIsFocusHaloVisible = data.IsFocusHaloVisible;
	}

	protected void SetGiftParametersForNextStep(int amount, ResourceType typeToGive)
	{
		// Sets the continue flag without ever clearing it, so every later box also shows the
		// button.
		mIsContinueButtonActive = true;
		mGiftAmount = amount;
		mResourceToGive = typeToGive;
	}

	/// <summary>
	/// Registered as every box's skip handler.
	/// </summary>
	protected virtual void Skip()
	{
		mSkipping = true;
		CompleteStep();
	}

	protected virtual void CompleteStep()
	{
		// When a box is open, closing it reaches NotifyComplete through its ShowUI callback;
		// without a box, NotifyComplete is called directly.
		if (mExplanationBoxView != null)
		{
			mExplanationBoxView.CloseGui();
		}
		else
		{
			NotifyComplete();
		}
	}

	protected virtual void NotifyComplete()
	{
		mPartCompleted++;

		// Example: with three parts, the first box closing makes mPartCompleted 1, and 3 > 1 shows
		// part 1; after the third box, 3 > 3 fails and the tutorial ends.
		if (!mDisplayedExplanation.IsNullOrEmpty() && mDisplayedExplanation.Length > mPartCompleted && !mSkipping)
		{
			ShowExplanationBox();
		}
		else
		{
			// Restores the animations frozen in Play before listeners run.
			EnableAllAnim();
			LogEndEvent();
			mOnCompleted();
		}
	}

	protected void LogStartEvent()
	{
		string key = "Tutorial;Start";
		System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();
		// Uses the runtime subclass name, so start and end events identify the concrete tutorial.
		parameters.Add("Tutorial_Type", this.GetType().ToString());
		FenteRaAnalytics.LogEvent(key, parameters, FenteRa.Analytics.TargetedAnalytics.All);
	}

	protected void LogEndEvent()
	{
		string key = "Tutorial;End";
		System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();
		parameters.Add("Tutorial_Type", this.GetType().ToString());
		FenteRaAnalytics.LogEvent(key, parameters, FenteRa.Analytics.TargetedAnalytics.All);
	}

	//----------- CONVENIENCE FUNCTIONS
	protected void ApplyFocus(GameObject target, bool showOutline = true, bool filterInputs = true, bool showTouchingHand = true, float handAngle = 0f, System.Action callback = null, float arrowAngle = 0f)
	{
		// Remembered so RemoveFocus can undo the outline on the same object.
		mFocusTarget = target;
		System.Action FocusOnTarget = () =>
		{
			if (showOutline)
			{
				SetPulsingOutline(target, true);
			}

			if (filterInputs)
			{
				LockInputManager.FilterInputOnTarget(target);
				LockInputManager.EnableGUIInput(false);
			}
		};

		// FocusOnTarget is appended after any caller callback, so the outline and input filter
		// come after it. Both run when the hand appears, or at once without a hand.
		if (callback != null)
		{
			callback += FocusOnTarget;
		}
		else
		{
			callback = FocusOnTarget;
		}

		if (showTouchingHand)
		{
			TutorialPointingHandModel.TutorialPointingConfig config = new TutorialPointingHandModel.TutorialPointingConfig(
				target.transform.position, true, handAngle, false, true, arrowAngle);
			ShowTouchingHand(config, callback);
		}
		else
		{
			callback();
		}
	}

	protected void RemoveFocus()
	{
		// Does nothing before any ApplyFocus; mFocusTarget is never cleared, so a second call
		// repeats the cleanup.
		if (mFocusTarget == null)
		{
			return;
		}

		HideTouchingHand();
		SetPulsingOutline(mFocusTarget, false);
		LockInputManager.RemoveFilterInputOnTarget();
	}

	private void SetPulsingOutline(GameObject target, bool active)
	{
		// A target without an Animator gets neither the pulsing flag nor a colour change.
		Animator animator = target.GetComponent<Animator>();

		if (animator != null)
		{
			animator.SetBool(PulsingOutlineTrigger, active);
		}
		else
		{
			return;
		}

		UIFX.UISpriteOutline mainSprite = target.GetComponentInChildren<UIFX.UISpriteOutline>();

		// Colour is set only when turning the outline on; turning it off leaves the colour as it
		// was.
		if (mainSprite != null && active)
		{
			mainSprite.m_Color = OutlineColor;
		}
	}

	public static void DisableAllAnim()
	{
		// Acts only in the hidden-object scene: speed 0 pauses each clip and particle systems
		// stop. EnableAllAnim reverses this with speed 1 and Play.
		if(Scenes.CurrentScene == Scenes.HiddenObjectScene)
		{
			AnimatedObjectsInHOScene container = HiddenObjectSceneController.FindAnimatedObjetsInScene();
			if (container != null)
			{
				foreach(Animation anim in container.Animations)
				{
					// A clip is required because its name indexes the animation state.
					if(anim.clip != null)
						anim[anim.clip.name].speed = 0f;
				}
				foreach(ParticleSystem fx in container.fxs)
				{
					fx.Stop();
				}
			}
		}
	}

	public static void EnableAllAnim()
	{
		if(Scenes.CurrentScene == Scenes.HiddenObjectScene)
		{
			AnimatedObjectsInHOScene container = HiddenObjectSceneController.FindAnimatedObjetsInScene();
			if (container != null)
			{
				foreach(Animation anim in container.Animations)
				{
					if(anim.clip != null)
						anim[anim.clip.name].speed = 1f;
				}
				foreach(ParticleSystem fx in container.fxs)
				{
					fx.Play();
				}
			}
		}
	}
}
