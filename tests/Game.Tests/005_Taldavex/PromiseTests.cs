/*
 * Runs promise chains whose handlers are stepped by the engine's frame loop through the game
 * context. One test follows a successful chain through an async step that spans several frames.
 * The other sends a failure from an async step past a Then into Catch, and shows the chain going
 * on after it.
 */
using System;
using System.Collections;
using System.IO;
using Taldavex.Promise;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part005
{
	/// <summary>
	/// Deferred chains stepped by UnityContext.Run through the engine's frame loop.
	/// </summary>
	[Collection("Engine")]
	public class PromiseTests
	{
		readonly GameContext mContext;

		public PromiseTests()
		{
			TestEngine.Reset("PromiseTests");
			mContext = Part006.TestGame.Context();
		}

		// One value per frame; the promisified routine resolves with the last one.
		static IEnumerator CountUp(int from, int steps)
		{
			// For from = 10 and steps = 3 this yields 11, 12 and 13, one per frame.
			for (int i = 1; i <= steps; i++)
				yield return from + i;
		}

		static IEnumerator FailAfterOneFrame()
		{
			yield return 0;
			// The throw happens only on the frame after the first yield, so the failure arrives
			// asynchronously.
			throw new InvalidOperationException("routine failed");
		}

		[Fact]
		public void ChainRunsThenThenAsyncAndSkipsCatch()
		{
			var source = new Deferred<int>();
			int result = 0;
			Exception caught = null;
			// Tracing the chain with 5 as input: 5 * 2 = 10, then CountUp(10, 3) ends on 13, and
			// Then stores 13.
			source.Then(v => v * 2)
				.ThenAsync(v => CountUp(v, 3).Promisify<int>())
				.Then(v => { result = v; })
				.Catch(ex => { caught = ex; })
				.Done(mContext);

			// While the source is unresolved, running frames must leave the result untouched.
			EngineHost.RunFrames(2);
			Assert.Equal(0, result);
			source.Resolve(5);
			int start = Time.frameCount;
			Assert.True(EngineHost.RunUntil(() => result != 0, 100));

			Assert.Equal(13, result);
			// Each yielded value takes a frame, so the three values need at least three frames.
			Assert.True(Time.frameCount - start >= 3);
			Assert.Null(caught);
		}

		[Fact]
		public void FailureInThenAsyncSkipsThenAndReachesCatch()
		{
			bool thenRan = false;
			bool after = false;
			Exception caught = null;
			// Success gives a promise that is already resolved, so the chain starts on the first
			// frame.
			Deferred<string>.Success("go")
				.ThenAsync(s => FailAfterOneFrame().Promisify<int>())
				.Then(v => { thenRan = true; })
				.Catch(ex => { caught = ex; })
				.Then(() => { after = true; })
				.Done(mContext);

			// The Then placed after Catch still runs, which shows that a handled failure lets the
			// chain go on.
			Assert.True(EngineHost.RunUntil(() => after, 100));

			Assert.False(thenRan);
			Assert.IsType<InvalidOperationException>(caught);
			Assert.Equal("routine failed", caught.Message);
		}
	}
}
