using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Access;
using Access.Interop.Native;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using CoreEngine.BundleManager;
using Game.Tests.CoreEngine;
using UnityEngine;
using Xunit;
using static BelsaZa.ScoreScreenModel;
using Booster = SaveData.BoosterInventory.TacticalBoosterType;
using Pack = EconomyConfig.EnergyPackType;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The score screen after a hidden-object scene: ScoreScreenController gets the scene's scores
	/// as the end-of-scene state hands them over, shows its view, and a scene just raised to five
	/// stars counts as mastered and spins the fortune wheel, which gives one of its prizes.
	/// </summary>
	[Collection("Engine")]
	public class ScoreScreenTests
	{
		// Prize name, normal and mega quantity, golden; each prize has its own normal quantity.
		internal const string Prizes = "Coffee.1.10.0.Donut.2.20.0.Steak.3.30.1.TimeBooster.4.40.0.HelperBooster.5.50.0.MultiplierBooster.6.60.0";
		internal const string MasteredWheel = "Coffee.10.Donut.10.Steak.10.TimeBooster.10.HelperBooster.10.MultiplierBooster.10.Coffee.10.Donut.10";

		public ScoreScreenTests()
		{
			TestEngine.Reset("ScoreScreenTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
		}

		[Fact]
		public void ASceneJustMasteredCountsAndTheWheelGivesOneOfItsPrizes()
		{
			SaveData.UserData user = StartScoreScene();
			var before = Holdings(user);

			ShowScoreScreen(new ScoreData { HoScore = 42000, TimeScore = 9000, HelperScore = 3000, OldHoStarLevel = 4.6, NewHoStarLevel = 5, XPGained = 120 });

			Assert.Equal(1, user.GetMetricsData().NumberOfHOMastered.Get());
			var gained = Holdings(user).Where(pair => pair.Value != before[pair.Key]).Select(pair => pair.Key + "+" + (pair.Value - before[pair.Key])).ToList();
			// One prize, with the normal quantity its name has in the prize table.
			Assert.Single(gained);
			Assert.Contains(gained[0], new[] { "Coffee+1", "Donut+2", "Steak+3", "TimeBooster+4", "HelperBooster+5", "MultiplierBooster+6" });
		}

		[Fact]
		public void ReplayingAMasteredSceneSpinsNoWheel()
		{
			SaveData.UserData user = StartScoreScene();
			var before = Holdings(user);

			ShowScoreScreen(new ScoreData { HoScore = 42000, OldHoStarLevel = 5, NewHoStarLevel = 5 });

			Assert.Equal(0, user.GetMetricsData().NumberOfHOMastered.Get());
			Assert.Equal(before, Holdings(user));
		}

		/// <summary>
		/// The user past the first-time tutorial in a case's hidden-object scene, the wheel's config,
		/// and the GUI bundle that holds the score screen's view.
		/// </summary>
		static SaveData.UserData StartScoreScene()
		{
			var wheel = ScriptableObject.CreateInstance<FortuneWheelConfig>();
			TestGame.SetField(wheel, "mPrizes", Prizes);
			TestGame.SetField(wheel, "mMasteredHo", MasteredWheel);
			SaveData.UserData user = TestGame.Start(wheel);
			FTUEUtils.SkipFTUE();
			FTUEUtils.FTUEData.TacticalBoosterLearned.Set(true);
			FTUEUtils.FTUEData.ResourceCashLearned.Set(true);

			var data = new ObjectData { ObjectId = 1, PrototypeId = BaseHiddenObjectScene.TemplateId, TechnicalName = "Obj1" };
			data.Properties["FragmentName"] = "HO_Kitchen";
			ObjectStore.Add(data);
			new GameObject("NavigationController").AddComponent<NavigationController>();
			NavigationController.CurrentCase = "Case_A";
			NavigationController.CurrentTaskData = new HiddenObjectSceneData(new BaseHiddenObjectScene(new Reference(1)));

			// The view's prefab carries the raycaster the controller switches on and off.
			LoadGuiBundle("ScoreScreenView").AddComponent<UnityEngine.UI.GraphicRaycaster>();
			return user;
		}

		/// <summary>
		/// Downloads a GUI bundle holding the views' prefabs, as the start does, and returns the
		/// first one.
		/// </summary>
		internal static GameObject LoadGuiBundle(params string[] views)
		{
			var path = Path.Combine(Application.persistentDataPath, "server");
			Directory.CreateDirectory(Path.Combine(path, "Common"));
			File.WriteAllText(Path.Combine(path, "BMConfiger.json"), "{\"bundleSuffix\":\"unity3d\",\"downloadThreadsCount\":1,\"downloadRetryTime\":1}");
			File.WriteAllText(Path.Combine(path, "BundleData.json"), "{\"CommonGUI\":{\"size\":10,\"version\":{\"maj\":1,\"min\":0,\"rev\":0},\"resourceType\":\"Common\"}}");
			File.WriteAllText(Path.Combine(path, "Common", "CommonGUI.unity3d"), string.Join("\n", views) + "\n");
			BundleJobTests.StartBundleScene();
			new GameObject("Loader").AddComponent<DownlodAssetLoader>();
			var downloaded = false;
			DownloadManager.FetchAssetBundle("CommonGUI", d => downloaded = true);
			Assert.True(EngineHost.RunUntil(() => downloaded, 300));
			return AssetLoader.LoadAsset<GameObject>(views[0]);
		}

		/// <summary>
		/// As State_ShowScoreScreen does once the scene has ended: the scene's scores are handed to
		/// the controller, which starts the screen once its view is up.
		/// </summary>
		static ScoreScreenController ShowScoreScreen(ScoreData scores)
		{
			var controller = new GameObject("ScoreScreenController").AddComponent<ScoreScreenController>();
			controller.Scores = scores;
			Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(ScoreScreenView)), 100));
			EngineHost.Step();
			controller.StartScoreScreen();
			return controller;
		}

		internal static Dictionary<string, int> Holdings(SaveData.UserData user)
		{
			var inventory = user.GetInventoryData();
			var boosters = user.GetBoosterData();
			return new Dictionary<string, int>
			{
				{ "Coffee", inventory.GetEnergyItemAmount(Pack.Small) },
				{ "Donut", inventory.GetEnergyItemAmount(Pack.Medium) },
				{ "Steak", inventory.GetEnergyItemAmount(Pack.Large) },
				{ "TimeBooster", boosters.Amount(Booster.Time) },
				{ "HelperBooster", boosters.Amount(Booster.Helper) },
				{ "MultiplierBooster", boosters.Amount(Booster.Multiplier) },
			};
		}
	}
}
