/*
 * Measures a text's preferred width after layout and, if it is wider than a limit, fixes the text
 * to a shorter width and position and shows an ellipsis object. SetText resets the state before
 * each new measurement.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using CoreEngine;

public class TextOverflowEllipsis : MonoBehaviour
{
	[SerializeField]
	private Text mNameText;

	[SerializeField]
	private RectTransform mNameRectTransform;

	[SerializeField]
	private ContentSizeFitter mNameContentSizeFitter;

	[SerializeField]
	private RectTransform mMaxDistance;

	[SerializeField]
	private GameObject mEllipsis;

	[SerializeField]
	private RectTransform mDistanceBeforeTruncate;

	IEnumerator AdjustTextIfNeeded()
	{
		// Waiting a frame and then to its end lets the ContentSizeFitter apply the preferred width
		// before sizeDelta is read.
		yield return new WaitForSeconds(0);
		yield return new WaitForEndOfFrame();

		if (!String.IsNullOrEmpty(mNameText.text))
		{
			if (mNameRectTransform.sizeDelta.x > mMaxDistance.sizeDelta.x)
			{
				// Switching to Unconstrained stops the fitter from overwriting the width set on
				// the next line.
				mNameContentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
				mNameRectTransform.sizeDelta = new Vector2(mDistanceBeforeTruncate.sizeDelta.x, mNameRectTransform.sizeDelta.y);
				mNameRectTransform.localPosition = (new Vector2(mDistanceBeforeTruncate.localPosition.x, mDistanceBeforeTruncate.localPosition.y));
				
				mEllipsis.SetActive(true);
			}
		}
	}

	public void SetText(string content)
	{
		mNameText.text = content;
		// The ellipsis and preferred-size fit are reset first, so a shorter new text is measured
		// at its natural width.
		mEllipsis.SetActive(false);
		mNameContentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		CoreEngine.CoroutineHelper.StartCoroutine(AdjustTextIfNeeded());
	}
}
