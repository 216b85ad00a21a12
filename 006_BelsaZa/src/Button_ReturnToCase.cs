using UnityEngine;

/// <summary>
/// Created for scalability and decoupling, this toggle script can songle handle button processes for changing scenes.
/// </summary>
public class Button_ReturnToCase : MonoBehaviour
{
    static private System.Action<bool> ckb; 

    // Callback / Event Invoked When Toggle Button's state changes
    void OnPress(bool isPressed)
    {
        // Acts on release only, and only while enabled and a navigation controller exists.
        if (!isPressed && this.enabled && NavigationController.HasInstance)
        {

            PromiseExtensions.Done(NavigationController.CheckForAutoPlayedFragment().Then(delegate(bool isAutoPlay)
            {
                // When the check reports an auto-played fragment, no scene is loaded here.
                // Otherwise the case scene loads together with the bundle for the current case.
                if (!isAutoPlay)
                {
                    NavigationController.LoadScene(
                        Scenes.CaseScene,
                        new string[] { DexterUtils.CaseUtils.GetBundleNameForCase(NavigationController.CurrentCase) }
                    );
                }
            }
            ));
        }
    }
}
