/*
 * Teaches helper use in a hidden-object scene by pointing at the helper, then at the object it
 * reveals. The tutorial finishes once that object is collected. Play opens the explanation,
 * listens for helper use, optionally reserves a named object as the next hint and shows a hand on
 * the helper. OnPlayerUseHelper moves the hand and input filter to the revealed object and
 * switches to collection callbacks. Until collection sets mIsCompleted, NotifyComplete only
 * forgets a closed box, so closing the explanation early does not end the tutorial.
 */
using System;
using BelsaZa;
using UnityEngine;
using Taldavex.Promise;

public class UseHelperTutorial : Tutorial
{
	private HiddenObjectSceneController mController;
	private bool mIsCompleted;
	private string mObjectName;
	private TutorialHaloView mHaloView;

	public UseHelperTutorial(TutorialData data, HiddenObjectSceneController controller)
		: base(controller.TutorialBoxContainer)
	{
		mController = controller;
		// Must run before Play, which reads mIsFocusHaloVisible.
		InitializeValues(data);
		mObjectName = data.TargetObjectAssetName;
	}

	public override void Play()
	{
		base.Play();
		HiddenObjectSceneController.RegisterOnPlayerUseHelper(OnPlayerUseHelper);

		if (!string.IsNullOrEmpty(mObjectName))
		{
			ReserveHint();
		}

		if (mIsFocusHaloVisible)
		{
			TutorialHaloModel haloModel = new TutorialHaloModel();
			// The hand is created inside the halo's callback, so it appears after the halo.
			GUIManager.ShowUI<TutorialHaloView>(haloModel, () => { }, false, null, true).Then(view =>
			{
				mHaloView = view;
				FocusHaloController.InstantiateHalo("helper");
				Vector3 helperPosition = HiddenObjectSceneController.GetHelperPosition();

				if (!PlatformConfig.IsMobile)
				{
					// Off mobile the hand is shifted by 2.5 on x and 12 on y from the helper.
					helperPosition = new Vector3(helperPosition.x + 2.5f, helperPosition.y + 12f, helperPosition.z);
				}

				TutorialPointingHandModel.TutorialPointingConfig config = new TutorialPointingHandModel.TutorialPointingConfig(helperPosition, true, 180f, false, true);
				ShowTouchingHand(config, LockInputOnHelper);
			}).Done();
		}
		else
		{
			TutorialPointingHandModel.TutorialPointingConfig config = new TutorialPointingHandModel.TutorialPointingConfig(HiddenObjectSceneController.GetHelperPosition(), true, 180f, false, true);
			ShowTouchingHand(config, LockInputOnHelper);
		}
	}

	private void LockInputOnHelper()
	{
		// Runs when the hand appears: the filter moves from hidden objects to the helper's click
		// zone.
		LockInputManager.RemoveFilterOnHiddenObject();
		LockInputManager.FilterInputOnTarget(mController.SceneView.HelperClickZone, false);
		mController.SceneView.StartHelperPulsingOutline();
	}

	private void OnPlayerUseHelper(HiddenObject hiddenObject)
	{
		LockInputManager.RemoveFilterInputOnTarget();
		LockInputManager.LockAllHiddenObjects();
		mController.SceneView.StopHelperPulsingOutline();
		mController.ShowOutlineOnWordBox(hiddenObject);
		HideTouchingHand();
		TutorialPointingHandModel.TutorialPointingConfig config = new TutorialPointingHandModel.TutorialPointingConfig(hiddenObject.transform.position, true);
		// Input is limited to the revealed object only after the new hand has appeared.
		ShowTouchingHand(config,() => { LockInputManager.FilterInputOnHiddenObject(hiddenObject); });
		hiddenObject.TutorialTarget = true;
		HiddenObjectSceneController.ResetCameraZoom(false);
		mController.DisableZoom();
		// Unregistered so helper use is handled once. Collection start then hides the hand and
		// outline, and collection finish completes the tutorial.
		HiddenObjectSceneController.UnregisterOnPlayerUseHelper(OnPlayerUseHelper);
		HiddenObjectSceneController.RegisterToObjectCollectFinishCallback(OnObjectCollected);
		HiddenObjectSceneController.RegisterToObjectCollectedCallback(OnObjectStartCollect);

		if (mExplanationBoxView != null)
		{
			mExplanationBoxView.CloseGui();
		}

		if (mIsFocusHaloVisible)
		{
			FocusHaloController.CloseHalo();
			mHaloView.CloseGui();
		}
	}

	private void OnObjectStartCollect(HiddenObject hiddenObject)
	{
		HiddenObjectSceneController.UnregisterToObjectCollectedCallback(OnObjectStartCollect);
		mController.HideOutlineOnWordBox(hiddenObject);
		HideTouchingHand();
	}

	private void OnObjectCollected(HiddenObject hiddenObject)
	{
		HiddenObjectSceneController.UnregisterToObjectCollectFinishCallback(OnObjectCollected);
		mIsCompleted = true;
		mController.EnableZoom();
		CompleteStep();
	}

	protected override void NotifyComplete()
	{
		if (mIsCompleted)
		{
			base.NotifyComplete();
		}
		else
		{
			// Dropping the reference makes the final CompleteStep call NotifyComplete directly
			// instead of closing a closed view.
			mExplanationBoxView = null;
		}
	}

	private void ReserveHint()
	{
		// Searches only the first pool and compares names case-insensitively. The first match
		// becomes NextHint; no match leaves NextHint unchanged.
		HiddenObjectPool pool = mController.HiddenObjectsPools[0];

		foreach (HiddenObject currentHiddenObject in pool.mHiddenObjects)
		{
			if (currentHiddenObject.name.ToLower() == mObjectName.ToLower())
			{
				mController.NextHint = currentHiddenObject;
				break;
			}
		}
	}
}
