/*
 * Fortune wheel tutorial controller that extends ITutorialSceneController. It plays or steps the
 * wheel tutorial on a target GameObject, exposes whether the tutorial GUI is modal, and lets
 * listeners register for wheel clicks.
 */
using System;
using UnityEngine;

public interface IFortuneWheelTutorialSceneController : ITutorialSceneController
{
	bool TutorialGuiInModal
	{
		get;
	}

	void PlayWheelTutorial(GameObject target);

	void WheelTutorialStep(GameObject target);

	void OnWheelClicked();

	void RegisterToWheelButtonClickedCallback(Action callback);

	void UnregisterToWheelButtonClickedCallback(Action callback);
}
