using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action later on a MonoBehaviour's coroutines, so it is dropped if the behaviour is
/// disabled or destroyed first.
/// </summary>
public static class DelayedActionMonoBehaviourExtension
{
	/// <summary>
	/// Runs action after delay seconds of scaled time.
	/// </summary>
	public static Coroutine DelayedAction(this MonoBehaviour self, Action action, float delay)
	{
		return self.StartCoroutine(RunAfterDelay(action, delay));
	}

	public static Coroutine DelayActionNextFrame(this MonoBehaviour self, Action action)
	{
		return self.StartCoroutine(RunNextFrame(action));
	}

	private static IEnumerator RunAfterDelay(Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	private static IEnumerator RunNextFrame(Action action)
	{
		yield return null;
		action();
	}
}
