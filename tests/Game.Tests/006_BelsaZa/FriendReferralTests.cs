using System;
using BelsaZa;
using CoreEngine.Social;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Referrals: a referred player reaching the reward level, with Facebook answering that nobody
	/// logged in.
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
	}
}
