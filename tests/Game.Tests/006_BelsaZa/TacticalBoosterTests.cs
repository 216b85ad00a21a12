using System;
using BelsaZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// A tactical booster used in a hidden-object scene (its button's click, OnBoosterActivation):
	/// one from the inventory is used first, else its cost in cash; the score multiplier then runs
	/// on the scene's model. Without either, the booster store is opened and nothing is taken.
	/// </summary>
	[Collection("Engine")]
	public class TacticalBoosterTests : IDisposable
	{
		private const int Cost = 30;

		public TacticalBoosterTests()
		{
			TestEngine.Reset("TacticalBoosterTests");
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		// The scene's controller with the model its view would be shown with, and the multiplier
		// booster on its button in the scene's booster bar.
		private static MultiplierTB StartScene(int cash, out Ho_SceneModel model, out TacticalBoosterButton button)
		{
			var user = TestGame.Start(ScriptableObject.CreateInstance<ho_config>(), ScriptableObject.CreateInstance<BoosterOfferConfig>());
			user.Cash.Set(cash);
			new GameObject("NavigationController").AddComponent<NavigationController>();
			var fsm = new GameObject("HiddenObjectScene").AddComponent<PlayMakerFSM>();
			var controller = fsm.gameObject.AddComponent<HiddenObjectSceneController>();
			model = new Ho_SceneModel(controller);
			SetField(controller, "mModel", model);

			var bar = new GameObject("TacticalBoosters", typeof(RectTransform)).AddComponent<TacticalBoostersView>();
			button = Child(bar.gameObject, "MultiplierButton").AddComponent<TacticalBoosterButton>();
			SetField(button, "mButton", Child(button.gameObject, "Button").AddComponent<Button>());
			SetField(button, "mBackground", Child(button.gameObject, "Background").AddComponent<Image>());
			SetField(button, "mInventoryBackground", Child(button.gameObject, "InventoryBackground").AddComponent<Image>());
			var animation = button.gameObject.AddComponent<Animation>();
			animation.AddClip(new AnimationClip(), "Shake");
			SetField(button, "mAnimation", animation);
			var booster = Child(bar.gameObject, "Multiplier").AddComponent<MultiplierTB>();
			booster.Initialize(bar, button, Cost);
			return booster;
		}

		[Fact]
		public void UsePaysItsCostInCashAndRunsTheMultiplier()
		{
			Ho_SceneModel model;
			TacticalBoosterButton button;
			var booster = StartScene(100, out model, out button);

			booster.OnBoosterActivation();

			Assert.Equal(100 - Cost, TaldavexSingleton.Context.CurrentUser.Get().Cash.Get());
			Assert.True(model.IsMultiplierBoosterActive);
			// The button is off while the effect runs.
			Assert.False(button.Button.interactable);
		}

		[Fact]
		public void OneFromTheInventoryIsUsedBeforeCash()
		{
			Ho_SceneModel model;
			TacticalBoosterButton button;
			var booster = StartScene(100, out model, out button);
			var user = TaldavexSingleton.Context.CurrentUser.Get();
			TacticalBooster.AddOneBoosterToInventory(SaveData.BoosterInventory.TacticalBoosterType.Multiplier, false);
			// What the button shows of the inventory, as its change handler sets it.
			booster.Inventory = 1;

			booster.OnBoosterActivation();

			Assert.Equal(0, user.GetBoosterData().Amount(SaveData.BoosterInventory.TacticalBoosterType.Multiplier));
			Assert.Equal(100, user.Cash.Get());
			Assert.True(model.IsMultiplierBoosterActive);
		}

		[Fact]
		public void TooLittleCashAsksForTheBoosterStoreAndTakesNothing()
		{
			Ho_SceneModel model;
			TacticalBoosterButton button;
			var booster = StartScene(Cost - 1, out model, out button);
			LockInputManager.EnableGameplayInput();

			booster.OnBoosterActivation();

			// The store popup is asked for (its prefab is bundle content): gameplay input waits for it.
			Assert.True(LockInputManager.IsLocked);
			Assert.Equal(Cost - 1, TaldavexSingleton.Context.CurrentUser.Get().Cash.Get());
			Assert.False(model.IsMultiplierBoosterActive);
		}
	}
}
