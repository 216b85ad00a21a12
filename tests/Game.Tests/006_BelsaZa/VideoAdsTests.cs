using System;
using System.Collections.Generic;
using System.IO;
using CoreEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Ads: a rewarded video asked for in the market, with Supersonic (the provider the config
	/// picks) having no video loaded.
	/// </summary>
	[Collection("Engine")]
	public class VideoAdsTests
	{
		public VideoAdsTests()
		{
			Part006.TestGame.WaitForSaves();
			EngineHost.Reset(Path.Combine(Path.GetTempPath(), "GameTests", "VideoAdsTests", Guid.NewGuid().ToString("N")));
		}

		[Fact]
		public void NoVideoLoadedIsReportedUnavailableAndShowingOneGivesNoReward()
		{
			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			new GameObject("SupersonicWrapper").AddComponent<SupersonicWrapper>();
			var videoAds = ScriptableObject.CreateInstance<VideoAdsConfig>();
			SetField(videoAds, "mMarketEnergyQuantity", 2);
			StartSwrveScene(videoAds, ScriptableObject.CreateInstance<SupersonicSwitchConfig>());
			var user = TaldavexSingleton.Context.CurrentUser.Get();

			// The player may see two market videos today, but none is loaded.
			Assert.Equal(AdDisponibility.Unavailable, UnityAdsHelper.CanShowAd(ContextualAds.Market));

			var watched = new List<bool>();
			var closed = 0;
			Action onClosed = () => closed++;
			UnityAdsHelper.OnVideoClosed += onClosed;
			UnityAdsHelper.ShowVideoAd(new AdDescription(ContextualAds.Market, watched.Add));
			EngineHost.RunFrames(3);
			UnityAdsHelper.OnVideoClosed -= onClosed;

			Assert.Equal(new[] { false }, watched);
			Assert.Equal(1, closed);
			Assert.Equal(0, UnityAdsHelper.GetViewCount(ContextualAds.Market));
			Assert.Equal(0, user.TotalViewCount.Get());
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
