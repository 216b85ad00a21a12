using System;
using System.Collections.Generic;
using CoreEngine.Social;
using Taldavex.Requests.Entity;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The merge of a Facebook user's save with the server's copy (MergeSaveGame, run on every scene
	/// change): the save is tried over the version last read; when the server holds another version
	/// the better of the two saves (higher level, then more experience) is kept.
	/// </summary>
	[Collection("Engine")]
	public class SaveMergeTests : IDisposable
	{
		private const string FacebookUser = "fb_merge_user";

		public SaveMergeTests()
		{
			TestEngine.Reset("SaveMergeTests");
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		// The local save of a Facebook user at the given level, and the server's copy written by
		// another device (a later version) at the other level.
		private static GameContext StartWithServerCopy(int localLevel, int serverLevel, out long serverVersion)
		{
			TestGame.Start();
			new GameObject("SocialController").AddComponent<SocialController>().m_IsFacebookEnabled = true;
			EngineHost.Step();
			// What the signed-in user's friends request answers (no friends): the Facebook sign-in
			// stand-in signs nobody in, so the signed-in state is given here.
			UnityEngine.Object.FindObjectOfType<FacebookImpl>().FriendList = new Dictionary<string, UserDetail>();
			var ctx = TaldavexSingleton.Context;
			var local = new SaveData.UserData(FacebookUser);
			local.Level.Set(localLevel);
			ctx.BecomeUser(FacebookUser, local, true, false).Done();
			Assert.True(ctx.IsFacebook);

			var remote = new SaveData.UserData(FacebookUser);
			remote.Level.Set(serverLevel);
			remote.Version.Set(ctx.CurrentUser.Get().Version.Get() + 3);
			serverVersion = remote.Version.Get();
			bool stored = false;
			Storage.SendForceSaveRequest(ctx, remote, 1L).Then(response => { stored = true; }).Done();
			Assert.True(EngineHost.RunUntil(() => stored, 300));
			return ctx;
		}

		private static void Merge(GameContext ctx)
		{
			bool merged = false;
			ctx.MergeSaveGame().Then(() => { merged = true; }).Done();
			Assert.True(EngineHost.RunUntil(() => merged, 300));
		}

		[Fact]
		public void BetterServerCopyReplacesTheLocalSave()
		{
			long serverVersion;
			var ctx = StartWithServerCopy(2, 9, out serverVersion);

			Merge(ctx);

			var user = ctx.CurrentUser.Get();
			Assert.Equal(9, user.Level.Get());
			Assert.Equal(serverVersion, user.Version.Get());
			Assert.Equal(FacebookUser, user.EntityId.Get());
			Assert.Null(ctx.UserUpgrade);
		}

		[Fact]
		public void BetterLocalSaveIsKeptAndSavedOverTheServerCopy()
		{
			long serverVersion;
			var ctx = StartWithServerCopy(9, 2, out serverVersion);

			Merge(ctx);

			var user = ctx.CurrentUser.Get();
			Assert.Equal(9, user.Level.Get());
			// The retry over the server's version is sent at once and accepted.
			Assert.Equal(serverVersion + 1, user.Version.Get());
			Assert.Null(ctx.UserUpgrade);
		}
	}
}
