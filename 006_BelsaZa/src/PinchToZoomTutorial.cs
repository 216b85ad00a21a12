/*
 * Walks the player through a three-part pinch lesson in a hidden-object scene. The player first
 * zooms in to maximum, then collects one named object, then zooms back out to minimum, and each
 * part ends with CompleteStep. Handlers are queued on mOnExplanationAppear so input opens only
 * once the next explanation is on screen, and each handler removes itself when it runs. The
 * camera's ZoomToMaximumEvent and ZoomToMinimumEvent move the lesson on. mShowTouchingHand carries
 * state from the zoom-in part to NotifyComplete, which sets up the pointing hand for the collect
 * part.
 */
using System;
using BelsaZa;
using Taldavex;
using Taldavex.Promise;
using UnityEngine;

public class PinchToZoomTutorial : Tutorial
{
	private HiddenObjectSceneController mController;

	/// <summary>
	/// Model position for the pinching hand, used for both the zoom-in and the zoom-out gesture.
	/// </summary>
	private Vector2 mPinchingHandPosition = new Vector2(-100f, -80f);

	private ITutorialPinchingHandView mPinchingHandView;

	private string mObjectName;

	private HiddenObject mObjectToFind;

	private TutorialHaloView mHaloView;

	/// <summary>
	/// Set only when zoom-in finishes. The next NotifyComplete then runs the collect setup once and
	/// clears the flag.
	/// </summary>
	private bool mShowTouchingHand;

	public PinchToZoomTutorial(TutorialData data, HiddenObjectSceneController controller)
		: base(controller.TutorialBoxContainer)
	{
		mController = controller;
		mObjectName = data.TargetObjectAssetName;
		// The skip button is offered only off mobile. OnZoomInCompleted clears the flag, so the
		// zoom-out part shows no skip button.
		mIsSkipButtonActive = !PlatformConfig.IsMobile;
		mController.DisableTranslation();
		InitializeValues(data);
	}

	public override void Play()
	{
		base.Play();
		// Zoom stays locked until the first explanation appears; AllowZoomOnly then turns it on.
		mController.DisableZoom();
		mOnExplanationAppear += AllowZoomOnly;
		PromiseExtensions.Done(GUIManager.ShowUI<TutorialHaloView>(new TutorialHaloModel(), delegate
		{
		}).ThenAsync(delegate(TutorialHaloView haloView)
		{
			ShowPinchingHand(mPinchingHandPosition, false);
			mHaloView = haloView;
			FocusHaloController.InstantiateHalo(string.Empty);
			return Deferred<object>.Success(null);
		}));
		// Zooming fully in ends the first part. Skip also removes this handler.
		HiddenObjectSceneController.HOCamera.GetComponent<CameraZoom>().ZoomToMaximumEvent += OnZoomInCompleted;
		// Blitz (time attack) mode keeps its objects in the second pool. Otherwise the first pool is searched.
		HiddenObjectPool hiddenObjectPool = ((HiddenObjectSceneController.CurrentGameType != HiddenObjectSceneController.GameType.TimeAttack) ? mController.HiddenObjectsPools[0] : mController.HiddenObjectsPools[1]);
		foreach (HiddenObject mHiddenObject in hiddenObjectPool.mHiddenObjects)
		{
			// Compares GameObject names without regard to case, and the first match wins. If no
			// name matches, mObjectToFind stays null.
			if (mHiddenObject.name.ToLower() == mObjectName.ToLower())
			{
				mObjectToFind = mHiddenObject;
				break;
			}
		}
	}

	/// <summary>
	/// Removes itself from mOnExplanationAppear, so it runs once per subscription. It locks every
	/// hidden object so taps cannot collect, keeps panning off and lets the player only zoom.
	/// </summary>
	private void AllowZoomOnly()
	{
		mOnExplanationAppear -= AllowZoomOnly;
		LockInputManager.LockAllHiddenObjects();
		LockInputManager.DisableGUIInput(false);
		mController.DisableTranslation();
		mController.EnableZoom();
		if (mIsSkipButtonActive)
		{
			mExplanationBoxView.IsActive = true;
		}
	}

	/// <summary>
	/// The view opens asynchronously. mPinchingHandView is set only once it is ready, so
	/// HidePinchingHand does nothing before then.
	/// </summary>
	private void ShowPinchingHand(Vector2 position, bool zoomOut)
	{
		TutorialPinchingHandModel tutorialPinchingHandModel = new TutorialPinchingHandModel(position, zoomOut);
		PromiseExtensions.Done(GUIManager.ShowUI<TutorialPinchingHandView>(tutorialPinchingHandModel, delegate
		{
		}).Then(delegate(TutorialPinchingHandView view)
		{
			mPinchingHandView = view;
		}));
	}

	private void HidePinchingHand()
	{
		if (mPinchingHandView != null)
		{
			(mPinchingHandView as GUIBaseView).CloseGui();
		}
	}

	/// <summary>
	/// Ends the zoom-in part. It clears the hand and halo, queues AllowInputOnObject for the next
	/// explanation and flags the touching-hand setup for NotifyComplete.
	/// </summary>
	private void OnZoomInCompleted()
	{
		HiddenObjectSceneController.HOCamera.GetComponent<CameraZoom>().ZoomToMaximumEvent -= OnZoomInCompleted;
		HidePinchingHand();
		FocusHaloController.CloseHalo();
		mHaloView.CloseGui();
		mOnExplanationAppear += AllowInputOnObject;
		mShowTouchingHand = true;
		mIsSkipButtonActive = false;
		CompleteStep();
		// Zoom is locked while the object is collected; RegisterOnZoomOutCompleted turns it back
		// on.
		mController.DisableZoom();
	}

	/// <summary>
	/// Reopens gameplay input but filters it to the target object.
	/// </summary>
	private void AllowInputOnObject()
	{
		mOnExplanationAppear -= AllowInputOnObject;
		LockInputManager.EnableGameplayInput();
		LockInputManager.FilterInputOnHiddenObject(mObjectToFind);
	}

	/// <summary>
	/// Runs when collection starts. It removes the pointing hand and the word-box outline before
	/// the pickup finishes.
	/// </summary>
	private void OnObjectStartCollect(HiddenObject hiddenObject)
	{
		HiddenObjectSceneController.UnregisterToObjectCollectedCallback(OnObjectStartCollect);
		HideTouchingHand(true);
		mController.HideOutlineOnWordBox(mObjectToFind);
	}

	/// <summary>
	/// Runs when collection finishes and starts the zoom-out part. RegisterOnZoomOutCompleted and
	/// AllowZoomOnly both wait for the next explanation, so zoom returns with hidden objects locked
	/// again.
	/// </summary>
	private void ObjectPickup(HiddenObject ho)
	{
		mOnExplanationAppear += RegisterOnZoomOutCompleted;
		HiddenObjectSceneController.UnregisterToObjectCollectFinishCallback(ObjectPickup);
		mOnExplanationAppear += AllowZoomOnly;
		CompleteStep();
		PromiseExtensions.Done(GUIManager.ShowUI<TutorialHaloView>(new TutorialHaloModel(), delegate
		{
		}).ThenAsync(delegate(TutorialHaloView haloView)
		{
			// true selects the zoom-out gesture this time.
			ShowPinchingHand(mPinchingHandPosition, true);
			mHaloView = haloView;
			FocusHaloController.InstantiateHalo(string.Empty);
			return Deferred<object>.Success(null);
		}));
	}

	private void RegisterOnZoomOutCompleted()
	{
		mOnExplanationAppear -= RegisterOnZoomOutCompleted;
		mController.EnableZoom();
		HiddenObjectSceneController.HOCamera.GetComponent<CameraZoom>().ZoomToMinimumEvent += OnZoomOutCompleted;
	}

	/// <summary>
	/// Final part: it restores panning, which has been off since the constructor, and completes the
	/// last step.
	/// </summary>
	private void OnZoomOutCompleted()
	{
		HiddenObjectSceneController.HOCamera.GetComponent<CameraZoom>().ZoomToMinimumEvent -= OnZoomOutCompleted;
		HidePinchingHand();
		FocusHaloController.CloseHalo();
		if (mHaloView != null)
		{
			mHaloView.CloseGui();
		}
		mController.EnableTranslation();
		CompleteStep();
	}

	/// <summary>
	/// Removes the zoom-in hook and restores both zoom and panning before the base skip runs.
	/// </summary>
	protected override void Skip()
	{
		HiddenObjectSceneController.HOCamera.GetComponent<CameraZoom>().ZoomToMaximumEvent -= OnZoomInCompleted;
		FocusHaloController.CloseHalo();
		if (mHaloView != null)
		{
			mHaloView.CloseGui();
		}
		mController.EnableTranslation();
		mController.EnableZoom();
		HidePinchingHand();
		base.Skip();
	}

	protected override void NotifyComplete()
	{
		base.NotifyComplete();
		if (mShowTouchingHand)
		{
			mShowTouchingHand = false;
			HiddenObjectSceneController.RegisterToObjectCollectFinishCallback(ObjectPickup);
			HiddenObjectSceneController.RegisterToObjectCollectedCallback(OnObjectStartCollect);
			// Projects the object to screen space with the scene camera, then back into world
			// space with the UI camera. This places the hand, drawn on the UI, over the object.
			Vector3 screenPosition = HiddenObjectSceneController.HOCamera.WorldToScreenPoint(mObjectToFind.transform.position);
			Vector3 handPosition = HiddenObjectSceneController.UICamera.ScreenToWorldPoint(screenPosition);
			ShowTouchingHand(new TutorialPointingHandModel.TutorialPointingConfig(handPosition, true, 0f, false, true, mArrowPointUpAngle), null);
			mObjectToFind.TutorialTarget = true;
			mController.ShowOutlineOnWordBox(mObjectToFind);
		}
	}
}
