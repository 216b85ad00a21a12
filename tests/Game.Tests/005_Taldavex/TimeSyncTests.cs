using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part005
{
	/// <summary>
	/// The game's TimeSynchronizer (run by TaldavexSingleton over its GameContext) asks the
	/// game-server stand-in for /r/time through the frame loop and hands on the delta.
	/// </summary>
	[Collection("Engine")]
	public class TimeSyncTests
	{
		[Fact]
		public void DeltaFromServerTimeGivesServerClock()
		{
			TestEngine.Reset("TimeSyncTests");
			Part006.TestGame.Context();

			// The singleton keeps the delta it is handed in PlayerPrefs.
			Assert.True(EngineHost.RunUntil(() => PlayerPrefs.HasKey("TimeOffset"), 20000));

			// The server's "…Z" time is read into the local zone (as 006 reads CurrentTime against local dates),
			// so the delta is the zone's offset and the game's time is the server's clock in local time.
			Assert.InRange((TaldavexSingleton.CurrentTime - DateTime.Now).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));
		}
	}
}
