/*
 * Walks the player through three presses of fortune wheel buttons by placing a pointing hand on
 * each one. Play shows the first hand and each Step call shows the next, so the sequence is Play
 * followed by two Step calls, with mStep counting which press is being pointed at. Every hand
 * registers a handler on the controller's wheel button click callback that unregisters itself when
 * it runs. The last handler is CloseAndComplete, which either completes the step at once or, when
 * the free second spin flag is set, starts a 12 second coroutine on the view that ends by focusing
 * the view's back button.
 */
using System;
using System.Collections;
using BelsaZa;
using UnityEngine;

public class FortuneWheelTutorial : Tutorial
{
    private IFortuneWheelTutorialSceneController mController;
    private FortuneWheelView mView;

    /// <summary>
    /// 1-based index of the hand about to be shown; ShowHand increments it after each hand, so it
    /// reaches 4 after the third.
    /// </summary>
    private int mStep = 1;
    private const int finalStep = 3;

    private const float HandAppearanceDelay = 12f;
    private Coroutine mDelayedHandCoroutine;

    public FortuneWheelTutorial(TutorialData data, IFortuneWheelTutorialSceneController controller) : base(
        controller.TutorialBoxContainer)
    {
        this.mController = controller;
        InitializeValues(data);
        mTutorialGuiInModal = mController.TutorialGuiInModal;

        mView = UnityEngine.Object.FindObjectOfType<FortuneWheelView>();
    }

    public void Play(GameObject stopButton)
    {
        // Without a FortuneWheelView in the scene the tutorial does nothing, since the hand
        // callback and the delayed coroutine both go through mView.
        if (mView == null)
        {
            return;
        }

        base.Play();

        ShowHand(stopButton);
    }

    public bool Step(GameObject button)
    {
        ShowHand(button);
        return mStep > finalStep;
    }

    private void ShowHand(GameObject button)
    {
        var handConfiguration = new TutorialPointingHandModel.TutorialPointingConfig(button.transform.position);

        ShowTouchingHand(handConfiguration, () => { mView.IsActive = true; });

        // The final hand gets CloseAndComplete and every earlier one gets HideHand, so only the
        // last wheel click ends the step.
        if (mStep == finalStep)
        {
            mController.RegisterToWheelButtonClickedCallback(CloseAndComplete);
        }
        else
        {
            mController.RegisterToWheelButtonClickedCallback(HideHand);
        }

        mStep++;
    }

    private void HideHand()
    {
        mController.UnregisterToWheelButtonClickedCallback(HideHand);
        HideTouchingHand(false);
    }

    private void RemoveFocusAndUnregister()
    {
        mController.UnregisterToWheelButtonClickedCallback(RemoveFocusAndUnregister);
        RemoveFocus();
    }

    private void CloseAndComplete()
    {
        mController.UnregisterToWheelButtonClickedCallback(CloseAndComplete);

        HideTouchingHand(false);

        if (FTUEUtils.FTUEData.FreeSecondWheelSpinGiven.Get())
        {
            mDelayedHandCoroutine = mView.StartCoroutine(DelayedPointReturnButton());
        }
        else
        {
            CompleteStep();
        }
    }

    private void StopDelayedHandCoroutine()
    {
        mController.UnregisterToWheelButtonClickedCallback(StopDelayedHandCoroutine);

        if (mView != null)
        {
            mView.StopCoroutine(mDelayedHandCoroutine);
        }

        CompleteStep();
    }

    private IEnumerator DelayedPointReturnButton()
    {
        // Registered only for the 12 second wait, so a wheel click during it stops this coroutine
        // and completes the step without the back-button focus.
        mController.RegisterToWheelButtonClickedCallback(StopDelayedHandCoroutine);
        yield return new WaitForSeconds(HandAppearanceDelay);
        mController.UnregisterToWheelButtonClickedCallback(StopDelayedHandCoroutine);

        // After the wait, the next wheel click only clears the focus applied below.
        mController.RegisterToWheelButtonClickedCallback(RemoveFocusAndUnregister);

        ApplyFocus(mView.BackButtonForTutorial, true, false, true, 180f, () => { mView.IsActive = true; });
        CompleteStep();
    }
}
