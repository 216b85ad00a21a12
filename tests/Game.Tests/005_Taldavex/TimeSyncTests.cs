using System;
using Taldavex;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part005
{
	/// <summary>
	/// TimeSynchronizer.Run asks the game-server stand-in for /r/time through the frame loop and hands on the delta.
	/// </summary>
	[Collection("Engine")]
	public class TimeSyncTests
	{
		class TestContext : UnityContext
		{
			public TestContext(MonoBehaviour runner) : base(runner, "test", "tests", "127.0.0.1", LocalServerSetting.Server.Port)
			{
			}

			public override AsyncDataEntityCache PersistentCache { get { return null; } }
			public override SyncDataEntityCache LocalCache { get { return null; } }
			public override string DeviceIdentifier { get { return "test-device"; } }
			public override string EncryptionKey { get { return "test-key"; } }
		}

		[Fact]
		public void DeltaFromServerTimeGivesServerClock()
		{
			TestEngine.Reset("TimeSyncTests");
			var context = new TestContext(new GameObject("runner").AddComponent<ContextRunner>());
			TimeSpan? delta = null;
			var sync = new TimeSynchronizer(() => delta.Value, d => { delta = d; }) { IsTest = true };

			sync.Run(context, TimeSpan.FromMinutes(5));
			Assert.True(EngineHost.RunUntil(() => delta.HasValue, 20000));

			// The server's "…Z" time is read into the local zone (as 006 reads CurrentTime against local dates),
			// so the delta is the zone's offset and Time is the server's clock in local time.
			Assert.InRange((delta.Value - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));
			Assert.InRange((sync.Time - DateTime.Now).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));
		}
	}
}
