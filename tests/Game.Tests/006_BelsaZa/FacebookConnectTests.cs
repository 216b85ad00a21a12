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
	/// Facebook connect from its popup model, with the Facebook sign-in answering that nobody
	/// logged in.
	/// </summary>
	[Collection("Engine")]
	public class FacebookConnectTests
	{
		public FacebookConnectTests()
		{
			Part006.TestGame.WaitForSaves();
			EngineHost.Reset(Path.Combine(Path.GetTempPath(), "GameTests", "FacebookConnectTests", Guid.NewGuid().ToString("N")));
		}

		[Fact]
		public void ConnectWithoutLoginLeavesTheUserUnconnectedAndUnrewarded()
		{
			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			new GameObject("NavigationController").AddComponent<NavigationController>();
			new GameObject("SocialController").AddComponent<SocialController>().m_IsFacebookEnabled = true;
			var social = ScriptableObject.CreateInstance<SocialConfig>();
			SetField(social, "mFacebookConnectCashGain", 50);
			for (int i = 0; i < 6; i++)
			{
				SetField(social, "mTwBypassMinuteLenght" + i, 10 * (i + 1));
			}
			StartSwrveScene(social, ScriptableObject.CreateInstance<HappyHoursConfig>(), ScriptableObject.CreateInstance<EnergyImageMapping>());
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

		private static void StartSwrveScene(params SwrveConfig[] configs)
		{
			new GameObject("SwrveWrapper").AddComponent<SwrveWrapper>();
			var manager = new GameObject("SwrveDataManager").AddComponent<SwrveDataManager>();
			manager.SwrveConfigs = new List<SwrveConfig>(configs);
			Assert.True(EngineHost.RunUntil(SwrveDataManager.IsDataReceived, 100));
		}

		private static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
