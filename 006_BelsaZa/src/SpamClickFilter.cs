/*
 * Passes each click it receives to the scene controller's miss-click handler.
 */
using UnityEngine;

public class SpamClickFilter : MonoBehaviour {

    public void OnClick()
    {
        HiddenObjectSceneController.OnMissClick();
    }
}
