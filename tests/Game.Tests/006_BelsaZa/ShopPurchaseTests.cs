using System;
using System.Collections.Generic;
using System.IO;
using BelsaZa;
using CoreEngine.BundleManager;
using StateMachine;
using UnityEngine;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Shop: a cash pack bought from its market card goes through StoreWrapper to the Google Play
	/// store, which answers every purchase unpaid. The conversion deals the shop offers follow the
	/// signed-in user.
	/// </summary>
	[Collection("Engine")]
	public class ShopPurchaseTests
	{
		public ShopPurchaseTests()
		{
			TestEngine.Reset("ShopPurchaseTests");
		}

		[Fact]
		public void UnpaidPackGrantsNoCashAndEndsThePurchaseAsFailed()
		{
			Application.platform = RuntimePlatform.Android;
			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			var user = TaldavexSingleton.Context.CurrentUser.Get();
			int cashBefore = user.Cash.Get();
			new GameObject("PurchaseWatcher").AddComponent<PurchaseWatcher>();
			EngineHost.Step();
			// The watcher started billing and the store said it is supported.
			Assert.True(StoreWrapper.BillingSupported);

			string failedProduct = null;
			Action<string, string> onFailed = (productId, error) => failedProduct = productId;
			StoreWrapper.PurchaseFailedEvent += onFailed;
			var pack = new MarketItem.Item { mUID = "CashPack1", mProductId = "com.game.cashpack1", mType = "Cash", mResource_1 = "Cash", mQuantity_1 = 100 };
			var market = new MarketPopUpModel(ResourceType.Cash);
			var card = new MarketItemCardModel(pack, market.OnItemBought, market.OnItemBoughtWithDexterDollars, () => { });

			card.TriggerItemBought();
			EngineHost.RunFrames(3);
			StoreWrapper.PurchaseFailedEvent -= onFailed;

			Assert.Equal("com.game.cashpack1", failedProduct);
			// The card's purchase callback ran for the failure: the market is free again.
			Assert.False(MarketController.IsMarketBusy);
			Assert.Equal(cashBefore, user.Cash.Get());
			Assert.False(user.HasPlayerAlreadyBought.Get());
		}

		[Fact]
		public void PaidPackWhoseReceiptTheServerRefusesGrantsNoCash()
		{
			Application.platform = RuntimePlatform.Android;
			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			var user = TaldavexSingleton.Context.CurrentUser.Get();
			int cashBefore = user.Cash.Get();
			new GameObject("PurchaseWatcher").AddComponent<PurchaseWatcher>();
			EngineHost.Step();

			string failedProduct = null, failedError = null;
			Action<string, string> onFailed = (productId, error) => { failedProduct = productId; failedError = error; };
			StoreWrapper.PurchaseFailedEvent += onFailed;
			var warnings = new List<string>();
			EngineHost.LogSink = (type, text) => { if (type == LogType.Warning) lock (warnings) warnings.Add(text); };
			// The store answers paid; only the receipt check stands between the purchase and the cash.
			GoogleIAB.TestPurchaseAnswer = (sku, payload) => new GooglePurchase { productId = sku, originalJson = "{\"productId\":\"" + sku + "\"}", signature = "test-signature", developerPayload = payload, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
			var pack = new MarketItem.Item { mUID = "CashPack2", mProductId = "com.game.cashpack2", mType = "Cash", mResource_1 = "Cash", mQuantity_1 = 100 };
			var market = new MarketPopUpModel(ResourceType.Cash);
			var card = new MarketItemCardModel(pack, market.OnItemBought, market.OnItemBoughtWithDexterDollars, () => { });
			try
			{
				card.TriggerItemBought();
				// The receipt goes to the local game server; its answer comes back on a later frame.
				Assert.True(EngineHost.RunUntil(() => failedProduct != null, 300));
			}
			finally
			{
				GoogleIAB.TestPurchaseAnswer = null;
				EngineHost.LogSink = null;
				StoreWrapper.PurchaseFailedEvent -= onFailed;
			}

			Assert.Equal("com.game.cashpack2", failedProduct);
			// A refused receipt fails with no store error, unlike the store's own unpaid answer; the
			// server answered (no request failure was logged).
			Assert.Equal(string.Empty, failedError);
			Assert.DoesNotContain("receipt validation fail", warnings);
			Assert.False(MarketController.IsMarketBusy);
			Assert.Equal(cashBefore, user.Cash.Get());
			Assert.False(user.HasPlayerAlreadyBought.Get());
		}

		[Fact]
		public void UserWhoseConversionDealsHaveNotStartedSeesNoDealOfThePreviousUser()
		{
			// The deal flow (bundle content): the first node is resolved at once, a declined
			// starter pack leads to an instant deal.
			var flow = new MinigameTests.Prefabs();
			flow.mAssets["DynamicConversion"] = new TextAsset(
				"Id;Content;IsFlag;Wait;Duration;JumpOnAccept;JumpOnFlag;JumpOnDeny\n" +
				"Start;;0;0:0;0:0;Deal;;Deal\n" +
				"Deal;Deal_CashPack;0;0:0;0:0;Deal;;Deal\n");
			var config = ScriptableObject.CreateInstance<DynamicConversionSystemConfig>();
			SetField(config, "mFirstDCSNodeName", "Start");
			SetField(config, "mPackageCostCutoff", 20f);
			SetField(config, "mMinnowWarpDaysPlayed", 3f);
			var userA = TestGame.Start(ScriptableObject.CreateInstance<ToggleConfig>(), config);
			AssetLoader.RegisterAssetLoaderHandler(flow);
			try
			{
				new GameObject("DynamicConversionSystem").AddComponent<DynamicConversionSystem>();

				// User A's conversion deals have started: the game loads the flow and offers the deal.
				userA.GetDynamicConversionData().DynamicConversionSystemStarted.Set(true);
				DynamicConversionSystem.Init();
				Assert.Equal("Deal_CashPack", DynamicConversionSystem.CurrentDeal);

				// Another user signs in on this device; their deals have not started.
				var ctx = TaldavexSingleton.Context;
				ctx.BecomeUser("dcs_user_b", new SaveData.UserData("dcs_user_b"), false, false).Done();
				Assert.False(DynamicConversionSystem.IsSystemStarted);

				// The game reports no deal for them, not user A's.
				Assert.Equal(string.Empty, DynamicConversionSystem.CurrentDeal);
				Assert.False(DynamicConversionSystem.IsInstantDeal);
			}
			finally
			{
				AssetLoader.UnregisterAssetLoaderHandler(flow);
			}
		}
	}
}
