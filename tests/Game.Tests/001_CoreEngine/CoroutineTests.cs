/*
 * Checks the StartCoroutine<T> extension. Value stays at the default 0 until an int is yielded,
 * skips a yielded string, and ends at 3, the first int and not the 4 after it, and the success
 * callback runs.
 */
using System;
using System.Collections;
using System.IO;
using CoreEngine.CoroutineExtension;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreEngine
{
	[Collection("Engine")]
	public class CoroutineTests
	{
		private class Host : MonoBehaviour
		{
		}

		public CoroutineTests()
		{
			TestEngine.Reset("CoroutineTests");
		}

		[Fact]
		public void StartCoroutineHandsBackTheFirstValueOfTheRequestedType()
		{
			var host = new GameObject("Host").AddComponent<Host>();
			var succeeded = false;

			var coroutine = host.StartCoroutine<int>(CountTo(3), () => succeeded = true, null);
			Assert.Equal(0, coroutine.Value);
			EngineHost.RunFrames(5);

			Assert.Equal(3, coroutine.Value);
			Assert.True(succeeded);
		}

		/// <summary>
		/// For last = 3, this yields null twice, then a string, then 3 and 4.
		/// </summary>
		private static IEnumerator CountTo(int last)
		{
			for (var i = 1; i < last; i++)
			{
				yield return null;
			}
			yield return "not an int";
			yield return last;
			yield return last + 1;
		}
	}
}
