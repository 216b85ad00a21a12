/*
 * Counts rapid missed clicks and raises OnSpamDetected when too many arrive in quick succession.
 * Each counted miss also plays the next effect from a pool at the click position. Collecting an
 * object or clicking the GUI clears the count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpamClickMonitor : MonoBehaviour
{
	public float mClickInterval = 1f;

	public int mMaxClickCount = 5;

	[SerializeField]
	private List<GameObject> mMissClickFx;

	private int mClickCount;

	private DateTime mLastClick;

	private DateTime mCurrentClick;

	private Action OnSpamDetected;

	private int mMissClickFxIndex;

	public void Start()
	{
		mClickInterval = SwrveConfig.Get<ho_config>().ClickInterval;
		mMaxClickCount = SwrveConfig.Get<ho_config>().MaxClickCount;

		Reset();
		HiddenObjectSceneController.RegisterToObjectCollectedCallback(new Action<HiddenObject>(OnObjectCollected));
	}

	private void OnObjectCollected(HiddenObject ho)
	{
		Reset();
	}

	public void OnGUIClicked()
	{
		Reset();
	}

	public void OnMissClick()
	{
		//check if sceneController is locked
		if (!LockInputManager.IsLocked && !LockInputManager.EveryHiddenObjectAreLocked())
		{
			// Misses are ignored while input is locked or every hidden object is locked.
			SpamClick();
		}
	}

	public void RegisterOnSpamDetected(Action onSpamDetected)
	{
		if (onSpamDetected != null)
		{
			OnSpamDetected += onSpamDetected;
		}
	}

	public void UnregisterOnSpamDetected(Action onSpamDetected)
	{
		if (onSpamDetected != null)
		{
			OnSpamDetected -= onSpamDetected;
		}
	}

	private void Reset()
	{
		mClickCount = 0;
	}

	private void SpamClick()
	{
		// Timing uses the wall clock, so Time.timeScale has no effect on it. mLastClick starts at
		// DateTime.MinValue, so the first miss always falls outside the interval.
		mCurrentClick = DateTime.Now;
		PlayMissClickFX();

		// A miss within mClickInterval of the previous one adds to the count, and a slower miss
		// resets it to 0. With a 1 s interval and a maximum of 5, six misses each under a second
		// apart trigger spam on the sixth, and the count then restarts.
		if (IsClickInSpam())
		{
			mClickCount++;
			if (IsSpam())
			{
				if (OnSpamDetected != null)
				{
					OnSpamDetected();
				}
				Reset();
			}
		}
		else
		{
			Reset();
		}
		mLastClick = mCurrentClick;
	}

	private void PlayMissClickFX()
	{
		// Deactivating the slot first means reactivating it restarts the effect. The index then
		// wraps so the oldest effect is reused.
		mMissClickFx[mMissClickFxIndex].SetActive(false);

		Vector3 clickPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f);
		//change rect to world position
		Vector3 worldPoint = Camera.main.ScreenToWorldPoint(clickPos);
		worldPoint.z = mMissClickFx[mMissClickFxIndex].transform.position.z;
		mMissClickFx[mMissClickFxIndex].transform.position = worldPoint;

		mMissClickFx[mMissClickFxIndex].SetActive(true);
		mMissClickFx[mMissClickFxIndex].GetComponent<ParticleSystem>().Play();

		mMissClickFxIndex++;
		if (mMissClickFxIndex >= mMissClickFx.Count)
		{
			mMissClickFxIndex = 0;
		}
	}

	private bool IsClickInSpam()
	{
		double timeClickInSec = (mCurrentClick - mLastClick).TotalSeconds;

		if (timeClickInSec < mClickInterval)
		{
			return true;
		}
		return false;
	}

	private bool IsSpam()
	{
		if (mClickCount >= mMaxClickCount)
		{
			return true;
		}
		return false;
	}
}
