/*
 * Pooled list row for one referral: it shows name and level, picks a background by credit state,
 * and loads a profile picture asynchronously or shows the default image.
 */
using CoreEngine.Loader;
using UnityEngine;
using UnityEngine.UI;

public class ReferralItem : MonoBehaviour
{
	[SerializeField]
	private Image mDefaultPicture;

	[SerializeField]
	private RawImage mPicture;

	[SerializeField]
	private Text mName;

	[SerializeField]
	private Text mLevel;

	[SerializeField]
	private Image mBaseBackground;

	[SerializeField]
	private GameObject mSecondaryBackground;

	private string Name
	{
		set { mName.text = value; }
	}

	private int Level
	{
		set { mLevel.text = value.ToString(); }
	}

	public void Init(BelsaZa.FriendReferralPresenter.ReferralData data, ImageLoader mImageLoader)
	{
		Name = data.Name;
		Level = data.Level;
		SetupType(data.HasGivenCredit);

		// Without a URL only the default picture is shown; otherwise the loader callback gets both
		// the raw image and the default object.
		if (string.IsNullOrEmpty(data.PictureUrl))
		{
			mDefaultPicture.gameObject.SetActive(true);
		}
		else
		{
			mImageLoader.LoadAsync(data.PictureUrl, new SimpleRawImageDownloadCallback(mPicture, mDefaultPicture.gameObject));
		}
	}

	/// <summary>
	/// Restores the default look before the pooled row is reused for other data.
	/// </summary>
	public void Reset()
	{
		mPicture.texture = mDefaultPicture.sprite.texture;
		mPicture.gameObject.SetActive(false);
		mDefaultPicture.gameObject.SetActive(true);
	}

	/// <summary>
	/// A credited referral shows the secondary background instead of the base one.
	/// </summary>
	private void SetupType(bool hasGivenCredit)
	{
		mBaseBackground.enabled = !hasGivenCredit;
		mSecondaryBackground.SetActive(hasGivenCredit);
	}
}
