/*
 * Drives a UI Image's fill amount and, when enabled, appends a progress suffix to a localized base
 * text read once in Awake. Callers pass either a 0–1 fraction or a byte count pair.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CoreEngine;

/// <summary>
/// Simple representation of a progress bar by setting image fill amounts and optional text percentage.
/// </summary>
public class SimpleProgressBar : MonoBehaviour
{	
	[SerializeField]
	private Image mProgressSprite;
	
	[SerializeField]
	private Text mProgressText;

	[SerializeField]
	private bool mDisplayProgress;

	private String mBaseText;

	// Loader && Dexter Localization
	public void Awake()
	{
		if (mDisplayProgress && mProgressText != null && mProgressText.GetComponent<Localizer>() != null)
		{
			// Without a Localizer mBaseText stays null, and the concatenation in UpdateText then
			// yields just the suffix.
			mBaseText = LocalizationManager.GetLocal(mProgressText.GetComponent<Localizer>().LocaleId);
		}
	}

	private bool HasText
	{
		get
		{
			return (mDisplayProgress && mProgressText != null);
		}
	}

	public float FillAmount
	{
		get
		{
			return mProgressSprite.fillAmount;
		}
	}

	public void UpdateFillValue(float percent)
	{
		mProgressSprite.fillAmount = percent;

		if (HasText)
		{
			// The value is not rounded: 0.5 gives " (50%)", while 0.333 prints every float digit.
			UpdateText(String.Format(" ({0}%)", percent*100f));
		}
	}

	public void UpdateFillValue(long completed, long total)
	{
		// The division is in float, so a total of zero produces a non-finite value rather than an
		// exception.
		float percent = (float)completed / total;
		mProgressSprite.fillAmount = percent;

		if (HasText)
		{
			// Bytes go to whole kilobytes by integer division before the float step: 1572864
			// becomes 1536, then 1.5, shown as "1.5".
			UpdateText(String.Format(" ({0:0.0}/{1:0.0}MB)", (completed / 1024L / 1024f), (total / 1024L / 1024f)));
		}
	}

	private void UpdateText(string suffix)
	{
		mProgressText.text = mBaseText + suffix;
	}
}
