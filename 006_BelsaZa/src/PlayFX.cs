using System;
using UnityEngine;

/// <summary>
/// Sits on the helper booster animation. A registered callback runs once, when the animation on
/// this object has stopped playing.
/// </summary>
public class PlayFX : MonoBehaviour
{
	private Action mOnHelperBoosterActivationEnd;

	public void RegisterOnHelperBoosterActivationEnd(Action callback)
	{
		mOnHelperBoosterActivationEnd = callback;
	}

	private void LateUpdate()
	{
		if (mOnHelperBoosterActivationEnd == null)
		{
			return;
		}

		Animation anim = GetComponent<Animation>();
		if (anim != null && anim.isPlaying)
		{
			return;
		}

		Action callback = mOnHelperBoosterActivationEnd;
		mOnHelperBoosterActivationEnd = null;
		callback();
	}
}
