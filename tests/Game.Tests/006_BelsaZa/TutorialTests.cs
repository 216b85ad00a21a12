using System;
using System.Collections.Generic;
using BelsaZa;
using CoreEngine.BundleManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// A halo tutorial, the tactical boosters one in a hidden-object scene: the tutorial player
	/// shows the booster bar and the halo; once the halo has faded in, the booster it adds is
	/// focused, and pressing it marks the step learned in the FTUE data. While it is focused a press on
	/// another booster is not taken; after the tutorial that booster takes presses again.
	/// </summary>
	[Collection("Engine")]
	public class TutorialTests : IDisposable
	{
		public TutorialTests()
		{
			TestEngine.Reset("TutorialTests");
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		[Fact]
		public void TheTacticalBoostersHaloFadesInAndPressingTheFocusedBoosterMarksItLearned()
		{
			var economy = ScriptableObject.CreateInstance<EconomyConfig>();
			var names = new[] { "Time", "Helper", "Multiplier" };
			for (int i = 0; i < names.Length; i++)
			{
				SetField(economy, "mTacticBooster" + (i + 1) + "Name", names[i]);
			}
			TestGame.Start(economy, ScriptableObject.CreateInstance<ho_config>(), ScriptableObject.CreateInstance<BoosterOfferConfig>());
			// A new player, as AppInit starts one: nothing learned yet.
			FTUEUtils.FTUEData.Initialize();
			var inventory = TaldavexSingleton.Context.CurrentUser.Get().GetBoosterData();
			inventory.Add(SaveData.BoosterInventory.TacticalBoosterType.Time, 1);
			var prefabs = new MinigameTests.Prefabs();
			AddPrefabs(prefabs, names);
			AssetLoader.RegisterAssetLoaderHandler(prefabs);
			try
			{
				// The hidden-object scene's controller with its view, and the event system, as the scene holds them.
				new GameObject("NavigationController").AddComponent<NavigationController>();
				new GameObject("EventSystem").AddComponent<EventSystem>();
				var controller = new GameObject("HiddenObjectScene").AddComponent<PlayMakerFSM>().gameObject.AddComponent<HiddenObjectSceneController>();
				SetField(controller, "mModel", new Ho_SceneModel(controller));
				SetField(controller, "mTutorialBoxContainer", new GameObject("TutorialBox", typeof(RectTransform)));
				var sceneView = new GameObject("Ho_SceneView", typeof(RectTransform));
				sceneView.SetActive(false);
				SetField(controller, "mSceneView", sceneView.AddComponent<Ho_SceneView>());
				SetField(controller.SceneView, "mTacticalBoosterDock", new GameObject("BoosterDock", typeof(RectTransform)));

				TutorialPlayer.PlayTutorials(new List<TutorialData> { new TutorialData(null, Tutorial.Type.TacticalBoosters) }, controller);

				Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(TutorialHaloView)), 30));
				Assert.True(FocusHaloController.IsActive);
				// Once the halo's fade has played, the booster it gave (the third) pulses.
				var booster = controller.SceneView.TacticalBoosterView.GetTacticalBoosterButton(2);
				Assert.True(EngineHost.RunUntil(() => booster.GetComponent<Animator>().GetBool("Focus"), 60));
				Assert.False(FTUEUtils.FTUEData.TacticalBoosterLearned.Get());

				// A press on the Time booster is not taken while the focus waits.
				var timeBooster = controller.SceneView.TacticalBoosterView.GetTacticalBoosterButton(0);
				EngineHost.Press(timeBooster.gameObject);
				Assert.Equal(1, inventory.Amount(SaveData.BoosterInventory.TacticalBoosterType.Time));
				Assert.False(FTUEUtils.FTUEData.TacticalBoosterLearned.Get());

				EngineHost.Press(booster.gameObject);

				Assert.True(FTUEUtils.FTUEData.TacticalBoosterLearned.Get());
				// The booster the tutorial gave was the one used.
				Assert.Equal(0, inventory.Amount(SaveData.BoosterInventory.TacticalBoosterType.Multiplier));
				// Once the tutorial is over, the Time booster takes presses again.
				Assert.True(EngineHost.RunUntil(() => !TutorialPlayer.HasInstance, 60));
				EngineHost.Press(timeBooster.gameObject);
				Assert.Equal(0, inventory.Amount(SaveData.BoosterInventory.TacticalBoosterType.Time));
			}
			finally
			{
				AssetLoader.UnregisterAssetLoaderHandler(prefabs);
			}
		}

		/// <summary>
		/// The GUI bundle's halo, booster bar and pointing hand, with their serialized values.
		/// </summary>
		static void AddPrefabs(MinigameTests.Prefabs prefabs, string[] boosterNames)
		{
			prefabs.mAssets["Default"] = new Texture2D(8, 8);

			var halo = prefabs.Prefab("TutorialHaloView");
			halo.AddComponent<Canvas>();
			((RectTransform)halo.transform).sizeDelta = new Vector2(1024f, 768f);
			var animation = halo.AddComponent<Animation>();
			var haloClip = new AnimationClip { name = "Halo", length = 0.5f };
			var fadeClip = new AnimationClip { name = "Fade", length = 0.5f };
			animation.AddClip(haloClip, haloClip.name);
			animation.AddClip(fadeClip, fadeClip.name);
			var view = halo.AddComponent<TutorialHaloView>();
			var mask = Child(halo, "HaloMask").AddComponent<RawImage>();
			mask.texture = new Texture2D(512, 512);
			SetField(view, "mMask", mask);
			SetField(view, "mFade", Child(halo, "Fade").AddComponent<RawImage>());
			SetField(view, "mRadius", 256f);
			SetField(view, "mHaloAnimation", haloClip);
			SetField(view, "mFadeAnimation", fadeClip);
			SetField(view, "mTranslation", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));

			var bar = prefabs.Prefab("TacticalBoostersView");
			bar.AddComponent<Canvas>();
			bar.AddComponent<GraphicRaycaster>();
			bar.AddComponent<Animation>().clip = new AnimationClip { name = "TacticalBoostersDisplaySequence", length = 0.5f };
			var templates = new TacticalBoostersView.BoosterData[boosterNames.Length];
			var buttons = new TacticalBoosterButton[boosterNames.Length];
			for (int i = 0; i < boosterNames.Length; i++)
			{
				var template = Child(bar, boosterNames[i]);
				templates[i] = new TacticalBoostersView.BoosterData { Name = boosterNames[i], Booster = i == 2 ? template.AddComponent<MultiplierTB>() : template.AddComponent<TacticalBooster>() };
				buttons[i] = Child(bar, boosterNames[i] + "Button").AddComponent<TacticalBoosterButton>();
				var button = Child(buttons[i].gameObject, "Button");
				button.AddComponent<Animator>();
				SetField(buttons[i], "mButton", button.AddComponent<Button>());
				SetField(buttons[i], "mButtonIcon", Child(buttons[i].gameObject, "Icon").AddComponent<RawImage>());
				var cost = Child(buttons[i].gameObject, "Cost");
				cost.AddComponent<UIFX.UISpriteOutline>();
				SetField(buttons[i], "mButtonCost", cost.AddComponent<Text>());
				SetField(buttons[i], "mInventory", Child(buttons[i].gameObject, "Inventory").AddComponent<Text>());
				SetField(buttons[i], "mCashIcon", Child(buttons[i].gameObject, "Cash"));
				SetField(buttons[i], "mBackground", Child(buttons[i].gameObject, "Background").AddComponent<Image>());
				SetField(buttons[i], "mInventoryBackground", Child(buttons[i].gameObject, "InventoryBackground").AddComponent<Image>());
				var transition = buttons[i].gameObject.AddComponent<Animation>();
				transition.AddClip(new AnimationClip { length = 0.3f }, "Booster_inventory");
				transition.AddClip(new AnimationClip { length = 0.3f }, "Shake");
				SetField(buttons[i], "mAnimation", transition);
			}
			var barView = bar.AddComponent<TacticalBoostersView>();
			SetField(barView, "mBoosterTemplates", templates);
			SetField(barView, "mBoosterButtons", buttons);

			var hand = prefabs.Prefab("TutorialPointingHandView");
			hand.AddComponent<Canvas>();
			hand.AddComponent<Animation>().clip = new AnimationClip { name = "TouchingHandAppearance", length = 0.3f };
			var handView = hand.AddComponent<TutorialPointingHandView>();
			handView.mHandContainer = (RectTransform)Child(hand, "Hand").transform;
			handView.mMouseContainer = (RectTransform)Child(hand, "Mouse").transform;
			handView.mHandMotion = Child(hand, "HandMotion").AddComponent<Animator>();
			handView.mMouseMotion = Child(hand, "MouseMotion").AddComponent<Animator>();
			handView.mPointingArrow = (RectTransform)Child(hand, "Arrow").transform;
			handView.mNormalMouse = Child(hand, "NormalMouse");
			handView.mHaloMouse = Child(hand, "HaloMouse");
		}
	}
}
