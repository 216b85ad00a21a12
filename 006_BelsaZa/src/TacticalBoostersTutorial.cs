/*
 * Introduces tactical boosters in the hidden-object scene once; if the lesson is already learned,
 * Play completes at once. Otherwise Play shows the tactical booster panel and a halo. When the
 * halo finishes focusing, one Multiplier is added to the inventory, and button index 2 is focused
 * and pointed at. Clicking that button completes the step. NotifyComplete then marks the lesson
 * learned and removes the listener, hand, halo, input filter and pulse.
 */
using BelsaZa;
using Taldavex;
using Taldavex.Promise;
using UnityEngine;
using UnityEngine.UI;

public class TacticalBoostersTutorial : Tutorial
{
	private HiddenObjectSceneController mController;

	private TutorialHaloView mHaloView;

	private Button mBooster;

	public TacticalBoostersTutorial(TutorialData data, HiddenObjectSceneController controller)
		: base(controller.TutorialBoxContainer)
	{
		mController = controller;
		InitializeValues(data);
	}

	protected override void InitializeValues(TutorialData data)
	{
		base.InitializeValues(data);
	}

	public override void Play()
	{
		if (FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
		{
			mOnCompleted();
			return;
		}
		base.Play();
		mController.SceneView.DisplayTacticalBooster(true);
		ShowFocusHalo();
	}

	private void ShowFocusHalo()
	{
		TutorialHaloModel tutorialHaloModel = new TutorialHaloModel();
		PromiseExtensions.Done(GUIManager.ShowUI<TutorialHaloView>(tutorialHaloModel, delegate
		{
		}).ThenAsync(delegate(TutorialHaloView haloView)
		{
			// overrideSorting lets this nested canvas use its own sorting layer instead of its
			// parent's, so the FrontLayer assignment takes effect.
			mController.SceneView.TacticalBoosterView.GetComponent<Canvas>().overrideSorting = true;
			mController.SceneView.TacticalBoosterView.GetComponent<Canvas>().sortingLayerName = FrontLayer;
			mHaloView = haloView;
			FocusHaloController.InstantiateHalo(string.Empty);
			FocusHaloController.FocusDoneEvent += SetupBoosterFocus;
			return Deferred<object>.Success(null);
		}));
	}

	private void SetupBoosterFocus()
	{
		FocusHaloController.FocusDoneEvent -= SetupBoosterFocus;
		mBooster = mController.SceneView.TacticalBoosterView.GetTacticalBoosterButton(2);
		mBooster.onClick.AddListener(CompleteStep);
		// Adds one Multiplier to the inventory before the button is focused.
		TacticalBooster.AddOneBoosterToInventory(SaveData.BoosterInventory.TacticalBoosterType.Multiplier, false);
		ApplyFocus(mBooster.gameObject, true, true, false, 0f, null, 0f);
		Vector3 position = mBooster.gameObject.transform.position;
		// The hand sits 20 units below the button's position.
		Vector2 handPosition = new Vector2(position.x, position.y - 20f);
		ShowTouchingHand(new TutorialPointingHandModel.TutorialPointingConfig(handPosition, true, mPointUpAngle, false, true, mArrowPointUpAngle), null);
	}

	protected override void NotifyComplete()
	{
		base.NotifyComplete();
		FTUEUtils.FTUEData.TacticalBoosterLearned.Set(true);
		HideTouchingHand(false);
		// mBooster is assigned only in SetupBoosterFocus, so this requires that method to have
		// run.
		mBooster.onClick.RemoveListener(CompleteStep);
		FocusHaloController.CloseHalo();
		GUIManager.CloseCompleted(mHaloView);
		LockInputManager.RemoveFilterInputOnTarget();
		mBooster.GetComponent<Animator>().SetBool(PulsingOutlineTrigger, false);
	}
}
