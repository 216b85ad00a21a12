/*
 * Builds a fixed catalog of energy and cash market items, sorts them into two lists by type and
 * gives every item the same price. SetupMarketItem turns the list for the chosen market into card
 * models: a banner, a starter pack card or a free deal may be inserted at the front, and items
 * whose position is already taken are skipped. Purchases add energy packs to the player's
 * inventory and route cash through delayed payloads. The mBuyFeedBackInProgress flag decides
 * whether a reward is pooled for later or given at once. SetupMarketItem sets MarketType, which
 * GetMarketItems and the purchase analytics then read, so it should run before any purchase is
 * handled.
 */
using System;
using System.Collections.Generic;
using Taldavex.Promise;

namespace BelsaZa
{
    /// <summary>
    /// Defines the model for the mock market popup, this model assumes that the source item is always energy
    /// </summary>
    public sealed class MockMarketPopupModel
        : IDisposable
        , IGUIModel
        , IMarketPopUpModel
    {
        /// <summary>
        /// Each public event forwards to a private backing delegate. Those delegates start as empty
        /// delegates, so the class can invoke them without a null check.
        /// </summary>
        public event Action OnCloseClicked
        {
            add
            {
                mOnCloseClicked += value;
            }
            remove
            {
                mOnCloseClicked -= value;
            }
        }

        public event Action OnNotEnoughCash
        {
            add
            {
                mOnNotEnoughCash += value;
            }
            remove
            {
                mOnNotEnoughCash -= value;
            }
        }

        public event Action OnStarterPackBought
        {
            add
            {
                mOnStarterPackBought += value;
            }
            remove
            {
                mOnStarterPackBought -= value;
            }
        }

        public event Action OnPricesUpdated
        {
            add
            {
                mOnPricesUpdated += value;
            }
            remove
            {
                mOnPricesUpdated -= value;
            }
        }

        /// <summary>
        /// Set to Energy by the parameterless constructor and overwritten on every SetupMarketItem
        /// call. It picks the item list and the analytics event name.
        /// </summary>
        public ResourceType MarketType { get; private set; }

        /// <summary>
        /// Static, so one value is shared by every instance of the model.
        /// </summary>
        public static bool MarketIsInPromotion = false;

        /// <summary>
        /// Read only by SetupMarketItem. A starter pack card is built only when this is false.
        /// </summary>
        private bool HasPlayerBoughtStarterPack
        {
            get
            {
                return true;
            }
        }

        public IResourceTranslationController ResourceController
        {
            get
            {
                return mResourceController;
            }
            set
            {
                mResourceController = value;
            }
        }

        private IResourceTranslationController mResourceController;

        /// <summary>
        /// Filled once by Initialize. GetMarketItems returns these lists themselves, not copies, so
        /// sorting the result reorders the stored list.
        /// </summary>
        private List<MarketItem.Item> mEnergyItems = new List<MarketItem.Item>();
        private List<MarketItem.Item> mCashItems = new List<MarketItem.Item>();

        /// <summary>
        /// Holds at most one pending delayed payload per resource type. AddPayload adds amounts to
        /// it, and ApplyPayloads applies and clears it.
        /// </summary>
        private Dictionary<ResourceType, ResourceDelayedPayload> mPayloads = new Dictionary<ResourceType, ResourceDelayedPayload>();

        private Dictionary<string, object> mPriceTable;

        /// <summary>
        /// Empty delegates let the events be invoked even when nobody has subscribed.
        /// </summary>
        private Action mOnCloseClicked = delegate () { };
        private Action mOnNotEnoughCash = delegate () { };
        private Action mOnStarterPackBought = delegate () { };
        private Action mOnPricesUpdated = delegate () { };

        /// <summary>
        /// Featured cards found by the last SetupMarketItem call. Both are reset to null at the
        /// start of each call, and they decide where later cards are inserted.
        /// </summary>
        private MarketItemCardBannerModel mBannerTargetModel;
        private MarketItemCardStarterPackModel mStarterPackTargetModel;

        /// <summary>
        /// When true, AddPayload gives resources immediately and ApplyPayloads returns without
        /// doing anything. When false, rewards are pooled into mPayloads until the next
        /// ApplyPayloads.
        /// </summary>
        private bool mBuyFeedBackInProgress = false;

        /// <summary>
        /// With no resource controller set, PlayBuyingFx and the feedback methods skip their
        /// controller calls until ResourceController is assigned.
        /// </summary>
        public MockMarketPopupModel()
        {
            MarketType = ResourceType.Energy;

            Initialize();
        }

        /// <summary>
        /// Stores the controller used for buy and inventory feedback animations, then builds the
        /// same fixed catalog as the parameterless constructor.
        /// </summary>
        public MockMarketPopupModel(ResourceType type, IResourceTranslationController resourceController)
        {
            mResourceController = resourceController;
            Initialize();
        }

        /// <summary>
        /// Cash returns the cash list; any other market type falls back to the energy list.
        /// </summary>
        public List<MarketItem.Item> GetMarketItems()
        {
            if (MarketType == ResourceType.Cash)
                return mCashItems;
            return mEnergyItems;
        }

        /// <summary>
        /// Builds every catalog entry into one temporary list, then splits that list by type and
        /// sets prices. The order of the entries matters, because a stable sort keeps ties in their
        /// original order and SetupMarketItem keeps only the first item it meets at each position.
        /// </summary>
        private void Initialize()
        {
            List<MarketItem.Item> items = new List<MarketItem.Item>();
            // One item variable is reused, but each entry gets a fresh instance before its fields
            // are set, so the list never holds the same object twice.
            MarketItem.Item item = new MarketItem.Item();

            // Energy1
            item.mUID = "EnergyPack1";
            item.mProductId = "com.fentera.dexter.energypack1";
            item.mType = "energy";
            item.mResource_1 = "large";
            item.mQuantity_1 = 1;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 1;
            item.mInPromotion = 0;
            item.mImageName = "LargeEnergy";
            item.mPosition = 0;
            item.mTier = 4;
            item.mPrice = 500;
            item.mPriceRebate = 250;
            items.Add(item);

            //starter pack
            item = new MarketItem.Item();
            // A bundle of 4000 cash in slot 1 plus one large pack in slot 2. Its price and rebate
            // are zero, and ProcessTransaction gives both rewards.
            item.mUID = "EnergyStarterPack";
            item.mProductId = "com.fentera.dexter.energystarterpack";
            item.mType = "energy";
            item.mResource_1 = "cash";
            item.mQuantity_1 = 4000;
            item.mResource_2 = "large";
            item.mQuantity_2 = 1;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 0;
            item.mImageName = "LargeEnergy";
            // A negative position means this card is only placed by SetupMarketItem's starter pack
            // or free deal rules, not by the positional rule.
            item.mPosition = -1;
            item.mTier = 10;
            item.mPrice = 0;
            item.mPriceRebate = 0;
            items.Add(item);

            // free
            item = new MarketItem.Item();
            item.mUID = "FreeDeal";
            item.mProductId = string.Empty;
            item.mType = "energy";
            item.mResource_1 = "medium";
            item.mQuantity_1 = 1;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 0;
            item.mImageName = "MediumEnergy";
            // Negative position and an empty product id. SetupMarketItem adds it only if
            // IsFreeDeal holds, at index 0 or 1.
            item.mPosition = -1;
            item.mTier = -1;
            item.mPrice = 0;
            item.mPriceRebate = 0;
            items.Add(item);

            // Energy2
            item = new MarketItem.Item();
            // This uid is what SetupMarketItem matches to build the banner card. Because its
            // position is 2, it also gets a regular card.
            item.mUID = "EnergyPack3";
            item.mProductId = "com.fentera.dexter.energypack1";
            item.mType = "energy";
            item.mResource_1 = "large";
            item.mQuantity_1 = 5;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 0;
            item.mImageName = "LargeEnergy";
            item.mPosition = 2;
            item.mTier = 4;
            item.mPrice = 500;
            item.mPriceRebate = 250;
            items.Add(item);

            // The entries from here on reuse the EnergyPack1 uid with different positions and the
            // in-promotion flag set, so analytics logs the same uid for each of them.
            item = new MarketItem.Item();
            item.mUID = "EnergyPack1";
            item.mProductId = "com.fentera.dexter.energypack1";
            item.mType = "energy";
            item.mResource_1 = "large";
            item.mQuantity_1 = 1;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 1;
            item.mImageName = "LargeEnergy";
            item.mPosition = 3;
            item.mTier = 4;
            item.mPrice = 500;
            item.mPriceRebate = 250;
            items.Add(item);

            item = new MarketItem.Item();
            item.mUID = "EnergyPack1";
            item.mProductId = "com.fentera.dexter.energypack1";
            item.mType = "energy";
            item.mResource_1 = "large";
            item.mQuantity_1 = 1;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 1;
            item.mImageName = "LargeEnergy";
            item.mPosition = 4;
            item.mTier = 4;
            item.mPrice = 500;
            item.mPriceRebate = 250;
            items.Add(item);

            item = new MarketItem.Item();
            item.mUID = "EnergyPack1";
            item.mProductId = "com.fentera.dexter.energypack1";
            item.mType = "energy";
            item.mResource_1 = "large";
            item.mQuantity_1 = 1;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 1;
            item.mImageName = "LargeEnergy";
            item.mPosition = 5;
            item.mTier = 4;
            item.mPrice = 500;
            item.mPriceRebate = 250;
            items.Add(item);

            item = new MarketItem.Item();
            item.mUID = "EnergyPack1";
            item.mProductId = "com.fentera.dexter.energypack1";
            item.mType = "energy";
            item.mResource_1 = "large";
            item.mQuantity_1 = 1;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 1;
            item.mImageName = "LargeEnergy";
            item.mPosition = 6;
            item.mTier = 4;
            item.mPrice = 500;
            item.mPriceRebate = 250;
            items.Add(item);

            item = new MarketItem.Item();
            item.mUID = "EnergyPack1";
            item.mProductId = "com.fentera.dexter.energypack1";
            item.mType = "energy";
            item.mResource_1 = "large";
            item.mQuantity_1 = 1;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 1;
            item.mImageName = "LargeEnergy";
            item.mPosition = 7;
            item.mTier = 4;
            item.mPrice = 500;
            item.mPriceRebate = 250;
            items.Add(item);

            // Rubies1
            item = new MarketItem.Item();
            // Cash packs all give 60000 cash through slot 1, so ProcessTransaction routes them
            // through AddPayload rather than the inventory.
            item.mUID = "CashPack1";
            item.mProductId = "com.fentera.dexter.cashpack1";
            item.mType = "cash";
            item.mResource_1 = "cash";
            item.mQuantity_1 = 60000;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 0;
            item.mImageName = "tinyCash";
            item.mPosition = 0;
            item.mTier = 4;
            item.mPrice = 0;
            item.mPriceRebate = 0;
            items.Add(item);

            item = new MarketItem.Item();
            item.mUID = "CashPack1";
            item.mProductId = "com.fentera.dexter.cashpack1";
            item.mType = "cash";
            item.mResource_1 = "cash";
            item.mQuantity_1 = 60000;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 0;
            item.mInPromotion = 0;
            item.mImageName = "tinyCash";
            item.mPosition = 1;
            item.mTier = 4;
            item.mPrice = 0;
            item.mPriceRebate = 0;
            items.Add(item);

            item = new MarketItem.Item();
            item.mUID = "CashPack1";
            item.mProductId = "com.fentera.dexter.cashpack1";
            item.mType = "cash";
            item.mResource_1 = "cash";
            item.mQuantity_1 = 60000;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 0;
            item.mMostPopular = 1;
            item.mInPromotion = 0;
            item.mImageName = "tinyCash";
            item.mPosition = 2;
            item.mTier = 4;
            item.mPrice = 0;
            item.mPriceRebate = 0;
            items.Add(item);

            // Rubies2
            item = new MarketItem.Item();
            item.mUID = "CashPack1";
            item.mProductId = "com.fentera.dexter.cashpack1";
            item.mType = "cash";
            item.mResource_1 = "cash";
            item.mQuantity_1 = 60000;
            item.mResource_2 = "none";
            item.mQuantity_2 = 0;
            item.mResource_3 = "none";
            item.mQuantity_3 = 0;
            item.mBestOffer = 1;
            item.mMostPopular = 0;
            item.mInPromotion = 0;
            item.mImageName = "tinyCash";
            item.mPosition = 3;
            item.mTier = 4;
            item.mPrice = 0;
            item.mPriceRebate = 0;
            items.Add(item);

            // Dispatching
            foreach (MarketItem.Item mi in items)
            {
                // The comparison ignores case, so a type of "cash" matches ResourceType.Cash.
                // Anything that does not match, including unknown types, goes to the energy list.
                if (mi.Type.Equals(ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    mCashItems.Add(mi);
                }
                else
                {
                    mEnergyItems.Add(mi);
                }
            }
            // Runs during construction, before any caller can subscribe to OnPricesUpdated, so
            // only the empty default delegate fires here.
            SetPrices();
        }
        /// <summary>
        /// Handles a purchase made with real money. It sets the first-purchase flag once, plays the
        /// cash feedback, grants the rewards and logs the uid.
        /// </summary>
        public void OnItemBought(MarketItem.Item boughtItem)
        {
            SaveData.UserData vContext = TaldavexSingleton.Context.CurrentUser.Get();

            // Only flips false to true, so later purchases leave the saved value unchanged.
            Taldavex.Data.Datum<bool> vFirstInAppPurchase = vContext.HasPlayerAlreadyBought;
            if (!vFirstInAppPurchase.Get())
            {
                vFirstInAppPurchase.Set(true);
            }
            // The feedback animation starts before ProcessTransaction gives the resources, while
            // the payload flag is still in its pre-purchase state.
            PlayBuyingFx(boughtItem);
            ProcessTransaction(boughtItem);

            // The cash market uses a fixed event name. Other markets put MarketType's name into
            // the event name.
            if (MarketType == ResourceType.Cash)
                FenteRaAnalytics.LogEvent(string.Format("Markets;Ruby;ItemBought", MarketType.ToString()),
                new Dictionary<string, object>() { { "ProductID", boughtItem.mUID } }
                , FenteRa.Analytics.TargetedAnalytics.ALL
            );
            else
                FenteRaAnalytics.LogEvent(string.Format("Markets;{0};ItemBought", MarketType.ToString()),
                    new Dictionary<string, object>() { { "ProductID", boughtItem.mUID } }
                    , FenteRa.Analytics.TargetedAnalytics.ALL
                );
        }

        /// <summary>
        /// Same reward and logging path as OnItemBought, but the first-purchase flag is not set and
        /// no buy feedback is played.
        /// </summary>
        public void OnItemBoughtWithDexterDollars(MarketItem.Item boughtItem)
        {
            ProcessTransaction(boughtItem);

            if (MarketType == ResourceType.Cash)
                FenteRaAnalytics.LogEvent(string.Format("Markets;Ruby;ItemBought", MarketType.ToString()),
                new Dictionary<string, object>() { { "ProductID", boughtItem.mUID } }
                , FenteRa.Analytics.TargetedAnalytics.ALL
            );
            else
                FenteRaAnalytics.LogEvent(string.Format("Markets;{0};ItemBought", MarketType.ToString()),
                    new Dictionary<string, object>() { { "ProductID", boughtItem.mUID } }
                    , FenteRa.Analytics.TargetedAnalytics.ALL
                );
        }

        /// <summary>
        /// Animates only the cash part of the item, and only when it is above zero and a controller
        /// is set. The empty callbacks mean nothing waits on the animation.
        /// </summary>
        private void PlayBuyingFx(MarketItem.Item item)
        {
            int cashAmount = item.GetCashAmount();

            if (cashAmount > 0)
            {
                if (mResourceController != null)
                    mResourceController.InventoryItemBeenUsed(ResourceType.Cash, cashAmount, delegate () { }, delegate () { }, null);
            }
        }

        private void ProcessTransaction(MarketItem.Item marketItem)
        {
            // Comparing the configured target bundle to the item's uid identifies the starter pack
            // purchase. That purchase disables the offer, starts the dynamic conversion timers and
            // raises OnStarterPackBought.
            StarterPackBundlePackConfig starterPackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();
            if (starterPackConfig.TargetBundle == marketItem.mUID)
            {
                starterPackConfig.DisableStarterPack();
                // Start dynamic conversion system timers
                TaldavexSingleton.Context.CurrentUser.Get().GetDynamicConversionData().DynamicConversionSystemStarted.Set(true);
                StateMachine.DynamicConversionSystem.Init();

                mOnStarterPackBought();
            }

            // Each energy pack size is added to the inventory separately, and only when the item
            // grants a positive amount of it.
            SaveData.InventoryData inventory = TaldavexSingleton.Context.CurrentUser.Get().GetInventoryData();

            int amountSmall = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Small);
            int amountMedium = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Medium);
            int amountLarge = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Large);

            if (amountSmall > 0)
            {
                inventory.AddEnergyItem(EconomyConfig.EnergyPackType.Small, amountSmall, true);
            }

            if (amountMedium > 0)
            {
                inventory.AddEnergyItem(EconomyConfig.EnergyPackType.Medium, amountMedium, true);
            }

            if (amountLarge > 0)
            {
                inventory.AddEnergyItem(EconomyConfig.EnergyPackType.Large, amountLarge, true);
            }

            // Each of the three resource slots is checked for cash, case-insensitively. For the
            // starter pack, slot 1 matches: AddPayload pools 4000 cash, ApplyPayloads applies it
            // and sets the flag to true.
            if (String.Equals(marketItem.mResource_1, ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                AddPayload(marketItem.Quantity_1, ResourceType.Cash);
                ApplyPayloads();

                // Clears the flag that ApplyPayloads just set, so a cash reward in a later slot is
                // pooled and applied again rather than given directly.
                mBuyFeedBackInProgress = false;
            }

            if (String.Equals(marketItem.mResource_2, ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                AddPayload(marketItem.Quantity_2, ResourceType.Cash);
                ApplyPayloads();

                mBuyFeedBackInProgress = false;
            }

            if (String.Equals(marketItem.mResource_3, ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                AddPayload(marketItem.Quantity_3, ResourceType.Cash);
                ApplyPayloads();

                mBuyFeedBackInProgress = false;
            }

            // Saves once at the end, after the inventory and resource changes above.
            TaldavexSingleton.Context.Save();
        }

        /// <summary>
        /// While feedback is in progress the amount is given at once. Otherwise it is pooled into
        /// one delayed payload per type. Example: two pooled grants of 100 and 50 energy become a
        /// single payload of 150, which is applied once.
        /// </summary>
        private void AddPayload(int amount, ResourceType type)
        {
            if (mBuyFeedBackInProgress)
            {
                ResourcesHelper.GiveResource(type, amount, false, false);
            }
            else
            {
                if (!mPayloads.ContainsKey(type))
                {
                    // The first grant of a type creates the payload, and later grants only add to
                    // it, so at most one payload per type exists.
                    mPayloads[type] = ResourcesHelper.GiveResourceWithPayload(type, amount, true, false) as ResourceDelayedPayload;
                }
                else
                {
                    mPayloads[type].AddPayloadAmount(amount);
                }
            }
        }

        /// <summary>
        /// Passed to the controller by TriggerInventoryUsedFeedback so that the next rewards are
        /// pooled again once the feedback ends.
        /// </summary>
        private void OnFeedBackCompleted()
        {
            mBuyFeedBackInProgress = false;
        }

        /// <summary>
        /// Applies every pending payload in the order of the ResourceType values, empties the pool
        /// and marks feedback as in progress. If feedback is already in progress it returns at once
        /// and keeps the pool.
        /// </summary>
        private void ApplyPayloads()
        {
            if (mBuyFeedBackInProgress)
                return;

            foreach (ResourceType t in Enum.GetValues(typeof(ResourceType)))
            {
                if (mPayloads.ContainsKey(t))
                    mPayloads[t].Apply();
            }

            mPayloads.Clear();

            mBuyFeedBackInProgress = true;
        }

        /// <summary>
        /// Spends one pack of the given size from the inventory and pools its energy gain as a
        /// payload. The energy reaches the player only when ApplyPayloads runs or if feedback is
        /// already in progress.
        /// </summary>
        public void OnInventoryItemUsed(EconomyConfig.EnergyPackType packType)
        {
            SaveData.InventoryData inventory = TaldavexSingleton.Context.CurrentUser.Get().GetInventoryData();

            FTUEUtils.FTUEData.DidUseMarketInventory.Set(true);
            // The amount of -1 removes a single pack, and false is passed here where purchases
            // pass true.
            inventory.AddEnergyItem(packType, -1, false);

            // The energy a pack gives comes from the economy config for its size, not from the
            // market item.
            int energyToGive = SwrveConfig.Get<EconomyConfig>().GetPackData(packType).mEnergyGain;

            FenteRaAnalytics.CurrencyGiven("energy", energyToGive, FenteRa.Analytics.TargetedAnalytics.ALL);

            AddPayload(energyToGive, ResourceType.Energy);
        }

        /// <summary>
        /// Reads the same config gain as OnInventoryItemUsed and hands ApplyPayloads and
        /// OnFeedBackCompleted to the controller as callbacks. Without a controller no animation
        /// plays and pooled payloads stay pending.
        /// </summary>
        public void TriggerInventoryUsedFeedback(EconomyConfig.EnergyPackType packType)
        {
            int energyToGive = SwrveConfig.Get<EconomyConfig>().GetPackData(packType).mEnergyGain;

            if (mResourceController != null)
                mResourceController.InventoryItemBeenUsed(ResourceType.Energy, energyToGive, OnFeedBackCompleted, ApplyPayloads, null);
        }

        /// <summary>
        /// Drops the controller and the starter pack subscribers. The other event delegates are
        /// kept.
        /// </summary>
        public void Dispose()
        {
            mResourceController = null;
            mOnStarterPackBought = null;
        }

        /// <summary>
        /// Every item in both lists gets 1.99 as both its regular and discount price, so no item
        /// shows a reduction. Listeners are notified afterwards.
        /// </summary>
        public void SetPrices()
        {
            foreach (MarketItem.Item i in mCashItems)
            {
                float vRegularPrice = 1.99f;

                i.DiscountPrice = vRegularPrice;
                i.RegularPrice = vRegularPrice;
            }

            foreach (MarketItem.Item i in mEnergyItems)
            {
                float vRegularPrice = 1.99f;

                i.DiscountPrice = vRegularPrice;
                i.RegularPrice = vRegularPrice;
            }
            mOnPricesUpdated();
        }

        /// <summary>
        /// The onTrigger callback goes to the controller in the same slot where
        /// TriggerInventoryUsedFeedback passes ApplyPayloads, and onAnimEnd is not used. Nothing
        /// runs without a controller.
        /// </summary>
        public void LaunchVideoAdAnimation(Action onTrigger, Action onAnimEnd, int quantity, ResourceType resourceType)
        {
            if (mResourceController != null)
            {
                mResourceController.InventoryItemBeenUsed(resourceType, quantity, () => { }, onTrigger, null);
            }
        }

        /// <summary>
        /// Credits of zero or less are ignored. Positive credits open the reward view, log the
        /// event, add to the lifetime offerwall metric and raise OnCloseClicked.
        /// </summary>
        public void OnOfferWallCreditReceived(int credits)
        {
            if (credits > 0)
            {
                OfferWallRewardModel vModel = new OfferWallRewardModel(credits, mResourceController);
                GUIManager.ShowUI<OfferWallRewardView>(vModel, () => { }, true, null, true, false, true).Done();

                FenteRaAnalytics.LogEvent("Offerwall;Completed", new Dictionary<string, object>() { { "credits", credits } }, FenteRa.Analytics.TargetedAnalytics.ALL);
                TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().TotalOfferwallEnergyReceived.Value += credits;
                mOnCloseClicked();
            }
        }

        /// <summary>
        /// Starts the dynamic conversion system once the starter pack offer has been seen and is no
        /// longer active, unless it has already started. Setting the started flag stops it from
        /// running again.
        /// </summary>
        public void CheckForStarterPackEnd()
        {
            SaveData.UserData vContext = TaldavexSingleton.Context.CurrentUser.Get();

            if (vContext.GetDynamicConversionData().DynamicConversionSystemStarted.Get() == false
                && vContext.GetMetricsData().StarterPackFirstInAppSeen.Get() == true
                && SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive() == false)
            {
                vContext.GetDynamicConversionData().DynamicConversionSystemStarted.Set(true);
                StateMachine.DynamicConversionSystem.Init();
                TaldavexSingleton.Context.Save();
            }
        }

        /// <summary>
        /// Rebuilds the card list from scratch for the given market type. Types other than Energy
        /// and Cash get an empty list. The resulting order is: the starter pack or banner card at
        /// index 0, then free deal cards, then positional cards in sorted order.
        /// </summary>
        public List<MarketItemCardModel> SetupMarketItem(Action refreshMarket,
                                                         Action<MarketItem.Item> onItemBought,
                                                         Action<MarketItem.Item> onItemBoughtWithDexterDollars,
                                                         ResourceType type)
        {
            mStarterPackTargetModel = null;
            mBannerTargetModel = null;

            MarketType = type;
            if (MarketType != ResourceType.Energy && MarketType != ResourceType.Cash)
            {
                return new List<MarketItemCardModel>();
            }

            List<MarketItem.Item> marketItems = GetMarketItems();

            // Sorts the stored list in place using the item's own ordering, so the order in which
            // duplicate positions are resolved depends on that comparison.
            marketItems.Sort();

            StarterPackBundlePackConfig starterPackBundlePackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();

            // Records positions that already have a card. Negative positions are never recorded,
            // so several negative-position items can all pass this check.
            List<int> lPositionAlreadyTaken = new List<int>();
            List<MarketItemCardModel> cards = new List<MarketItemCardModel>();
            for (int i = 0; i < marketItems.Count; i++)
            {
                MarketItem.Item item = marketItems[i];

                // The first item at a position in sorted order wins, and later items with the same
                // position are logged and skipped.
                if (lPositionAlreadyTaken.Contains(item.Position))
                {
                    UnityEngine.Debug.LogWarning("Emplacement already taken by another item, ProductID : [" + item.mUID + "] for position : [" + item.Position + "], skipping item...");
                    continue;
                }

                MarketItemCardModel card = new MarketItemCardModel(item,
                                                                   onItemBought,
                                                                   onItemBoughtWithDexterDollars,
                                                                   mOnNotEnoughCash
                                                                  );

                // The banner takes the front slot only if no starter pack card exists yet. If the
                // starter pack comes later in the loop, it replaces the banner at index 0.
                if (String.Equals(item.mUID, "EnergyPack3", StringComparison.OrdinalIgnoreCase))
                {
                    mBannerTargetModel = new MarketItemCardBannerModel(item, onItemBought, onItemBoughtWithDexterDollars, mOnNotEnoughCash);
                    if (mStarterPackTargetModel == null)
                    {
                        cards.Insert(0, mBannerTargetModel);
                    }
                }

                // All three conditions must hold. The starter pack card then subscribes
                // refreshMarket to OnStarterPackBought, so the market rebuilds after that
                // purchase.
                if (String.Equals(item.Type, MarketType.ToString(), StringComparison.OrdinalIgnoreCase)
                    && String.Equals(item.mUID, "EnergyStarterPack", StringComparison.OrdinalIgnoreCase)
                    && !HasPlayerBoughtStarterPack)
                {
                    OnStarterPackBought += refreshMarket;
                    mStarterPackTargetModel = new MarketItemCardStarterPackModel(item,
                                                                                 onItemBought,
                                                                                 onItemBoughtWithDexterDollars,
                                                                                 mOnNotEnoughCash
                                                                                );

                    if (mBannerTargetModel != null)
                    {
                        cards[0] = mStarterPackTargetModel;
                    }
                    else
                    {
                        cards.Insert(0, mStarterPackTargetModel);
                    }
                }

                // Positive or zero positions are appended in loop order. A negative position gives
                // a card only if it is a free deal, and otherwise the item is dropped.
                if (item.Position >= 0)
                {
                    cards.Add(card);
                    lPositionAlreadyTaken.Add(item.Position);
                }
                else if (card.IsFreeDeal())
                {
                    // If a featured card sits at index 0, the free deal goes right after it,
                    // otherwise to the front. If neither featured card exists yet but one is found
                    // later, it is inserted ahead of the free deal, or for the starter pack it
                    // replaces index 0 when a banner is there.
                    if (mStarterPackTargetModel != null || mBannerTargetModel != null)
                    {
                        cards.Insert(1, card);
                    }
                    else
                    {
                        cards.Insert(0, card);
                    }
                }
            }

            return cards;
        }

        /// <summary>
        /// Asks the offerwall for any earned rewards and forwards them through
        /// OnOfferwallCreditsReceived.
        /// </summary>
        private void OnOfferwallClosed()
        {
            OfferwallManager.FetchOfferWallRewards(OnOfferwallCreditsReceived);
        }

        /// <summary>
        /// Forwards to the public handler, which ignores credits of zero or less.
        /// </summary>
        private void OnOfferwallCreditsReceived(int credits)
        {
            OnOfferWallCreditReceived(credits);
        }
    }
}
