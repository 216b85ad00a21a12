using System;
using System.Collections.Generic;
using System.IO;
using BelsaZa;
using CoreEngine.Social;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Facebook connect from its popup model, built with the shipped social config, with the
	/// Facebook sign-in answering that nobody logged in.
	/// </summary>
	[Collection("Engine")]
	public class FacebookConnectTests
	{
		public FacebookConnectTests()
		{
			TestEngine.Reset("FacebookConnectTests");
		}

		[Fact]
		public void ConnectWithoutLoginLeavesTheUserUnconnectedAndUnrewarded()
		{
			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			new GameObject("NavigationController").AddComponent<NavigationController>();
			new GameObject("SocialController").AddComponent<SocialController>().m_IsFacebookEnabled = true;
			// The remote configs as the start ships them, the social config among them.
			TestGame.StartSwrveScene(Player.BootScenes.AllConfigs().ToArray());
			var user = TaldavexSingleton.Context.CurrentUser.Get();
			int cashBefore = user.Cash.Get();

			var answers = new List<SocialResult>();
			var model = new FacebookConnectModel(answers.Add);
			model.Connect();
			EngineHost.RunFrames(3);

			Assert.Single(answers);
			Assert.False(SocialController.IsLoggedIn(SocialNetwork.Facebook));
			Assert.False(TaldavexSingleton.Context.IsFacebook);
			Assert.False(user.FacebookConnectRewardBeenGranted.Get());
			Assert.Equal(cashBefore, user.Cash.Get());
			Assert.False(user.GetMetricsData().ConnectedFacebookOnce.Get());
		}
	}
}
