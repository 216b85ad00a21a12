/*
 * Puts one background texture on two RawImages, and Configure sets their UV size as image size
 * divided by texture size. Example: a 128-pixel-wide image on a 256-pixel texture gets a UV width
 * of 0.5. Initialize must run before Configure.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExoticThumbnailOverlay : MonoBehaviour
{
	[SerializeField] private RawImage mSquareA;
	[SerializeField] private RawImage mSquareB;

	private Texture mBgTexture;

	public void Initialize(Texture thumbnailBackground)
	{
		mBgTexture = thumbnailBackground;
		mSquareA.texture = mBgTexture;
		mSquareB.texture = mBgTexture;
	}

	[ContextMenu("Configure")]
	public void Configure()
	{
		float w = mBgTexture.width;
		float h = mBgTexture.height;

		Rect rect = new Rect(0f, 0f, mSquareA.rectTransform.rect.width / w, mSquareA.rectTransform.rect.height / h);
		mSquareA.uvRect = rect;
		mSquareB.uvRect = rect;
	}
}
