/*
 * Fortune-wheel tutorial scene controller that does nothing: every tutorial and callback method is
 * empty, the box container is null, and the tutorial GUI is reported as modal.
 */
using UnityEngine;
public class EmptySceneController : IFortuneWheelTutorialSceneController
{
    public bool TutorialGuiInModal
    {
        get
        {
            return true;
        }
    }
    public void PlayWheelTutorial(GameObject target) { }
    public GameObject TutorialBoxContainer { get { return null; } }
    public void WheelTutorialStep(GameObject target) { }
    public void OnWheelClicked() { }
    public void RegisterToWheelButtonClickedCallback(System.Action callback) { }
    public void UnregisterToWheelButtonClickedCallback(System.Action callback) { }
}
