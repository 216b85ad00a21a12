/*
 * Switches a share prompt between its shared and no-share forms. Start picks the shared text only
 * when the player is logged in to SocialNetwork.Facebook and FTUE is complete. Otherwise, and on
 * ForceDeactivation, it shows the no-share text, hides the listed objects and moves the listed
 * RectTransforms.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using CoreEngine;
using CoreEngine.Social;

public class ShareDeactivator : MonoBehaviour
{
	[Serializable]
	public class ObjectTranslate
	{
		public RectTransform mObjectToTranslate;
		public Vector2 mPosition = Vector2.zero;

		/// <summary>
		/// Sets an absolute anchored position, not an offset, so calling it repeatedly gives the
		/// same result.
		/// </summary>
		public void Translate()
		{
			mObjectToTranslate.anchoredPosition = mPosition;
		}
	}

	[SerializeField]
	private Text mText;

	[SerializeField]
	private string mShareLocalID = string.Empty;

	[SerializeField]
	private string mNoShareLocalID = string.Empty;

	[SerializeField]
	private GameObject[] mToDeactivate;

	[SerializeField]
	private ObjectTranslate[] mObjectsToTranslate;

	private bool mDeactivated = false;

	public void Start()
	{
		// ForceDeactivation sets this flag, so if it runs before Start, Start keeps the no-share
		// state instead of overwriting the text.
		if (mDeactivated)
		{
			return;
		}

		if (SocialController.IsLoggedIn(SocialNetwork.Facebook) && FTUEUtils.FTUEData.FTUECompleted.Get())
		{
			SetLocal(true);
		}
		else
		{
			SetNoShare();
		}
	}

	private void SetNoShare()
	{
		SetLocal(false);

		DeactivateGameObjects();

		TranslateObjects();
	}

	private void SetLocal(bool shared)
	{
		// A missing label only skips the text; hiding and moving objects still happen.
		if (mText == null)
		{
			return;
		}

		if (shared)
		{
			mText.text = LocalizationManager.GetLocal(mShareLocalID);
		}
		else
		{
			mText.text = LocalizationManager.GetLocal(mNoShareLocalID);
		}
	}

	private void DeactivateGameObjects()
	{
		for (int i = 0; i < mToDeactivate.Length; i++)
		{
			mToDeactivate[i].SetActive(false);
		}
	}

	private void TranslateObjects()
	{
		for (int i = 0; i < mObjectsToTranslate.Length; i++)
		{
			mObjectsToTranslate[i].Translate();
		}
	}

	public void ForceDeactivation()
	{
		mDeactivated = true;

		SetNoShare();
	}
}
