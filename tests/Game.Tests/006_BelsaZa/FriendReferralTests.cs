using System;
using BelsaZa;
using CoreEngine.Social;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Referrals and invites: a referred player reaching the reward level, and a Facebook app
	/// invite, with Facebook answering that nobody logged in.
	/// </summary>
	[Collection("Engine")]
	public class FriendReferralTests
	{
		public FriendReferralTests()
		{
			TestEngine.Reset("FriendReferralTests");
		}

		[Fact]
		public void ReferredPlayerNotLoggedInGetsNoRefereeRewardAtTheRewardLevel()
		{
			var xp = ScriptableObject.CreateInstance<XpLevelConfig>();
			TestGame.SetField(xp, "mLevel1", 100);
			TestGame.SetField(xp, "mLevel2", 1000);
			var referral = ScriptableObject.CreateInstance<FriendReferralConfig>();
			TestGame.SetField(referral, "mRewardLevel", 2);
			new GameObject("SocialController").AddComponent<SocialController>().m_IsFacebookEnabled = true;
			var user = TestGame.Start(xp, referral);
			// The player came in through a friend's link.
			user.GetFriendReferralData().IsReferred.Set(true);
			new GameObject("XpLevelManager").AddComponent<XpLevelManager>();
			EngineHost.RunFrames(2);

			user.Experience.Value = 120;

			Assert.Equal(2, user.Level.Get());
			Assert.Equal(20, user.Experience.Get());
			Assert.False(SocialController.IsLoggedIn(SocialNetwork.Facebook));
			Assert.False(user.GetFriendReferralData().HasReachedLevel.Get());
			// The mailbox lists the referee reward only when this allows it.
			Assert.False(user.GetFriendReferralData().CanReceiveLevelReward());
		}

		[Fact]
		public void AFacebookAppInviteThatFailsPaysNoInviteCash()
		{
			var social = ScriptableObject.CreateInstance<SocialConfig>();
			TestGame.SetField(social, "mCashGain_InviteFriend", 30);
			// The config's time-warp bypass lengths, which key its tables, as the asset holds them.
			for (int i = 0; i < 6; i++)
			{
				TestGame.SetField(social, "mTwBypassMinuteLenght" + i, 15 * (i + 1));
			}
			new GameObject("SocialController").AddComponent<SocialController>().m_IsFacebookEnabled = true;
			var user = TestGame.Start(social);
			// A player who has learned cash, so a sent invite would pay.
			FTUEUtils.FTUEData.ResourceCashLearned.Set(true);
			int cash = user.Cash.Get();

			// The invite request goes out; Facebook answers it with an error (nobody logged in).
			FacebookNativeAppInvite.NativeAppInvite("https://example.invalid/app", "https://example.invalid/app.png");
			EngineHost.RunFrames(2);

			Assert.Equal(cash, user.Cash.Get());
			Assert.False(FriendAppInviteModel.HasAlreadyInvitedToday());
		}
	}
}
