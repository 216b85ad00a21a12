/*
 * Tutorial step that focuses the world map's first case marker and waits for it to be clicked.
 * Play locks map panning, then a full-screen halo fades in with the marker's canvas raised to the
 * front sorting layer. After the fade, a pointing hand appears. Once it has, the explanation plays
 * and input is filtered to the marker when the explanation appears. Any selection change on the
 * marker then closes everything and completes the step.
 */
using BelsaZa;
using Taldavex.Promise;
using UnityEngine;

public class FocusWorldmapMarkerTutorial : Tutorial
{
    private WorldMapController mController;
    private WorldmapMarkerView mMarker;
    private Canvas mMarkerCanvas;
    private string mOldSortingLayer = string.Empty;
    private TutorialHaloView mHaloView;

    public FocusWorldmapMarkerTutorial(TutorialData data, WorldMapController controller) : base(controller.TutorialBoxContainer)
    {
        mController = controller;
        InitializeValues(data);
        mExplanationBoxSide = TaskData.Side.Black;
    }

    #region Tutorial Implementation

    public override void Play()
    {
        mController.LockBackgroundMovement();
        mMarker = mController.FirstCaseMarker;
        ShowFocusHalo();
    }

    #endregion Tutorial Implementation

    #region Halo

    private void ShowFocusHalo()
    {
        var haloModel = new TutorialHaloModel();
        GUIManager.ShowUI<TutorialHaloView>(haloModel, () => { }, false, mController.HaloMaskContainer, true, false, true).
                   ThenAsync<object>((TutorialHaloView haloView) =>
                   {
                       mHaloView = haloView;
                       mMarkerCanvas = mMarker.GetComponent<Canvas>();
                       // Saved so the marker's original sorting layer can be restored when it is
                       // clicked.
                       mOldSortingLayer = mMarkerCanvas.sortingLayerName;
                       mMarkerCanvas.sortingLayerName = FrontLayer;
                       FocusHaloController.InstantiateHalo(FocusHaloController.TagNone);
                       FocusHaloController.FocusDoneEvent += OnFocusHaloFadeInComplete;
                       return Deferred<object>.Success(null);
                   }).Done();
    }

    private void OnFocusHaloFadeInComplete()
    {
        FocusHaloController.FocusDoneEvent -= OnFocusHaloFadeInComplete;
        var targetToFollow = mMarker.GetComponent<TargetToFollow>();
        // Points at the TargetToFollow target when the marker has one, otherwise at the marker
        // itself.
        if (targetToFollow != null && targetToFollow.Target != null)
        {
            ShowTouchingHand(new TutorialPointingHandModel.TutorialPointingConfig(targetToFollow.Target.transform.position, false, 0f, false, true, 0f), () => OnPointingHandAppear());
        }
        else
        {
            ShowTouchingHand(new TutorialPointingHandModel.TutorialPointingConfig(mMarker.transform.position, false, 0f, false, true, 0f), () => OnPointingHandAppear());
        }
    }

    #endregion Halo

    //Wait for pointing hand to appear in order to filter input on the marked
    private void OnPointingHandAppear()
    {
        mOnExplanationAppear += FilterInput;
        mController.FirstCaseMarkerModel.SelectedChangedEvent += OnMarkerClicked;
        base.Play();
    }

    private void FilterInput()
    {
        // One-shot: removes itself so later explanations do not apply the filter again.
        mOnExplanationAppear -= FilterInput;
        LockInputManager.EnableGUIInput(false);
        LockInputManager.FilterInputOnTarget(mMarker.gameObject.GetComponent<RectTransform>(), false);
    }

    //Once marker has been clicked - close halo, close pointing hand, end step
    private void OnMarkerClicked(bool selected)
    {
        // Runs on any selection change, whatever value is passed; it restores the layer, removes
        // the hand, halo and input filter, then completes the step.
        mController.FirstCaseMarkerModel.SelectedChangedEvent -= OnMarkerClicked;
        mMarkerCanvas.sortingLayerName = mOldSortingLayer;
        HideTouchingHand(false);
        // Fades out, because the halo was opened with the empty tag.
        FocusHaloController.CloseHalo();
        mHaloView.CloseGui();
        LockInputManager.RemoveFilterInputOnTarget();
        CompleteStep();
    }
}
