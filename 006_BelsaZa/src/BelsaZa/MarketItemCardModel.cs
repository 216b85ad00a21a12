/*
 * A card model for market items. It holds one item and a set of callbacks. TriggerItemBought
 * chooses payment in Dexter dollars when ItemType is the enum's zero value, and a store purchase
 * otherwise. A store purchase is guarded by the shared MarketController.IsMarketBusy flag, which
 * is set before the network check and cleared by the popup callback, by the billing-not-supported
 * path, or in PurchaseSuccess. On success the purchase is logged with a currency dictionary, a
 * matching dynamic conversion deal is accepted, and the just-bought and bought callbacks run. The
 * free subclass marks the free deal as used before paying; the banner subclass marks a bloody card
 * and becomes a unique deal only when it gets a timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelsaZa;
using FenteRa.Analytics;
using CoreEngine.Utils;
using DarkTonic.MasterAudio;
using static EconomyConfig;
using Taldavex;
using static MarketItem;
using StateMachine;
using UnityEngine;

namespace BelsaZa
{

    ////////////////////////////////////////////////////////////////
    /// MarketItemCardModel : Class used by MarketItemCardView
    //  This class manages the methods for the market items buttons
    ////////////////////////////////////////////////////////////////
    public class MarketItemCardModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// Parsed case-insensitively from the item's mType. Enum.Parse throws on a name that is not
        /// in ResourceType.
        /// </summary>
        public ResourceType ItemType { get; protected set; }

        /// <summary>
        /// Callbacks default to no-ops, so a subclass constructor that leaves some of them unset
        /// still gets callable actions.
        /// </summary>
        protected Action<Item> mOnItemBought = (a) => { };
        protected Action<Item> mOnItemJustBought = (a) => { };
        protected Action<Item> mOnItemBoughtWithDexterDollars = (a) => { };
        protected Action mOnNotEnoughCash = () => { };
        protected bool mIsBloodyCard;
        protected bool mIsUniqueDeal;
        protected Func<string> mTimerFonction;
        protected Item mMarketItem;
        /// <summary>
        /// A multicast action: each RegisterSpendingFX call adds a handler, and PayWithDexterDollar
        /// runs them all.
        /// </summary>
        Action mSpendResources = () => { };

        public bool IsBloodyCard { get { return mIsBloodyCard; } }
        public bool IsUniqueDeal { get { return mIsUniqueDeal; } }
        public Func<string> TimerFonction { get { return mTimerFonction; } }

        public MarketItemCardModel() { }

        public MarketItemCardModel(Item marketItem
            , Action<Item> onItemBought
            , Action<Item> onItemBoughtWithDexterDollars
            , Action onNotEnoughCash)
        {
            mIsUniqueDeal = false;
            mIsBloodyCard = false;
            mMarketItem = marketItem;
            mOnItemBought = onItemBought;
            mOnItemBoughtWithDexterDollars = onItemBoughtWithDexterDollars;
            mOnNotEnoughCash = onNotEnoughCash;
            ItemType = (ResourceType)Enum.Parse(typeof(ResourceType), marketItem.mType, true);
        }

        public void RegisterOnItemJustBought(Action<Item> onBought)
        {
            // Uses +=, so several listeners can stack on the default no-op.
            mOnItemJustBought += onBought;
        }

        public void RegisterSpendingFX(Action onSpend)
        {
            mSpendResources += onSpend;
        }

        public static IDictionary<string, int> FormateCurrencyDictionary(Item marketItem)
        {
            // Adds a key only for a positive amount. For example, 50 cash and 2 medium packs give
            // {"ruby": 50, "medium_energy": 2}.
            Dictionary<string, int> returnValue = new Dictionary<string, int>();
            int itemValue = marketItem.GetCashAmount();
            if (itemValue > 0)
                returnValue.Add("ruby", itemValue);

            itemValue = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Small);
            if (itemValue > 0)
                returnValue.Add(EconomyConfig.EnergyPackType.Small.ToString().ToLower() + "_energy", itemValue);

            itemValue = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Medium);
            if (itemValue > 0)
                returnValue.Add(EconomyConfig.EnergyPackType.Medium.ToString().ToLower() + "_energy", itemValue);

            itemValue = marketItem.GetConsommableTypeAmount(EconomyConfig.EnergyPackType.Large);
            if (itemValue > 0)
                returnValue.Add(EconomyConfig.EnergyPackType.Large.ToString().ToLower() + "_energy", itemValue);

            return returnValue;
        }

        private void PurchaseSuccess(string productId
            , PurchaseWatcher.ProductStatus status
            , string receip
            , string receipSignature)
        {
            // Only the PurchaseSuccess status logs the purchase and runs the callbacks; every
            // status still reaches the cleanup below.
            if (status == PurchaseWatcher.ProductStatus.PurchaseSuccess)
            {
                if (mMarketItem != null)
                {
                    var liveOpsReceipt = FormateCurrencyDictionary(mMarketItem);

                    ResourcesHelper.LogMultiplePurchase(productId, receip, liveOpsReceipt, receipSignature);

                    // The conversion offer is logged and accepted only when a deal is available
                    // and its ID matches this item's UID.
                    if (DynamicConversionSystem.HasDealAvailable &&
                        mMarketItem.mUID == DynamicConversionSystem.CurrentDeal)
                    {
                        DynamicConversionSystem.LogPurchase();
                        DynamicConversionSystem.AcceptOffer();
                    }

                    // The just-bought listeners run before the main bought callback.
                    mOnItemJustBought(mMarketItem);
                    mOnItemBought(mMarketItem);
                }
            }

            // Runs for every status: it removes this product's callback and frees the market for
            // the next purchase.
            PurchaseWatcher.ClearProductCallback(mMarketItem.ProductId);
            MarketController.IsMarketBusy = false;
        }


        public void PayWithRealCash()
        {
            if (MarketController.IsMarketBusy) return;
            // The busy flag is set before the network check, so each branch below has to clear it
            // again.
            MarketController.IsMarketBusy = true;
            if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
            {
                var internetConnexionFailModel = new BelsaZa.InternetConnexionFailModel();
                GUIManager.ShowUI<InternetConnexionFailView>(internetConnexionFailModel,
                    () =>
                    {
                        // On the no-network path the flag is cleared only by this popup callback.
                        MarketController.IsMarketBusy = false;

                    }, true)
                    .Done();
            }
            else
            {
                if (StoreWrapper.BillingSupported)
                {
                    // Track Use want to play by analytics
                    if (ItemType == ResourceType.Cash)
                    { // Equal to buy ruby
                        FenteRaAnalytics.LogEvent("Markets;Ruby;ItemClick", new Dictionary<string, object>() { { "ProductID", mMarketItem.mUID } });
                    }

                    // The callback is registered before PurchaseProduct so the result of this
                    // purchase can reach PurchaseSuccess.
                    PurchaseWatcher.RegisterProductCallback(mMarketItem.ProductId, PurchaseSuccess);
                    //We need to perform this action in order to generate the right statistics for sales.
                    PurchaseWatcher.DeveloperPayload = ItemType.ToString();

                    StoreWrapper.PurchaseProduct(mMarketItem.ProductId);
                }
                else
                {
                    StoreUtils.ShowBillingNotSupported();
                    // Without billing support the flag is cleared right away, because no purchase
                    // callback will come.
                    MarketController.IsMarketBusy = false;
                }
            }
        }

        public void PayWithDexterDollar()
        {
            // Checks the busy flag but does not set it, because this path has no asynchronous
            // step.
            if (MarketController.IsMarketBusy) return;

            var userCash = TaldavexSingleton.Context.CurrentUser.Value.Cash.Get();
            var itemPrice = mMarketItem.PriceInCash;
            if (mMarketItem.InPromotion)
            {
                // An item in promotion is priced at its rebate price.
                itemPrice = mMarketItem.PriceInCashRebate;
            }
            // Equal cash is enough: 100 cash buys an item priced 100. No cash is deducted here;
            // the spending handlers run first and then the bought callback.
            if (userCash >= itemPrice)
            {
                mSpendResources();
                mOnItemBoughtWithDexterDollars(mMarketItem);
            }
            else
            {
                // Not enough cash only calls mOnNotEnoughCash.
                mOnNotEnoughCash();
            }
        }

        public Item GetMarketItem()
        {
            return mMarketItem;
        }

        public bool IsFreeDeal()
        {
            // An item is free only when all three hold: tier -1, cash price 0 and rebate 0.
            return mMarketItem.Tier == -1 && mMarketItem.PriceInCash == 0 && mMarketItem.mPriceRebate == 0;
        }

        public virtual void Dispose()
        {
            mOnItemBought = null;
            mOnItemJustBought = null;
            mOnItemBoughtWithDexterDollars = null;
            mSpendResources = null;
            mOnNotEnoughCash = null;
        }

        public virtual void TriggerItemBought()
        {
            // default(ResourceType) is the enum's zero value, which picks payment in Dexter
            // dollars.
            if (ItemType == default(ResourceType))
            {
                PayWithDexterDollar();
            }
            else
            {
                PayWithRealCash();
            }
        }
    }

    public class MarketItemCardFreeModel : MarketItemCardModel
    {
        public MarketItemCardFreeModel() { }

        public MarketItemCardFreeModel(Item marketItem
            , Action<Item> onItemBoughtWithDexterDollars)
        {
            // A free card always counts as a unique deal. Its not-enough-cash and bought callbacks
            // stay the base defaults.
            mIsUniqueDeal = true;
            mIsBloodyCard = false;
            mMarketItem = marketItem;
            mOnItemBoughtWithDexterDollars = onItemBoughtWithDexterDollars;
            ItemType = (ResourceType)Enum.Parse(typeof(ResourceType), marketItem.mType, true);
        }

        public override void TriggerItemBought()
        {
            // The flag is set before payment is tried, whatever the outcome.
            TaldavexSingleton.Context.CurrentUser.Get().HasPlayerConsumeFreeDeal.Set(true);
            PayWithDexterDollar();
        }
    }

    public class MarketItemCardBannerModel : MarketItemCardModel
    {
        public MarketItemCardBannerModel() { }

        public MarketItemCardBannerModel(Item marketItem
            , Action<Item> onItemBought
            , Action<Item> onItemBoughtWithDexterDollars
            , Action onNotEnoughCash
            , Func<string> timerFonction = null)
        {
            // Banner cards are always bloody cards; they become unique deals only when a timer
            // function is given.
            mIsBloodyCard = true;
            mMarketItem = marketItem;
            mOnItemBought = onItemBought;
            mOnItemBoughtWithDexterDollars = onItemBoughtWithDexterDollars;
            mOnNotEnoughCash = onNotEnoughCash;
            ItemType = (ResourceType)Enum.Parse(typeof(ResourceType), marketItem.mType, true);

            if (timerFonction != null)
            {
                mTimerFonction = timerFonction;
                mIsUniqueDeal = true;
            }
        }

        // A banner shown on its own (the limited time deal): its buying callbacks stay the defaults.
        public MarketItemCardBannerModel(Item marketItem)
            : this(marketItem, (a) => { }, (a) => { }, () => { })
        {
        }
    }
}
