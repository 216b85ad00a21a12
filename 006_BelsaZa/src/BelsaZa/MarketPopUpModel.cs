using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Taldavex;
using Taldavex.Data;
using Taldavex.Promise;
using UnityEngine;
using BelsaZa;
using BelsaZa.Extensions;
using FenteRa.Analytics;
using SaveData;

namespace BelsaZa
{
	public sealed class MarketPopUpModel : IDisposable, IGUIModel, IMarketPopUpModel
	{
		public static bool MarketIsInPromotion = false;

		private List<MarketItem.Item> mEnergyItems = new List<MarketItem.Item>();
		private List<MarketItem.Item> mCashItems = new List<MarketItem.Item>();

		private IResourceTranslationController mResourceController;
		private Dictionary<ResourceType, ResourceDelayedPayload> mPayloads = new Dictionary<ResourceType, ResourceDelayedPayload>();

		private Dictionary<string, object> mPriceTable;
		private MarketItemCardBannerModel mBannerTargetModel;
		private MarketItemCardStarterPackModel mStarterPackTargetModel;
		private bool mBuyFeedBackInProgress;

		private Action mOnCloseClicked = () => { };
		private Action mOnNotEnoughCash = () => { };
		private Action mOnStarterPackBought = () => { };
		private Action mOnPricesUpdated = () => { };

		/// <summary>
		/// Initializes a new instance of the <see cref="BelsaZa.MarketPopUpModel"/> class.
		/// </summary>
		public MarketPopUpModel() {
			Initialize();
		}

		public MarketPopUpModel(ResourceType type) {
			MarketType = type;
		}


		/// <summary>
		/// Should be called when the close button is clicked.
		/// </summary>
		public event Action OnCloseClicked {
			add { mOnCloseClicked += value;  }
			remove { mOnCloseClicked -= value; }
		}

		public event Action OnNotEnoughCash {
			add { mOnNotEnoughCash += value; }
			remove { mOnNotEnoughCash -= value; }
		}

		public event Action OnPricesUpdated {
			add {
				mOnPricesUpdated += value;
			}
			remove {
				mOnPricesUpdated -= value;
			}
		}


		private string BannerUID {
			get {
				if (MarketType == ResourceType.Cash) {
					return SwrveConfig.Get<MarketCashBundlePackConfig>().TargetBundle;
				}
				return SwrveConfig.Get<MarketEnergyBundlePackConfig>().TargetBundle;
			}
		}

		public ResourceType MarketType {
			get;
			private set;
		}

		public IResourceTranslationController ResourceController {
			set {
				mResourceController = value;
			}

			get {
				return mResourceController;
			}
		}

		public List<MarketItem.Item> GetMarketItems() {
			if (MarketType == ResourceType.Cash) {
				return mCashItems;
			}

			return mEnergyItems;
		}

		/// <summary>
		/// Init model.
		/// </summary>
		private void Initialize() {
			MarketItem lMarketItem = SwrveConfig.Get<MarketItem>();
			List<MarketItem.Item> lList = lMarketItem.GetAllInstance().ConvertAll((i) => (MarketItem.Item)i);
			string cashString = ResourceType.Cash.ToString ();
			foreach (var item in lList) {
				if (item.mUID.Contains ("Cash")) {
					continue;
				}
				if (item.Type.Equals (cashString, StringComparison.OrdinalIgnoreCase)) {
					mCashItems.Add (item);
				} else {
					mEnergyItems.Add (item);		
				}
			}
			SetPrices();
		}

		public void OnItemBought(MarketItem.Item boughtItem) {

			SaveData.UserData lUser = TaldavexSingleton.Context.CurrentUser.Get();
			var lHasPlayerAlreadyBought = lUser.HasPlayerAlreadyBought;
			if(!lHasPlayerAlreadyBought.Get())
				lHasPlayerAlreadyBought.Set(true);

			PlayBuyingFx(boughtItem);
			ProcessTransaction(boughtItem);

			if (MarketType == ResourceType.Cash) {
				string productLog = string.Format("Markets;Ruby;ItemBought", this.MarketType.ToString());
				#if UNITY_EDITOR
				Debug.LogFormat("Log event: {0}", productLog);
				#endif
				Dictionary<string, object> buyParams = new Dictionary<string, object>();
				buyParams.Add("ProductID", boughtItem.mUID);
				FenteRaAnalytics.LogEvent(productLog, buyParams);
			} else {
				string productLog = string.Format("Markets;{0};ItemBought", this.MarketType.ToString());
				#if UNITY_EDITOR
				Debug.LogFormat("Log event: {0}", productLog);
				#endif
				Dictionary<string, object> buyParams = new Dictionary<string, object>();
				buyParams.Add("ProductID", boughtItem.mUID);
				FenteRaAnalytics.LogEvent(productLog, buyParams);
			}

		}

		public void OnItemBoughtWithDexterDollars(MarketItem.Item boughtItem) {
			ProcessTransaction(boughtItem);

			if (MarketType == ResourceType.Cash) {
				string productLog = string.Format("Markets;Ruby;ItemBought", this.MarketType.ToString());
				#if UNITY_EDITOR
				Debug.LogFormat("Log event: {0}", productLog);
				#endif
				Dictionary<string, object> buyParams = new Dictionary<string, object>();
				buyParams.Add("ProductID", boughtItem.mUID);
				FenteRaAnalytics.LogEvent(productLog, buyParams);
			} else {
				string productLog = string.Format("Markets;{0};ItemBought", this.MarketType.ToString());
				#if UNITY_EDITOR
				Debug.LogFormat("Log event: {0}", productLog);
				#endif
				Dictionary<string, object> buyParams = new Dictionary<string, object>();
				buyParams.Add("ProductID", boughtItem.mUID);
				FenteRaAnalytics.LogEvent(productLog, buyParams);
			}
		}

        private void PlayBuyingFx(MarketItem.Item item) {
            // Custom FX handle
            int cashAmount = item.GetCashAmount();
            if (cashAmount > 0) {
				mResourceController.InventoryItemBeenUsed(ResourceType.Cash, cashAmount, () => { }, () => { });
			}
        }

        private void ProcessTransaction(MarketItem.Item marketItem) {
            StarterPackBundlePackConfig lStarterPackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();
            if (lStarterPackConfig.TargetBundle == marketItem.mUID) {
                lStarterPackConfig.DisableStarterPack();
                TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().DynamicConversionSystemStarted.Set(true);
                StateMachine.DynamicConversionSystem.Init();
                mOnStarterPackBought();
            }
            InventoryData lInventory = TaldavexSingleton.Context.CurrentUser.Get().GetInventoryData();
            int lEnergyGainS = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Small);
            int lEnergyGainM = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Medium);
            int lEnergyGainL = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Large);

            if (lEnergyGainS > 0) {
                lInventory.AddEnergyItem(EconomyConfig.EnergyPackType.Small, lEnergyGainS);
            }
            if (lEnergyGainM > 0) {
                lInventory.AddEnergyItem(EconomyConfig.EnergyPackType.Medium, lEnergyGainM);
            }
            if (lEnergyGainL > 0) {
                lInventory.AddEnergyItem(EconomyConfig.EnergyPackType.Large, lEnergyGainL);
            }

            if (string.Equals(marketItem.mResource_1, ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase) == true) {
				AddPayload (marketItem.Quantity_1, ResourceType.Cash);
				ApplyPayloads();
				mBuyFeedBackInProgress = false;
			}
			if (string.Equals(marketItem.mResource_2, ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase) == true) {
				AddPayload (marketItem.Quantity_2, ResourceType.Cash);
				ApplyPayloads();
				mBuyFeedBackInProgress = false;
			}
			if (string.Equals(marketItem.mResource_3, ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase) == true) {
				AddPayload (marketItem.Quantity_3, ResourceType.Cash);
				ApplyPayloads();
				mBuyFeedBackInProgress = false;
			}

			TaldavexSingleton.Context.Save(false);
        }

        private void AddPayload (int amount, ResourceType type){
			if(mBuyFeedBackInProgress)
				ResourcesHelper.GiveResource (type, amount);
			else if(!mPayloads.ContainsKey(type))
				mPayloads[type] = ResourcesHelper.GiveResourceWithPayload (type, amount, true) as ResourceDelayedPayload;
			else
				mPayloads[type].AddPayloadAmount(amount);
		}

		private void OnFeedBackCompleted(){
			mBuyFeedBackInProgress = false;
		}

		private void ApplyPayloads(){
			if(mBuyFeedBackInProgress){
				return;
			}
			foreach (ResourceType dType in Enum.GetValues(typeof(ResourceType))){
				if(mPayloads.ContainsKey(dType))
					mPayloads[dType].Apply();
			}
			mPayloads.Clear();
			mBuyFeedBackInProgress = true;
		}

		public void OnInventoryItemUsed(EconomyConfig.EnergyPackType packType) {
			SaveData.InventoryData lInventory = TaldavexSingleton.Context.CurrentUser.Get().GetInventoryData();
			FTUEUtils.FTUEData.DidUseMarketInventory.Set(true);
			lInventory.AddEnergyItem(packType, -1);
			int gainAmount = SwrveConfig.Get<EconomyConfig>().GetPackData(packType).mEnergyGain;
			FenteRaAnalytics.CurrencyGiven("energy", gainAmount);
			AddPayload(gainAmount, ResourceType.Energy);
		}

		public void TriggerInventoryUsedFeedback(EconomyConfig.EnergyPackType packType){
			int energyAmount = SwrveConfig.Get<EconomyConfig>().GetPackData(packType).mEnergyGain;
			mResourceController.InventoryItemBeenUsed(ResourceType.Energy, energyAmount, OnFeedBackCompleted, ApplyPayloadWithSave);
			ReportInventoryAchievements();
		}

		public void Dispose() {
			mResourceController = null;
			mOnStarterPackBought = null;
		}

		public void SetPrices() {
			foreach (MarketItem.Item item in mCashItems) {
				MarketItem.SetupDeal(item);
			}
			mOnPricesUpdated ();
		}


        public void LaunchVideoAdAnimation(Action onTrigger, Action onAnimEnd, int quantity, ResourceType resourceType) {
			mResourceController.InventoryItemBeenUsed(resourceType, quantity, onAnimEnd, onTrigger);
        }

		public static void MarketConsumeFallback(PurchaseConsumeFallback.Purchase purchase) {

			List<MarketItem.Item> lItems = SwrveConfig.Get<MarketItem>().GetAllInstance().ConvertAll((i) => (MarketItem.Item)i);
			MarketItem.Item lItem = lItems.Find(i => { return i.mProductId == purchase.ProductId; });

			ResourcesHelper.LogMultiplePurchase(purchase.ProductId, purchase.OriginalJson, MarketItemCardModel.FormateCurrencyDictionary(lItem), purchase.Signature);
			if (StateMachine.DynamicConversionSystem.HasDealAvailable && lItem.mUID == StateMachine.DynamicConversionSystem.CurrentDeal)
			{
				StateMachine.DynamicConversionSystem.LogPurchase();
				StateMachine.DynamicConversionSystem.AcceptOffer();
			}

			StarterPackBundlePackConfig lStarterPackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();
			if (purchase.ProductId.Equals(lStarterPackConfig.TargetBundle))
			{
				string productLog = "Markets.StarterPack.Clicked";
				Dictionary<string, object> buyParams = new Dictionary<string, object>();
				buyParams.Add("TimeLeft", (int)(lStarterPackConfig.TimeLeft()));
				FenteRaAnalytics.LogEvent(productLog, buyParams);
			}

			SaveData.UserData lUser = TaldavexSingleton.Context.CurrentUser.Get();
			var lHasPlayerAlreadyBought = lUser.HasPlayerAlreadyBought;
			if(!lHasPlayerAlreadyBought.Get())
				lHasPlayerAlreadyBought.Set(true);

			ResourceType resType = purchase.DeveloperPayload == ResourceType.Energy.ToString() ? ResourceType.Energy : ResourceType.Cash;
            if (resType == ResourceType.Cash) {
				string productLog = string.Format("Markets;Ruby;ItemBought", resType);
				#if UNITY_EDITOR
				Debug.LogFormat("Log event: {0}", productLog);
				#endif
				Dictionary<string, object> buyParams = new Dictionary<string, object>();
				buyParams.Add("ProductID", lItem.mUID);
				FenteRaAnalytics.LogEvent(productLog, buyParams);
			} else {
				string productLog = string.Format("Markets;{0};ItemBought", resType);
				#if UNITY_EDITOR
				Debug.LogFormat("Log event: {0}", productLog);
				#endif
				Dictionary<string, object> buyParams = new Dictionary<string, object>();
				buyParams.Add("ProductID", lItem.mUID);
				FenteRaAnalytics.LogEvent(productLog, buyParams);
			}

            MarketPopUpModel lMarketModels = new MarketPopUpModel(resType);
			lMarketModels.ProcessTransaction(lItem);
        }

		public void OnOfferWallCreditReceived(int credits){
			if(credits > 0){
				OfferWallRewardModel offerWallReward = new OfferWallRewardModel(credits, mResourceController);
				IPromise promise = GUIManager.ShowUI<OfferWallRewardView>(offerWallReward);
				promise.Done();

				string productLog = "Offerwall;Completed";
				Dictionary<string, object> buyParams = new Dictionary<string, object>();
				buyParams.Add("credits", credits);
				FenteRaAnalytics.LogEvent(productLog, buyParams);

				UserData lUser = TaldavexSingleton.Context.CurrentUser.Get();
				lUser.GetMetricsData().TotalOfferwallEnergyReceived.Value += credits;

				mOnCloseClicked();
			}
		}

		/// <summary>
		/// Handle start status of the starter pack if player didn't saw the end of the starter pack timer while app was closed.
		/// </summary>
		public void CheckForStarterPackEnd()
        {
			UserData lUser = TaldavexSingleton.Context.CurrentUser.Get();
            if (lUser.GetDynamicConversionData().DynamicConversionSystemStarted.Get() == false && 
                lUser.GetMetricsData().StarterPackFirstInAppSeen.Get() == true && 
                SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive() == false)
            {
                lUser.GetDynamicConversionData().DynamicConversionSystemStarted.Set(true);
                StateMachine.DynamicConversionSystem.Init();
                TaldavexSingleton.Context.Save(false);
            }
        }

        public List<MarketItemCardModel> SetupMarketItem(
				  Action refreshMarket,
				  Action<MarketItem.Item> onItemBought, 
				  Action<MarketItem.Item> onItemBoughtWithDexterDollars,
				ResourceType type) {
			MarketType = type;
			mBannerTargetModel = null;
			mStarterPackTargetModel = null;

			if (MarketType != ResourceType.Energy && MarketType != ResourceType.Cash) {
				return new List<MarketItemCardModel>();
			}

			List<MarketItem.Item> lItems = GetMarketItems();
			lItems.Sort();

			// Start pack part.
			StarterPackBundlePackConfig lStarterPackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();
			// List in which we store items positions for comparison, avoid to have same positions. Poc only.
			List<int> lItemsPosition = new List<int>();
			List<MarketItemCardModel> lMarketItems = new List<MarketItemCardModel>();

			if(MarketType == ResourceType.Cash && MarketController.IsGrinder() && OfferwallManager.IsOfferWallAvailable)
			{
				MarketItemCardOfferWallModel cardOfferWallModel = new MarketItemCardOfferWallModel(OnOfferwallClosed);
				lMarketItems.Add(cardOfferWallModel);
			}

			if(MarketType == ResourceType.Cash && lStarterPackConfig.IsActive())
			{
				mOnStarterPackBought = refreshMarket;

				MarketItem.Item lStarterPackItem = SwrveConfig.Get<ConversionDeal>().GetInstance(lStarterPackConfig.TargetBundle) as MarketItem.Item;

				MarketItem.SetupDeal(lStarterPackItem);
				mStarterPackTargetModel = new MarketItemCardStarterPackModel(lStarterPackItem, onItemBought, onItemBoughtWithDexterDollars, mOnNotEnoughCash);
				lMarketItems.Insert(0, mStarterPackTargetModel); // Starter pack always first of list.
			}

			// Next items(cash will always be in first postoion item if exist.)
			foreach (var item in lItems) {
				if (lItemsPosition.Contains(item.Position)) {
					Debug.LogWarning("Emplacement already taken by another item, ProductID : [" + item.mUID + "] for position : [" + item.Position + "], skipping item...");
					continue;
				} else {
					MarketItemCardModel model = new MarketItemCardModel(item, onItemBought, onItemBoughtWithDexterDollars, mOnNotEnoughCash);

					bool isBanner = string.Equals(item.mUID, BannerUID, StringComparison.OrdinalIgnoreCase);
					bool isMarketInPromotion = SwrveConfig.Get<ToggleConfig>().TargetMarketInPromotion.Equals(MarketType.ToString(), StringComparison.OrdinalIgnoreCase);
					if (isBanner && isMarketInPromotion) {
						mBannerTargetModel = new MarketItemCardBannerModel(item, onItemBought, onItemBoughtWithDexterDollars, mOnNotEnoughCash, null);
						if(mStarterPackTargetModel == null)
							lMarketItems.Insert(0, mBannerTargetModel); // Banner target first of list when there is no starter pack.
					}

					if (item.Position >= 0) {
						lMarketItems.Add(model);
						lItemsPosition.Add(item.Position);
					} else if (model.IsFreeDeal() && !TaldavexSingleton.Context.CurrentUser.Get().HasPlayerConsumeFreeDeal.Get()) {
						model = new MarketItemCardFreeModel(item, onItemBoughtWithDexterDollars);
						// Start pack need to be handle before dynamic conversion item.
						if (mStarterPackTargetModel != null || mBannerTargetModel != null)
							lMarketItems.Insert(1, model);
						else
							lMarketItems.Insert(0, model); // Free deal always first of list.
					}
				}
			}

			// Dynamic conversion system part.
			if (MarketType == ResourceType.Cash && StateMachine.DynamicConversionSystem.HasDealAvailable) {
				if (StateMachine.DynamicConversionSystem.CurrentDealDuration.Ticks > 0) {
					string deal = StateMachine.DynamicConversionSystem.CurrentDeal;
					ConversionDeal.DealItem lDealItem = SwrveConfig.Get<ConversionDeal>().GetInstance(deal) as ConversionDeal.DealItem;
					lDealItem.Duration = StateMachine.DynamicConversionSystem.CurrentDealDuration;

					MarketItem.SetupDeal(lDealItem);
					MarketItemCardBannerModel bannerModel = new MarketItemCardBannerModel(lDealItem, onItemBought, onItemBoughtWithDexterDollars, mOnNotEnoughCash, TimeLeftInString);
					lMarketItems.Insert(0, bannerModel);
				}
			}


			return lMarketItems;
		}

		/// <summary>
		/// Transforms given TimeSpan object into a readable string in the HH:MM:SS
		/// </summary>
		/// <returns>String value.</returns>
		private string TimeLeftInString() {
			if (StateMachine.DynamicConversionSystem.DurationRemaining.Ticks <= 0)
				return string.Empty;

			return StringFromTimespan(StateMachine.DynamicConversionSystem.DurationRemaining);
		}

		/// <summary>
		/// Transforms given TimeSpan object into a readable string in the HH:MM:SS
		/// </summary>
		/// <returns>String value.</returns>
		public static string StringFromTimespan(TimeSpan t) {
			StringBuilder sb = new StringBuilder();
			sb.Insert(0, t.Seconds);
			if (sb.Length == 1)
				sb.Insert(0, '0');
			
			sb.Insert(0, ':');
			sb.Insert(0, t.Minutes);
			if (sb.Length == 4)
				sb.Insert(0, '0');
			
			sb.Insert(0, ':');
			sb.Insert(0, t.Hours + (24 * t.Days));
			if (sb.Length == 7)
				sb.Insert(0, '0');

			return sb.ToString();
		}

		private void OnOfferwallClosed()
		{
			OfferwallManager.FetchOfferWallRewards(OnOfferwallCreditsReceived);
		}

		private void OnOfferwallCreditsReceived(int credits)
		{
			OnOfferWallCreditReceived(credits);
		}

		private void ApplyPayloadWithSave(){
			bool wasFeedbackInProgress = mBuyFeedBackInProgress;
			ApplyPayloads();
			if (!wasFeedbackInProgress) {
				// if there is no feedback in progress we need to apply the payload and save
				// otherwise we apply the payload and save when the feedback complete
				TaldavexSingleton.Context.Save(false);
			}
		}

		private void ReportInventoryAchievements()
		{
			#if COREENGINE_PLAYSERVICE_ACHIEVEMENT
			AchievementManager.ReportCountAchievementById("usexenergyitemseasy", 1);
			AchievementManager.ReportCountAchievementById("usexenergyitems_step2", 1);
			AchievementManager.ReportCountAchievementById("usexenergyitemsmedium", 1);
			#endif
		}
	}
}
