using UnityEngine;
using CoreEngine.BundleManager;

public class Button_LoadLevel : MonoBehaviour
{
	public Scenes SceneToLoad = Scenes.None;
    private string WorldMapBundleName = "WorldMap";

	void OnPress(bool isPressed)
    {
        // Always loads the WorldMap bundle with the scene, once per click when the button is
        // released.
        if (isPressed) return;
        NavigationController.LoadScene(SceneToLoad, new string[] { WorldMapBundleName });
    }
}
