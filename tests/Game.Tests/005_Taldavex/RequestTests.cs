/*
 * Sends storage, alias and id requests through the game context and pumps engine frames until each
 * response arrives. Await subscribes to a promise, steps the engine until the response is set and
 * unwraps its result. Each test chains its requests in order, because each one reads what the one
 * before it wrote.
 */
using System;
using System.Collections.Generic;
using Taldavex;
using Taldavex.Data;
using Taldavex.Promise;
using Taldavex.Requests.Entity;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part005
{
	/// <summary>
	/// Requests through the game's context and UnityWebHandler to the game-server stand-in, driven by the engine's frame loop.
	/// </summary>
	[Collection("Engine")]
	public class RequestTests
	{
		readonly GameContext mContext;

		public RequestTests()
		{
			TestEngine.Reset("RequestTests");
			mContext = Part006.TestGame.Context();
		}

		T Await<T>(IPromise<Response<T>> promise)
		{
			Response<T> response = null;
			promise.Then(r => { response = r; }).Done(mContext);
			// RunUntil gets a large limit because a server round trip can take many frames.
			Assert.True(EngineHost.RunUntil(() => response != null, 20000));
			// ThrowOrExtract turns a failed result into an exception, so a server error fails the
			// test here.
			return response.Result.ThrowOrExtract();
		}

		[Fact]
		public void StoredEntityIsReadBack()
		{
			var profile = new StorageTests.Profile("usr_store");
			profile.Coins.Set(42L);

			var saved = Await(Storage.SendTrySaveRequest(mContext, profile));
			var read = Await(Storage.SendGetEntitiesRequest(mContext, new[] { "usr_store" }));
			var back = DataEntity.Deserialize<StorageTests.Profile>("usr_store", (Dictionary<string, object>)read["usr_store"]);

			Assert.True(saved.Saved);
			Assert.Equal(42L, back.Coins.Get());
			// A freshly created entity reads version 1 after its first save.
			Assert.Equal(1L, back.Version.Get());
		}

		[Fact]
		public void AliasIsAddedAndFound()
		{
			Await(Alias.SendAddAliasRequest(mContext, "entity", "gc:7", "usr_alias"));
			var found = Await(Alias.SendGetAliasesRequest(mContext, "entity", new[] { "gc:7", "gc:8" }));

			Assert.Equal("usr_alias", found.Aliases["gc:7"]);
			// An alias that was never added is left out of the map instead of being mapped to
			// null.
			Assert.False(found.Aliases.ContainsKey("gc:8"));
		}

		[Fact]
		public void IdGeneratorGivesOneIdPerAlias()
		{
			var first = Await(UniqueId.SendAssociateIdRequest(mContext, "long-a")).Id;
			var second = Await(UniqueId.SendAssociateIdRequest(mContext, "long-b")).Id;
			// Asking again for "long-a" must give back the id it got the first time.
			var again = Await(UniqueId.SendAssociateIdRequest(mContext, "long-a")).Id;

			Assert.False(string.IsNullOrEmpty(first));
			Assert.NotEqual(first, second);
			Assert.Equal(first, again);
		}
	}
}
