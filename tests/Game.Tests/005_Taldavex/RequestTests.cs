using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using Taldavex;
using Taldavex.Data;
using Taldavex.Functional;
using Taldavex.Promise;
using Taldavex.Requests.Entity;
using Taldavex.Requests.Social;
using Taldavex.Requests.StoreReceipt;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part005
{
	/// <summary>
	/// Requests through UnityContext and UnityWebHandler to the game-server stand-in, driven by the engine's frame loop.
	/// </summary>
	[Collection("Engine")]
	public class RequestTests : IDisposable
	{
		public class Runner : MonoBehaviour
		{
		}

		/// <summary>
		/// The smallest concrete context: the game's own subclass is in part 006.
		/// </summary>
		class TestContext : UnityContext
		{
			public TestContext(MonoBehaviour runner, int port) : base(runner, "test", "tests", "127.0.0.1", port)
			{
			}

			public override AsyncDataEntityCache PersistentCache { get { return null; } }
			public override SyncDataEntityCache LocalCache { get { return null; } }
			public override string DeviceIdentifier { get { return "test-device"; } }
			public override string EncryptionKey { get { return "test-key"; } }
		}

		class Profile : DataEntity
		{
			public Profile(string entityId, IDictionary<string, object> data = null) : base(entityId, data)
			{
			}

			public Datum<long> Coins { get { return GetOrCreateCachedDatum(0, "Coins", () => 0L); } }
		}

		readonly LocalGameServer mServer = new LocalGameServer();
		readonly TestContext mContext;

		public RequestTests()
		{
			TestEngine.Reset("RequestTests");
			mServer.Start();
			mContext = new TestContext(new GameObject("runner").AddComponent<Runner>(), mServer.Port);
		}

		public void Dispose()
		{
			mServer.Stop();
		}

		T Await<T>(IPromise<Response<T>> promise)
		{
			Response<T> response = null;
			promise.Then(r => { response = r; }).Done(mContext);
			Assert.True(EngineHost.RunUntil(() => response != null, 20000));
			return response.Result.ThrowOrExtract();
		}

		[Fact]
		public void StoredEntityIsReadBack()
		{
			var profile = new Profile("usr_store");
			profile.Coins.Set(42L);

			var saved = Await(Storage.SendTrySaveRequest(mContext, profile));
			var read = Await(Storage.SendGetEntitiesRequest(mContext, new[] { "usr_store" }));
			var back = DataEntity.Deserialize<Profile>("usr_store", (Dictionary<string, object>)read["usr_store"]);

			Assert.True(saved.Saved);
			Assert.Equal(42L, back.Coins.Get());
			Assert.Equal(1L, back.Version.Get());
		}

		[Fact]
		public void AliasIsAddedAndFound()
		{
			Await(Alias.SendAddAliasRequest(mContext, "entity", "gc:7", "usr_alias"));
			var found = Await(Alias.SendGetAliasesRequest(mContext, "entity", new[] { "gc:7", "gc:8" }));

			Assert.Equal("usr_alias", found.Aliases["gc:7"]);
			Assert.False(found.Aliases.ContainsKey("gc:8"));
		}

		[Fact]
		public void IdGeneratorGivesOneIdPerAlias()
		{
			var first = Await(UniqueId.SendAssociateIdRequest(mContext, "long-a")).Id;
			var second = Await(UniqueId.SendAssociateIdRequest(mContext, "long-b")).Id;
			var again = Await(UniqueId.SendAssociateIdRequest(mContext, "long-a")).Id;

			Assert.False(string.IsNullOrEmpty(first));
			Assert.NotEqual(first, second);
			Assert.Equal(first, again);
		}

		[Fact]
		public void LeaderboardScoreComesBackRanked()
		{
			Await(Leaderboard.SendHighscoreRequest(mContext, "ann", new[] { "bob" }, 120, "ho_park", false));
			Await(Leaderboard.SendHighscoreRequest(mContext, "bob", new[] { "ann" }, 300, "ho_park", false));
			var near = Await(Leaderboard.SendGetNearRequest(mContext, "ann", "ho_park", false));

			Assert.Equal(1L, near.Rank);
			Assert.Equal(120L, near.Score);
			Assert.Equal("bob", near.NearId);
			Assert.Equal(300L, near.NearScore);
		}

		[Fact]
		public void UnpaidReceiptIsRefused()
		{
			Response<Android.VerifyReceiptResponse> response = null;
			Android.SendVerifyReceiptRequest(mContext, "receipt-data", "signature").Then(r => { response = r; }).Done(mContext);
			Assert.True(EngineHost.RunUntil(() => response != null, 20000));

			// As the game's receipt strategies do: a failed request falls back, a valid:false answer refuses.
			var outcome = response.Result.Match(ex => "fallback", ok => ok.Valid ? "paid" : "refused");
			Assert.Equal("refused", outcome);
		}
	}
}
