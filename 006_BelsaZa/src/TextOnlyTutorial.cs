/*
 * Shows one explanation that the player dismisses with Continue. In hidden-object scenes and the
 * investigation menu, it adds a halo, a pulsing Continue button and a pointing hand, and limits
 * input to that button. It tears all of that down before CompleteStep. For any other controller,
 * Continue completes the step directly.
 */
using System;
using BelsaZa;
using Taldavex;
using Taldavex.Promise;
using UnityEngine;

public class TextOnlyTutorial : Tutorial
{
	private ITutorialSceneController mController;

	private TutorialHaloView mHaloView;

	public TextOnlyTutorial(TutorialData data, ITutorialSceneController controller)
		: base(controller.TutorialBoxContainer)
	{
		mController = controller;
		InitializeValues(data);
	}

	protected override void InitializeValues(TutorialData data)
	{
		// Continue is the only way this tutorial completes, so it must be shown.
		mIsContinueButtonActive = true;
		base.InitializeValues(data);
	}

	public override void Play()
	{
		base.Play();
		if (mController is HiddenObjectSceneController || mController is InvestigationMenuController)
		{
			mOnExplanationAppear += LockInputOnButton;
			ShowFocusHalo();
		}
		else
		{
			mExplanationBoxModel.RegisterOnContinueButtonPressed(CompleteStep);
		}
	}

	private void ShowFocusHalo()
	{
		TutorialHaloModel tutorialHaloModel = new TutorialHaloModel();
		PromiseExtensions.Done(GUIManager.ShowUI<TutorialHaloView>(tutorialHaloModel, delegate
		{
		}).ThenAsync(delegate(TutorialHaloView haloView)
		{
			if (mIsFocusHaloVisible)
			{
				TodoView todoView = UnityEngine.Object.FindObjectOfType<TodoView>();
				if (todoView != null)
				{
					todoView.GetComponent<Canvas>().sortingLayerName = FrontLayer;
				}
			}
			mHaloView = haloView;
			FocusHaloController.InstantiateHalo(string.Empty);
			return Deferred<object>.Success(null);
		}));
	}

	private void LockInputOnButton()
	{
		TutorialPointingHandModel.TutorialPointingConfig config = new TutorialPointingHandModel.TutorialPointingConfig(mExplanationBoxView.ContinueButton.transform.position, true, mPointUpAngle, false, true, mArrowPointUpAngle);
		ShowTouchingHand(config, delegate
		{
			LockInputManager.FilterInputOnTarget(mExplanationBoxView.ContinueButton, true);
			// The Continue handler is registered only once the hand is shown and input is
			// filtered.
			mExplanationBoxModel.RegisterOnContinueButtonPressed(CloseHaloAndComplete);
		});
		mExplanationBoxView.ContinueButton.GetComponent<Animator>().SetTrigger(PulsingOutlineTrigger);
	}

	private void CloseHaloAndComplete()
	{
		// Returns the button to Normal and clears any pending pulse trigger so it cannot fire
		// later.
		mExplanationBoxView.ContinueButton.GetComponent<Animator>().SetTrigger("Normal");
		mExplanationBoxView.ContinueButton.GetComponent<Animator>().ResetTrigger(PulsingOutlineTrigger);
		LockInputManager.RemoveFilterInputOnTarget();
		HideTouchingHand(false);
		FocusHaloController.CloseHalo();
		mHaloView.CloseGui();
		CompleteStep();
	}
}
