/*
 * Teaches the preview gesture on the scene's first clue. Play locks gameplay input, zoom and
 * panning and opens a halo. When the halo finishes focusing, SetupPreviewIndication outlines the
 * clue's word box, points the hand at it and limits input to it. The scene controller's preview
 * callbacks then hide the hand when the preview starts. When the preview fully appears, they undo
 * every lock, hide the indicators and complete the step. Each callback unregisters itself on its
 * first call.
 */
using BelsaZa;
using Taldavex;
using Taldavex.Promise;
using UnityEngine;

public class PreviewObjectTutorial : Tutorial
{
	private HiddenObjectSceneController mController;

	private HiddenObject mObjectToFind;

	private TutorialHaloView mHaloView;

	public PreviewObjectTutorial(TutorialData data, HiddenObjectSceneController controller)
		: base(controller.TutorialBoxContainer)
	{
		mController = controller;
		InitializeValues(data);
	}

	public override void Play()
	{
		base.Play();
		LockInputManager.DisableGameplayInput();
		// The target is always the first entry of Clues.
		mObjectToFind = mController.Clues[0];
		ShowFocusHalo();
		mController.DisableZoom();
		mController.DisableTranslation();
	}

	private void ShowFocusHalo()
	{
		TutorialHaloModel tutorialHaloModel = new TutorialHaloModel();
		PromiseExtensions.Done(GUIManager.ShowUI<TutorialHaloView>(tutorialHaloModel, delegate
		{
		}).ThenAsync(delegate(TutorialHaloView haloView)
		{
			LockInputManager.DisableGameplayInput();
			mController.ShowPreviewTutorialIndication();
			// Puts the scene view's canvas on FrontLayer while the halo is shown.
			mController.SceneView.GetComponent<Canvas>().sortingLayerName = FrontLayer;
			mHaloView = haloView;
			FocusHaloController.InstantiateHalo(string.Empty);
			FocusHaloController.FocusDoneEvent += SetupPreviewIndication;
			return Deferred<object>.Success(null);
		}));
	}

	private void SetupPreviewIndication()
	{
		FocusHaloController.FocusDoneEvent -= SetupPreviewIndication;
		HoWordBox wordBox = mController.ShowOutlineOnWordBox(mObjectToFind);
		TutorialPointingHandModel.TutorialPointingConfig config = new TutorialPointingHandModel.TutorialPointingConfig(wordBox.transform.position, false, 0f, true, false, 0f);
		// Input is narrowed to the word box only after the hand view reports that it is shown.
		ShowTouchingHand(config, delegate
		{
			LockInputOnWordbox(wordBox);
		});
		HiddenObjectSceneController.RegisterOnPreviewStartAppear(PreviewStartAppear);
		HiddenObjectSceneController.RegisterOnPreviewCompletelyAppear(PreviewCompleted);
	}

	private void LockInputOnWordbox(HoWordBox wordBox)
	{
		mController.SceneView.IsActive = true;
		LockInputManager.EnableGUIInput(false);
		LockInputManager.FilterInputOnTarget(wordBox.gameObject, false);
	}

	public void PreviewStartAppear()
	{
		HideTouchingHand(false);
		HiddenObjectSceneController.UnregisterOnPreviewStartAppear(PreviewStartAppear);
	}

	/// <summary>
	/// Reverses every lock and indicator set up by Play and the halo callback, then completes the
	/// step.
	/// </summary>
	public void PreviewCompleted()
	{
		HiddenObjectSceneController.UnregisterOnPreviewCompletelyAppear(PreviewCompleted);
		FocusHaloController.CloseHalo();
		mHaloView.CloseGui();
		LockInputManager.RemoveFilterInputOnTarget();
		LockInputManager.RemoveFilterOnHiddenObject();
		LockInputManager.EnableGameplayInput();
		mController.HidePreviewTutorialIndication();
		mController.HideOutlineOnWordBox(mObjectToFind);
		mController.EnableZoom();
		mController.EnableTranslation();
		CompleteStep();
	}
}
