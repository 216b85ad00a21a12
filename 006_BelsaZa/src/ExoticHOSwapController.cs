using CoreEngine;
using UnityEngine;

/// <summary>
/// The swap variant of a hidden-object scene: the swap camera (on the object carrying this
/// component, beside the scene's hidden-object camera) renders the scene once into its target
/// texture, which the swap pieces show cut up. The last piece put back ends the game.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ExoticHOSwapController : SceneSingleton<ExoticHOSwapController>
{
	[SerializeField]
	private int mTextureWidth = 1400;

	[SerializeField]
	private int mTextureHeight = 768;

	public static Camera SwapCamera
	{
		get { return HasInstance ? Instance.GetComponent<Camera>() : null; }
	}

	/// <summary>
	/// Points the swap camera at the hidden-object camera's view and gives it its texture; it
	/// renders only when asked.
	/// </summary>
	public static void Initialize()
	{
		Camera swapCamera = SwapCamera;
		Camera hoCamera = HiddenObjectSceneController.HOCamera;
		if (hoCamera != null)
		{
			swapCamera.transform.position = hoCamera.transform.position;
			swapCamera.orthographicSize = hoCamera.orthographicSize;
		}

		if (swapCamera.targetTexture == null)
		{
			swapCamera.targetTexture = new RenderTexture(Instance.mTextureWidth, Instance.mTextureHeight, 0);
		}
		swapCamera.enabled = false;
	}

	/// <summary>
	/// Renders the scene once into the swap texture.
	/// </summary>
	public static void UpdateTexture()
	{
		SwapCamera.Render();
	}

	public static int GetRenderTextureWidth()
	{
		return SwapCamera.targetTexture.width;
	}

	public static int GetRenderTextureHeight()
	{
		return SwapCamera.targetTexture.height;
	}

	/// <summary>
	/// Ends the swap game.
	/// </summary>
	public static void EndGame()
	{
		HiddenObjectSceneController.OnFinishSwap();
	}
}
