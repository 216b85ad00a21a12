/*
 * Shows a countdown as text, refreshed once per second by a single coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TimerUpdater : MonoBehaviour 
{
	const string ZeroTime = "00:00:00";

	[SerializeField]
	Text mTimer;

	bool mIsStarted;

	DexterUtils.CountdownTimer mTimeLeft;

	public void SetAndStart(float secondsLeft)
	{
		mTimeLeft = new DexterUtils.CountdownTimer(secondsLeft);
		// When the loop is already running it just reads the new timer on its next tick.
		if (!mIsStarted)
		{
			StartCoroutine(UpdateTimer());
			mIsStarted = true;
		}
	}

	IEnumerator UpdateTimer()
	{
		while(!mTimeLeft.IsTimerDone())
		{
			mTimer.text = mTimeLeft.GetTimerDisplayTimeTotalHours();
			yield return new WaitForSeconds(1);
		}
		mTimer.text = ZeroTime;
		mIsStarted = false;
	}

	void OnDisable()
	{
		// Clearing the flag lets the next SetAndStart start a fresh loop.
		mIsStarted = false;
	}

	public bool IsTimerDone()
	{
		// This needs SetAndStart to have run first, since mTimeLeft is only assigned there.
		return (mTimeLeft.IsTimerDone());
	}
}
