using System.Collections;
using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// Runs coroutines for code that has no MonoBehaviour of its own, on a runner object that
	/// is created on first use and outlives scene loads.
	/// </summary>
	public static class CoroutineHelper
	{
		public static Coroutine StartCoroutine(IEnumerator routine)
		{
			return Runner.Instance.StartCoroutine(routine);
		}

		private sealed class Runner : PersistentRAIISingleton<Runner>
		{
		}
	}
}
