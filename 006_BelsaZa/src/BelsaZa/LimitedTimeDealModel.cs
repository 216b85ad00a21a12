/*
 * Holds one conversion deal and handles buying it. The deal constructor prices the deal and builds
 * a map from lower-case resource names to grant actions. Buy checks the network and billing, then
 * registers a purchase callback keyed by product id. PurchaseSuccess grants the bundle, logs it,
 * advances the starter-pack or dynamic-conversion state, saves and raises OnPurchaseSuccessful.
 * mIsBuying blocks overlapping purchases and is cleared when the store callback runs, when billing
 * is unsupported, or by the callback passed to the connection-failure view. DealConsumeFallback
 * repeats the same grant and state update for a purchase identified only by its developer payload.
 */
using System;
using System.Collections.Generic;
using Taldavex;
using Taldavex.Data;
using Taldavex.Extension;
using Taldavex.Utils;
using CoreEngine.Analytics;
using CoreEngine.ExcelReader;
using CoreEngine.Loader;
using CoreEngine.Store;
using CoreEngine.Store.Payload;
using CoreEngine.Trackable;
using CoreEngine.UI;
using CoreEngine.Utils;
using SaveData;
using UnityEngine;

namespace BelsaZa
{
	public sealed class LimitedTimeDealModel : IGUIModel, ILimitedTimeDealModel
	{
		private ConversionDeal.DealItem mDeal;
		/// <summary>
		/// Keys are lower-case resource names and lookups are case-sensitive, so a deal naming a
		/// resource in another case grants nothing for it.
		/// </summary>
		private Dictionary<string, Action<int>> mFunctionMap;
		private bool mIsBuying;
		/// <summary>
		/// Filled by each grant and passed to LogMultiplePurchase; Add throws on a repeated key, so
		/// one grant cannot name the same resource in two slots.
		/// </summary>
		private Dictionary<string, int> mPurchaseMetrics = new Dictionary<string, int>();
		private event Action mOnPurchaseSuccessful = () => { };

		/// <summary>
		/// Leaves mDeal and mFunctionMap null; only the deal constructor prepares the model for
		/// buying or granting.
		/// </summary>
		public LimitedTimeDealModel()
		{
		}

		public LimitedTimeDealModel(ConversionDeal.DealItem deal)
		{
			mDeal = deal;
			SetPrices();
			FillResourceFunctionMap();
		}

		public event Action OnPurchaseSuccessful
		{
			add { mOnPurchaseSuccessful += value; }
			remove { mOnPurchaseSuccessful -= value; }
		}

		public ConversionDeal.DealItem Deal { get { return mDeal; } }

		public TimeSpan RemainingTime
		{
			get
			{
				if(SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive())
					return new TimeSpan((long)(SwrveConfig.Get<StarterPackBundlePackConfig>().TimeLeft() * TimeSpan.TicksPerHour));
				return StateMachine.DynamicConversionSystem.DurationRemaining;
			}
		}

		public bool IsBuying { get { return mIsBuying; } }

		private void SetPrices()
		{
			MarketItem.SetupDeal(mDeal);
		}

		public void Buy()
		{
			if(mIsBuying) return;

			mIsBuying = true;

			// Without a full connection, the failure view is shown and mIsBuying stays set until
			// the callback passed with it runs, so repeated taps cannot start purchases meanwhile.
			if(NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
			{
				PromiseExtensions.Done(GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), () => { mIsBuying = false; }));
				return;
			}

			if(StoreWrapper.BillingSupported)
			{
				// The callback is registered before the purchase starts so the result is routed
				// back here; the deal UID goes out as developer payload, which DealConsumeFallback
				// later uses to find the deal again.
				PurchaseWatcher.RegisterProductCallback(Deal.ProductId, PurchaseSuccess);
				PurchaseWatcher.DeveloperPayload = Deal.mUID;
				StoreWrapper.PurchaseProduct(Deal.ProductId);
			}
			else
			{
				StoreUtils.ShowBillingNotSupported();
				mIsBuying = false;
			}
		}

		private void PurchaseSuccess(string productId, PurchaseWatcher.ProductStatus status, string receip, string receipSignature)
		{
			// Only a successful status grants anything; any other status falls through to clearing
			// the callback and the flag, so the player can try again.
			if(status == PurchaseWatcher.ProductStatus.SUCCESS)
			{
				GivePurchaseContent();
				// Logged after granting because the grant is what fills mPurchaseMetrics.
				ResourcesHelper.LogMultiplePurchase(productId, receip, mPurchaseMetrics, receipSignature);

				StarterPackBundlePackConfig starterPackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();
				// Buying the starter pack's target bundle ends the starter pack and starts the
				// dynamic conversion system; any other deal counts as an accepted offer in it.
				if(starterPackConfig.TargetBundle == Deal.mUID)
				{
					starterPackConfig.DisableStarterPack();
					TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().DynamicConversionSystemStarted.Set(true);
					StateMachine.DynamicConversionSystem.Init();
				}
				else
				{
					StateMachine.DynamicConversionSystem.LogPurchase();
					StateMachine.DynamicConversionSystem.AcceptOffer();
				}

				// Saved before the event fires, because the presenter's subscriber closes the view
				// in response.
				TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
				mOnPurchaseSuccessful();
			}
			PurchaseWatcher.ClearProductCallback(Deal.ProductId);
			mIsBuying = false;
		}

		private void GivePurchaseContent()
		{
			GiveResourceToPlayer(Deal.Resource_1, Deal.Quantity_1);
			// Slots 2 and 3 are skipped when they name None in any case, while slot 1 is always
			// passed on.
			if(!Deal.Resource_2.Equals(EconomyConfig.EnergyPackType.None.ToString(), StringComparison.OrdinalIgnoreCase))
				GiveResourceToPlayer(Deal.Resource_2, Deal.Quantity_2);
			if(!Deal.Resource_3.Equals(EconomyConfig.EnergyPackType.None.ToString(), StringComparison.OrdinalIgnoreCase))
				GiveResourceToPlayer(Deal.Resource_3, Deal.Quantity_3);
		}

		private void GiveResourceToPlayer(string resourceName, int quantity)
		{
			// Names missing from the map are skipped without error.
			if(mFunctionMap.ContainsKey(resourceName))
				mFunctionMap[resourceName](quantity);
		}

		private void FillResourceFunctionMap()
		{
			mFunctionMap = new Dictionary<string, Action<int>>
			{
				{ EconomyConfig.EnergyPackType.Small.ToString().ToLower(), qty => ConsumableGiven(EconomyConfig.EnergyPackType.Small, qty) },
				{ EconomyConfig.EnergyPackType.Medium.ToString().ToLower(), qty => ConsumableGiven(EconomyConfig.EnergyPackType.Medium, qty) },
				{ EconomyConfig.EnergyPackType.Large.ToString().ToLower(), qty => ConsumableGiven(EconomyConfig.EnergyPackType.Large, qty) },
				{ ResourceType.Cash.ToString().ToLower(), qty => ResourceGiven(ResourceType.Cash, qty) },
				{ ResourceType.SocialCoins.ToString().ToLower(), qty => ResourceGiven(ResourceType.SocialCoins, qty) }
			};
		}

		private void ConsumableGiven(EconomyConfig.EnergyPackType pack, int quantity)
		{
			InventoryData.AddInventoryItem(pack, quantity, false);
			mPurchaseMetrics.Add(pack.ToString().ToLower() + "_energy", quantity);
		}

		private void ResourceGiven(ResourceType type, int quantity)
		{
			ResourcesHelper.GiveResource(type, quantity, false, false);
			if(type == ResourceType.Cash)
				mPurchaseMetrics.Add("ruby", quantity);
			else
				mPurchaseMetrics.Add(type.ToString().ToLower(), quantity);
		}

		public void Dispose()
		{
		}

		public void DenyOffer()
		{
			StateMachine.DynamicConversionSystem.DenyOffer();
			// Saved at once, so the denial persists even if the view closes without another save.
			TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
		}

		public static void DealConsumeFallback(PurchaseConsumeFallback.Purchase purchase)
		{
			// The payload holds the deal UID set in Buy; this path grants and updates state
			// without touching mIsBuying, the product callback or OnPurchaseSuccessful.
			ConversionDeal.DealItem deal = SwrveConfig.Get<ConversionDeal>().GetInstance(purchase.DeveloperPayload) as ConversionDeal.DealItem;

			LimitedTimeDealModel model = new LimitedTimeDealModel(deal);
			model.GivePurchaseContent();
			ResourcesHelper.LogMultiplePurchase(deal.ProductId, purchase.OriginalJson, model.mPurchaseMetrics, purchase.Signature);

			StarterPackBundlePackConfig starterPackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();
			if(starterPackConfig.TargetBundle == deal.mUID)
			{
				starterPackConfig.DisableStarterPack();
				TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().DynamicConversionSystemStarted.Set(true);
				StateMachine.DynamicConversionSystem.Init();
			}
			else
			{
				StateMachine.DynamicConversionSystem.LogPurchase();
				StateMachine.DynamicConversionSystem.AcceptOffer();
			}

			TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
		}
	}
}
