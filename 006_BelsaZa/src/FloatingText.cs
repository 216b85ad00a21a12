using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A score label that rises from a local position for mDuration seconds, then calls back once.
/// The multiplier label shows "x2", "x3"… and is hidden for a multiplier of 1 or less.
/// </summary>
public class FloatingText : MonoBehaviour
{
	[SerializeField] private Text mScoreLabel;
	[SerializeField] private Text mMultiplierLabel;
	[SerializeField] private float mDuration = 1f;
	[SerializeField] private float mRiseDistance = 50f;

	private Vector3 mStartPosition;
	private float mTime;
	private Action mOnComplete;

	public void Init(Vector3 localPosition, int multiplier, string text, Action onComplete)
	{
		mStartPosition = localPosition;
		transform.localPosition = localPosition;
		mTime = 0f;
		mOnComplete = onComplete;

		Text scoreLabel = mScoreLabel != null ? mScoreLabel : GetComponentInChildren<Text>();
		if (scoreLabel != null)
		{
			scoreLabel.text = text;
		}

		if (mMultiplierLabel != null)
		{
			mMultiplierLabel.gameObject.SetActive(multiplier > 1);
			mMultiplierLabel.text = "x" + multiplier;
		}
	}

	private void Update()
	{
		if (mOnComplete == null)
		{
			return;
		}

		mTime += Time.deltaTime;
		float progress = mDuration > 0f ? Mathf.Clamp01(mTime / mDuration) : 1f;
		transform.localPosition = mStartPosition + Vector3.up * (mRiseDistance * progress);

		if (progress >= 1f)
		{
			Action onComplete = mOnComplete;
			mOnComplete = null;
			onComplete();
		}
	}
}
