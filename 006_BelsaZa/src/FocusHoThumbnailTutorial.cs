/*
 * Tutorial step that guides the player to select the second HO thumbnail on the investigation menu
 * and press its start button. Play registers the start-press handler and thumbnail events, then
 * may fade in a full-screen halo; the base explanation and the energy-learned FTUE flag wait for
 * that fade. Thumbnail events then follow in order: unlock transition, forced selection, input
 * filtered to the thumbnail, then the pointing hand and pulsing outline on the start button.
 * Pressing start removes the filter and completes the tutorial.
 */
using BelsaZa;
using CoreEngine;
using Taldavex.Promise;
using System.Collections;
using UnityEngine;

public class FocusHoThumbnailTutorial : Tutorial
{
    private InvestigationMenuController mController;

    private Thumbnail mHoThumbnail;

    public FocusHoThumbnailTutorial(TutorialData data, InvestigationMenuController controller) : base(controller.TutorialBoxContainer)
    {
        mController = controller;
        InitializeValues(data);
        mExplanationBoxSide = TaskData.Side.Black;
    }

    #region Tutorial Implementation

    public override void Play()
    {
        mController.RegisterOnStartPressed(OnThumbnailPlayButtonPressed);
        RegisterOnHoThumbnailAndGetPositions(mController.GetSecondHoThumbnail());

        if (mIsFocusHaloVisible)
        {
            ShowFocusHalo();
        }
    }

    #endregion Tutorial Implementation

    #region Halo

    private void ShowFocusHalo()
    {
        var haloModel = new TutorialHaloModel();
        // The halo view is shown in the controller's mask container; once it is shown, the crime
        // scene and resources canvases move to the front sorting layer.
        GUIManager.ShowUI<TutorialHaloView>(haloModel, () => { }, false, mController.HaloMaskContainer, true, false, true).
                   ThenAsync<object>((TutorialHaloView haloView) =>
                   {
                       mController.CrimeSceneView.GetComponent<Canvas>().sortingLayerName = FrontLayer;
                       mController.ResourcesView.GetComponent<Canvas>().sortingLayerName = FrontLayer;
                       FocusHaloController.InstantiateHalo(FocusHaloController.TagNone);
                       FocusHaloController.FocusDoneEvent += OnFocusHaloFadeInComplete;
                       return Deferred<object>.Success(null);
                   }).Done();
    }

    private void OnFocusHaloFadeInComplete()
    {
        // Unsubscribes first so a later halo focus does not run this handler again.
        FocusHaloController.FocusDoneEvent -= OnFocusHaloFadeInComplete;
        base.Play();
        FTUEUtils.FTUEData.ResourceEnergyLearned.Set(true);
    }

    #endregion Halo

    #region Register Events

    private void RegisterOnHoThumbnailAndGetPositions(Thumbnail hoThumbnail)
    {
        mHoThumbnail = hoThumbnail;
        // Both events are one-shot: each handler removes itself when it runs.
        mHoThumbnail.OnTransitionComplete += OnThumbnailUnlockComplete;
        mHoThumbnail.OnSelected += OnThumbnailSelection;
    }

    #endregion Register Events

    #region HO Thumbnail

    //First - wait until ho thumbnail is unlocked
    private void OnThumbnailUnlockComplete()
    {
        mHoThumbnail.OnTransitionComplete -= OnThumbnailUnlockComplete;
        CoroutineHelper.StartCoroutine(SelectThumbnail());
    }

    //Second - select thumbnail, wait for selection to complete and then prepare for next explanation
    private IEnumerator SelectThumbnail()
    {
        // Calls SelectThumbnail once per frame until IsSelected is true, then opens input only to
        // the thumbnail.
        while (!mHoThumbnail.IsSelected)
        {
            mHoThumbnail.SelectThumbnail(false);
            yield return null;
        }
        UnlockInputOnCrimeScene();
    }

    private void UnlockInputOnCrimeScene()
    {
        mController.CrimeSceneView.IsActive = true;
        LockInputManager.EnableGUIInput(false);
        LockInputManager.FilterInputOnTarget(mHoThumbnail.gameObject, false);
    }

    //Third - Thumbnail selected - start listen to on transition complete then stop pulsing outline
    private void OnThumbnailSelection(Thumbnail unused)
    {
        mHoThumbnail.OnSelected -= OnThumbnailSelection;
        // Selection starts a second transition, which a different handler picks up; this is why
        // the unlock handler was removed earlier.
        mHoThumbnail.OnTransitionComplete += OnThumbnailSelectionTransitionComplete;
        HideTouchingHand(false);
        mHoThumbnail.StopPulsingOutline();
    }

    // Fourth - Show finger over the button and add outline to it
    private void OnThumbnailSelectionTransitionComplete()
    {
        mHoThumbnail.OnTransitionComplete -= OnThumbnailSelectionTransitionComplete;
        ShowTouchingHand(new TutorialPointingHandModel.TutorialPointingConfig(mHoThumbnail.GetStartButtonPosition(), true, mPointUpAngle, false, true, mArrowPointUpAngle), null);
        mHoThumbnail.SetStartButtonTrigger(PulsingOutlineTrigger);
    }

    #endregion HO Thumbnail

    #region HO Thumbnail Play

    private void OnThumbnailPlayButtonPressed()
    {
        // Unregisters so a later start press does not complete the tutorial again.
        mController.UnregisterOnStartPressed(OnThumbnailPlayButtonPressed);
        HideTouchingHand(false);
        LockInputManager.RemoveFilterInputOnTarget();
        NotifyComplete();
    }

    #endregion HO Thumbnail Play
}
