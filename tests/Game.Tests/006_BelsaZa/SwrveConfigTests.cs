/*
 * Checks that remote config values the data manager receives are written into the config assets'
 * fields and that SwrveConfig.Get returns those assets. Each test builds the start scene with its
 * config instances, then hands a resource dictionary straight to the manager's onResult through
 * Receive. One test reads values from the resource named after the config, and the other turns
 * resources whose item_class names the config into its items by uid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CoreEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Remote config: SwrveWrapper and SwrveDataManager as the start scene holds them, with config
	/// assets in the manager's list; the values received land in the configs' [SwrveResource]
	/// fields and SwrveConfig.Get returns them.
	/// </summary>
	[Collection("Engine")]
	public class SwrveConfigTests
	{
		public SwrveConfigTests()
		{
			// Every test starts from a reset engine, and the shared Engine collection keeps these
			// tests from running in parallel.
			TestEngine.Reset("SwrveConfigTests");
		}

		[Fact]
		public void ReceivedValuesReachTheFieldsOfTheConfigThatGetReturns()
		{
			var hoLaunch = ScriptableObject.CreateInstance<HoLaunchConfig>();
			// Preset to 3 so a kept value can be told apart from a received one, since "many" is
			// no int.
			TestGame.SetField(hoLaunch, "mHoToPulseBooster", 3);
			TestGame.StartSwrveScene(hoLaunch);

			Receive(new Dictionary<string, Dictionary<string, string>>
			{
				{ "HoLaunchConfig", new Dictionary<string, string> { { "uid", "HoLaunchConfig" }, { "DaysToPulseBooster", "5" }, { "HoToPulseBooster", "many" } } },
			});

			// Same proves that Get returns the very instance placed in the manager's list.
			Assert.Same(hoLaunch, SwrveConfig.Get<HoLaunchConfig>());
			Assert.Equal(5, SwrveConfig.Get<HoLaunchConfig>().DaysToPulseBooster);
			// A value that is no int keeps the value the config held.
			Assert.Equal(3, SwrveConfig.Get<HoLaunchConfig>().HoToPulseBooster);
		}

		[Fact]
		public void ResourcesOfTheConfigsItemClassBecomeItsItemsByUid()
		{
			TestGame.StartSwrveScene(ScriptableObject.CreateInstance<WallConfig>());

			Receive(new Dictionary<string, Dictionary<string, string>>
			{
				{ "Chapter3", new Dictionary<string, string> { { "uid", "Chapter3" }, { "item_class", "WallConfig" }, { "StarCost", "12" } } },
				{ "LK", new Dictionary<string, string> { { "uid", "LK" }, { "item_class", "WallConfig" }, { "StarCost", "40" } } },
				{ "Other", new Dictionary<string, string> { { "uid", "Other" }, { "item_class", "Other" }, { "StarCost", "7" } } },
			});

			// Only Chapter3 and LK name WallConfig, so Other's StarCost of 7 is ignored and reads
			// 0.
			Assert.Equal(12, SwrveConfig.Get<WallConfig>().GetStarWallCost("Chapter3"));
			Assert.Equal(40, SwrveConfig.Get<WallConfig>().GetStarWallCost("LK"));
			Assert.Equal(0, SwrveConfig.Get<WallConfig>().GetStarWallCost("Other"));
		}

		private static void Receive(Dictionary<string, Dictionary<string, string>> resources)
		{
			var received = 0;
			Action onReceived = () => received++;
			SwrveDataManager.DataReceived += onReceived;
			SceneSingleton<SwrveDataManager>.Instance.onResult(resources, string.Empty);
			// Removing the handler keeps later deliveries from counting here.
			SwrveDataManager.DataReceived -= onReceived;
			Assert.Equal(1, received);
		}
	}
}
