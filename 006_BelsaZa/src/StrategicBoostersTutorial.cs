/*
 * Runs the booster-selection lesson on the launch screen and picks one of three paths from FTUE
 * flags. If FTUE is off or random pick is learned, it completes at once. If strategic is learned
 * but tactical is not, it only frees and pulses the booster. Otherwise it moves the text box,
 * shows a halo and a first-time resource and gives the gift on Continue. It then points at a
 * booster and waits for the player to select it. When tactical is learned as well, a Launch click
 * ends the random-pick lesson and takes back the faked cash.
 */
using BelsaZa;
using Taldavex;
using Taldavex.Promise;
using UnityEngine;
using UnityEngine.UI;

public class StrategicBoostersTutorial : Tutorial
{
	private HoLaunchController mController;

	private BoosterResource mBooster;

	private TutorialHaloView mHaloView;

	/// <summary>
	/// The text box is moved to these values during the lesson, and the saved previous values are
	/// restored on completion.
	/// </summary>
	private Vector2 mModifiedTextBoxAnchor;

	private Vector2 mModifiedTextBoxPosition;

	private Vector2 mPreviousTextBoxAnchor;

	private Vector2 mPreviousTextBoxPosition;

	/// <summary>
	/// Stays None unless the cash path in InitializeValues sets it.
	/// </summary>
	private ResourceType mTranslatedResource = ResourceType.None;

	public StrategicBoostersTutorial(TutorialData data, HoLaunchController controller)
		: base(controller.TutorialBoxContainer)
	{
		mController = controller;
		InitializeValues(data);
	}

	protected override void InitializeValues(TutorialData data)
	{
		base.InitializeValues(data);
		mModifiedTextBoxAnchor = new Vector2(0.5f, 0.5f);
		mModifiedTextBoxPosition = new Vector2(201f, -129f);
		mController.ResourcesView.GetComponent<Canvas>().sortingLayerName = "GUI";
		// If tactical is not learned, this picks the cash gift and booster 2. If it is learned, it
		// picks booster 3 and runs BoosterSelectionStep right away, before Play, so the booster is
		// freed and FocusOnBooster is queued early.
		if (!FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
		{
			mOnExplanationAppear += NewResourceExplanationDisplayed;
			SetContextDependantValues(ResourceType.Cash, SwrveConfig.Get<EconomyConfig>().TutorialCashGift, 2, mExplanationBoxSide);
		}
		else
		{
			mBooster = mController.BoosterSelectionView.GetBooster(3).GetComponent<BoosterResource>();
			BoosterSelectionStep();
		}
	}

	private void SetContextDependantValues(ResourceType giftType, int giftAmount, int boosterIndex, TaskData.Side side)
	{
		mExplanationBoxSide = side;
		SetGiftParametersForNextStep(giftAmount, giftType);
		mTranslatedResource = giftType;
		mBooster = mController.BoosterSelectionView.GetBooster(boosterIndex).GetComponent<BoosterResource>();
	}

	public override void Play()
	{
		if (!FTUEUtils.IsFtueActivated || FTUEUtils.FTUEData.RandomPickBoosterLearned.Get())
		{
			mOnCompleted();
			return;
		}
		// Strategic is learned but tactical is not: there is no dialogue, the booster is freed and
		// pulsed, and the lesson finishes.
		if (FTUEUtils.FTUEData.StrategicBoosterLearned.Get() && !FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
		{
			mBooster.SetFreeAndForbidDeselection();
			mBooster.GetComponent<ToggleButton>().Unchecked.GetComponent<Animator>().SetBool(PulsingOutlineTrigger, true);
			mOnCompleted();
			return;
		}
		// Reached only when strategic is not learned or tactical is learned. The handler added to
		// mOnCompleted restores the text box.
		if (!FTUEUtils.FTUEData.StrategicBoosterLearned.Get() || FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
		{
			RectTransform textBoxRect = mController.TutorialBoxContainer.GetComponent<RectTransform>();
			mPreviousTextBoxAnchor = textBoxRect.anchorMin;
			mPreviousTextBoxPosition = textBoxRect.anchoredPosition;
			SetTextBoxPositioning(mModifiedTextBoxAnchor, mModifiedTextBoxPosition);
			mOnCompleted += delegate
			{
				SetTextBoxPositioning(mPreviousTextBoxAnchor, mPreviousTextBoxPosition);
			};
		}
		mController.BoosterSelectionView.SetPanelActive(true);
		base.Play();
		mController.PlayTutorialAnimationOnBooster();
		if (!FTUEUtils.FTUEData.StrategicBoosterLearned.Get() || FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
		{
			ShowFocusHalo();
			mExplanationBoxModel.RegisterOnContinueButtonPressed(OnContinueClicked);
			mController.ResourcesView.ShowResourceForTheFirstTime(mTranslatedResource);
		}
	}

	private void NewResourceExplanationDisplayed()
	{
		// Focuses the Continue button so it is the target of the new-resource explanation.
		ApplyFocus(mExplanationBoxView.ContinueButton, true, true, true, 0f, null, 180f);
	}

	private void ShowFocusHalo()
	{
		TutorialHaloModel tutorialHaloModel = new TutorialHaloModel();
		PromiseExtensions.Done(GUIManager.ShowUI<TutorialHaloView>(tutorialHaloModel, delegate
		{
		}, false, mController.HaloMaskDock).ThenAsync(delegate(TutorialHaloView haloView)
		{
			mController.BoosterSelectionView.GetComponent<Canvas>().sortingLayerName = FrontLayer;
			mHaloView = haloView;
			FocusHaloController.InstantiateHalo(string.Empty);
			return Deferred<object>.Success(null);
		}));
	}

	/// <summary>
	/// Gives the gift with BoosterSelectionStep as the callback. When strategic is already learned,
	/// the displayed cash is raised by mGiftAmount, and EndRandomPickBoosterTutorial later
	/// subtracts the same amount. For example, a gift of 100 shows 100 extra until Launch is
	/// clicked.
	/// </summary>
	private void OnContinueClicked()
	{
		bool isStrategicBoosterTutorial = FTUEUtils.FTUEData.StrategicBoosterLearned.Get();
		RemoveFocus();
		mOnExplanationAppear -= NewResourceExplanationDisplayed;
		mExplanationBoxModel.UnregisterOnContinueButtonPressed(OnContinueClicked);
		UIEventManager.LogEvent(mExplanationBoxView.GetResourceIconGameObject(), Vector2.zero);
		mController.GiveResource(mTranslatedResource, mGiftAmount, BoosterSelectionStep, isStrategicBoosterTutorial);
		if (isStrategicBoosterTutorial)
		{
			mController.ResourcesView.CashFakedValue += mGiftAmount;
		}
		LockInputManager.RemoveFilterInputOnTarget();
		LockInputManager.DisableGUIInput(false);
	}

	/// <summary>
	/// On the first-time path strategic is not yet learned, so this completes the current step;
	/// otherwise it only checks booster activation. In both cases the next explanation points at
	/// the booster, which is made free and cannot be deselected.
	/// </summary>
	private void BoosterSelectionStep()
	{
		if (FTUEUtils.FTUEData.StrategicBoosterLearned.Get())
		{
			mController.BoosterSelectionView.CheckBoosterActivation();
		}
		else
		{
			CompleteStep();
		}
		mIsContinueButtonActive = false;
		mOnExplanationAppear += FocusOnBooster;
		mBooster.SetFreeAndForbidDeselection();
		mBooster.OnSelection += OnBoosterSelection;
	}

	private void FocusOnBooster()
	{
		mOnExplanationAppear -= FocusOnBooster;
		TutorialPointingHandModel.TutorialPointingConfig config = new TutorialPointingHandModel.TutorialPointingConfig(mBooster.transform.position, true, 0f, false, true, -90f);
		ShowTouchingHand(config, delegate
		{
			// The booster is filtered for input and pulsed only after the hand is shown.
			LockInputManager.FilterInputOnTarget(mBooster.gameObject, false);
			LockInputManager.EnableGUIInput(false);
			mBooster.GetComponent<ToggleButton>().Unchecked.GetComponent<Animator>().SetBool(PulsingOutlineTrigger, true);
		});
	}

	/// <summary>
	/// Selecting the booster ends the step. The Launch listener is added only when tactical is
	/// learned, which is the random-pick path.
	/// </summary>
	private void OnBoosterSelection()
	{
		mBooster.OnSelection -= OnBoosterSelection;
		RemoveFocusFromBooster();
		CompleteStep();
		if (FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
		{
			mController.LaunchView.LaunchButton.GetComponent<Button>().onClick.AddListener(EndRandomPickBoosterTutorial);
		}
	}

	/// <summary>
	/// Also records the strategic and cash lessons as learned, so the next Play takes an earlier
	/// branch.
	/// </summary>
	private void RemoveFocusFromBooster()
	{
		mController.StopTutorialAnimationOnBooster();
		FocusHaloController.CloseHalo();
		GUIManager.CloseCompleted(mHaloView);
		HideTouchingHand(false);
		LockInputManager.RemoveFilterInputOnTarget();
		FTUEUtils.FTUEData.StrategicBoosterLearned.Set(true);
		FTUEUtils.FTUEData.ResourceCashLearned.Set(true);
	}

	/// <summary>
	/// Runs when Launch is clicked. It forces random tactical picks, marks random pick learned so
	/// Play completes at once next time, and removes the cash added in OnContinueClicked.
	/// </summary>
	private void EndRandomPickBoosterTutorial()
	{
		TacticBoosterActivator.ForceRandomForTutorial = true;
		FTUEUtils.FTUEData.RandomPickBoosterLearned.Set(true);
		mController.ResourcesView.CashFakedValue -= mGiftAmount;
	}

	/// <summary>
	/// Setting the min and max anchors to one point makes anchoredPosition a plain offset from that
	/// point, with no stretching.
	/// </summary>
	private void SetTextBoxPositioning(Vector2 anchor, Vector2 position)
	{
		RectTransform textBoxRect = mController.TutorialBoxContainer.GetComponent<RectTransform>();
		textBoxRect.anchorMin = anchor;
		textBoxRect.anchorMax = anchor;
		textBoxRect.anchoredPosition = position;
	}
}
