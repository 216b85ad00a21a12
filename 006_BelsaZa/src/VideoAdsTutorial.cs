/*
 * Teaches video ads: it opens the lacking-energy popup and waits for the energy market to finish
 * opening. Then it shows a halo and an explanation box whose continue button is focused. Play
 * moves the tutorial box container to y 64, and NotifyComplete restores the saved position.
 * Pressing continue marks the lesson learned, saves, removes the halo and focus, and completes the
 * step.
 */
using UnityEngine;
using System.Collections;
using BelsaZa;
using Taldavex.Promise;

public class VideoAdsTutorial : Tutorial{
	private InvestigationMenuController mController;

	public const string TutorialExplanationLocalId = "video_ads_tutorial";
	private const string HaloLayer = "OverEverythings";
	private const int HaloOrder = 7;
	private TutorialHaloView mHaloView;

	private Vector3 mTutorialBoxContainerOrigine = Vector3.zero;
	public VideoAdsTutorial( TutorialData data, InvestigationMenuController controller) : base(controller.TutorialBoxContainer)
	{
		mController = controller;
		InitializeValues(data);
		mExplanationBoxSide = TaskData.Side.White;
		// A modal box on the White side with a continue button.
		mTutorialGuiInModal = true;

		mIsContinueButtonActive = true;
	}

	public override void Play() 
	{
		RectTransform tutoBoxTransform = mController.TutorialBoxContainer.GetComponent<RectTransform>();
		mTutorialBoxContainerOrigine = tutoBoxTransform.localPosition;
		tutoBoxTransform.localPosition = new Vector3(tutoBoxTransform.localPosition.x, 64, tutoBoxTransform.localPosition.z);
		// base.Play is postponed to ShowFocusHalo, so the start event and first box come only
		// after the market opens.
		CoreEngine.CoroutineHelper.StartCoroutine(Start());
	}

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0f);
		MarketController.RegisterOnOpenCompleted(ResourceType.Energy, OnMarketOpen);
		mController.OpenLackingResourcePopup(ResourceType.Energy, () => {});
		// Added before base.Play builds the box, so ShowExplanationBox subscribes this handler to
		// the view.
		mOnExplanationAppear += OnExplanationAppear;
	}
	private void OnMarketOpen()
	{
		ShowFocusHalo();
		MarketController.UnregisterOnOpenCompleted(ResourceType.Energy, OnMarketOpen);
	}

	private void ShowFocusHalo()
	{
		TutorialHaloModel haloModel = new TutorialHaloModel();
		GUIManager.ShowUI<TutorialHaloView>(haloModel, () => {}, true).
			ThenAsync(haloView => {
				mHaloView = haloView;
				mHaloView.ChangeSortingValues(HaloLayer, HaloOrder);
				base.Play();
				// The model exists only after base.Play, so the continue handler is registered
				// here.
				mExplanationBoxModel.RegisterOnContinueButtonPressed(OnContinueClicked);
				FocusHaloController.InstantiateHalo(string.Empty);
				return Deferred<object>.Success(null);
			}).Done();
	}

	private void OnExplanationAppear()
	{
		// Removed on first call so the focus is applied once.
		mOnExplanationAppear -= OnExplanationAppear;
		ApplyFocus(mExplanationBoxView.ContinueButton, true, true, true, 0f, () => { mExplanationBoxView.IsActive = true; } );
	}

	private void OnContinueClicked()
	{
		FTUEUtils.FTUEData.VideoAdsLearned.Set(true);
		TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
		FocusHaloController.CloseHalo();
		mHaloView.CloseGui();
		RemoveFocus();
		mExplanationBoxModel.UnregisterOnContinueButtonPressed(OnContinueClicked);
		LockInputManager.DisableGUIInput(false);
		CompleteStep();
	}

	protected override void NotifyComplete()
	{
		// The container returns to its saved position after the base processing, even when further
		// parts are still to be shown.
		base.NotifyComplete();

		RectTransform tutoBoxTransform = mController.TutorialBoxContainer.GetComponent<RectTransform> ();
		tutoBoxTransform.localPosition = mTutorialBoxContainerOrigine;
	}
}
