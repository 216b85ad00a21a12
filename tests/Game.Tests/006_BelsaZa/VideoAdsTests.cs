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
			TestEngine.Reset("VideoAdsTests");
		}

		[Fact]
		public void NoVideoLoadedIsReportedUnavailableAndShowingOneGivesNoReward()
		{
			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			new GameObject("SupersonicWrapper").AddComponent<SupersonicWrapper>();
			var videoAds = ScriptableObject.CreateInstance<VideoAdsConfig>();
			TestGame.SetField(videoAds, "mMarketEnergyQuantity", 2);
			TestGame.StartSwrveScene(videoAds, ScriptableObject.CreateInstance<SupersonicSwitchConfig>());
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
	}
}
