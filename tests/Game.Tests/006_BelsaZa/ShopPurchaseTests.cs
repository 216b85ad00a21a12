using System;
using System.IO;
using BelsaZa;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Shop: a cash pack bought from its market card goes through StoreWrapper to the Google Play
	/// store, which answers every purchase unpaid.
	/// </summary>
	[Collection("Engine")]
	public class ShopPurchaseTests
	{
		public ShopPurchaseTests()
		{
			Part006.TestGame.WaitForSaves();
			EngineHost.Reset(Path.Combine(Path.GetTempPath(), "GameTests", "ShopPurchaseTests", Guid.NewGuid().ToString("N")));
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
	}
}
