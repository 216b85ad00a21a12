/*
 * Image loader callback that puts a downloaded texture into either a RawImage or an Image and can
 * swap a placeholder object. OnPrepare shows the placeholder. OnSuccess hides it and shows the
 * target only when both are set, then assigns the texture.
 */
using CoreEngine.Loader;
using UnityEngine;
using UnityEngine.UI;

public class SimpleRawImageDownloadCallback : AbstractImageLoaderCallback
{
	private RawImage mImage;
	private Image mNotRawImage;
	private GameObject mDefault;

	public SimpleRawImageDownloadCallback(RawImage image) : this(image, null) {}
	public SimpleRawImageDownloadCallback(RawImage image, GameObject defaultImage)
	{
		this.mImage = image;
		this.mDefault = defaultImage;
	}

	public SimpleRawImageDownloadCallback(Image image, GameObject defaultImage)
	{
		this.mNotRawImage = image;
		this.mDefault = defaultImage;
	}

	public override void OnPrepare(string url)
	{
		if(mDefault != null)
			mDefault.SetActive(true);
	}

	public override void OnSuccess(string url, Texture2D texture)
	{
		if(mDefault != null && mImage != null)
		{
			mDefault.SetActive(false);
			mImage.gameObject.SetActive(true);
		}
		else if(mDefault != null && mNotRawImage != null)
		{
			mDefault.SetActive(false);
			mNotRawImage.gameObject.SetActive(true);
		}

		// An Image target needs a Sprite, so the texture is converted with CreateSprite.
		if (mImage != null)
			mImage.texture = texture;
		else if (mNotRawImage != null)
			mNotRawImage.sprite = texture.CreateSprite ();
	}

	/// <summary>
	/// Only logs the error, so a placeholder shown in OnPrepare stays visible.
	/// </summary>
	public override void OnFailure(string url, string error)
	{
		Debug.LogError(error);
	}
}
