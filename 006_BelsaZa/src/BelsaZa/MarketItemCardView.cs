/*
 * Renders one market deal card and routes its purchase feedback. InitView stores the model and
 * registers PlayBuyingFx and PlaySpendingFx as the model's bought and spending callbacks. It then
 * picks the Energy or Cash layout and hands the model to the nested CardStrategy. InitStrategy
 * fills the quantities, image and effects and sets ItemMap, which SetProperStates and the price
 * methods then read. Update polls the model's timer function every frame and hides the card's dock
 * once that returns empty. OnBuyPressed only forwards to the model, and purchase effects come back
 * through the registered callbacks.
 */
using System.Globalization;

namespace BelsaZa
{
    using System;

    using DG.Tweening;

    using UnityEngine;
    using UnityEngine.UI;

    public class MarketItemCardView : AnimatedCardView
    {
        /// <summary>
        /// Does the per-card layout work: the quantity labels, deal image sizing and effects, and
        /// the flying-resource animation toward the inventory icons. SetupInventoryItem must supply
        /// the inventory images before PlaySpendingFx can pick a destination.
        /// </summary>
        [Serializable]
        public class CardStrategy : IStrategy
        {
            /// <summary>
            /// Widest the deal image may be after SetNativeSize. Wider sprites are scaled down
            /// uniformly.
            /// </summary>
            private const int ImageMaxWidth = 190;

            [SerializeField]
            private Text mCashQuantityLabel;

            [SerializeField]
            private Text mEnergyQuantityLabel;

            [SerializeField]
            private GameObject mCashContainer;

            [SerializeField]
            private GameObject mEnergyContainer;

            [SerializeField]
            private Image mDealImage;

            // Effects
            [SerializeField]
            private RectTransform mRubyFX;
            [SerializeField]
            private RectTransform mGodRay;

            [SerializeField]
            private Transform mCoffeeFX;

            [SerializeField]
            private Transform mSteakFX;

            // references from the screen
            private Image mLeftInventoryItem;

            private Image mMiddleInventoryItem;

            private Image mRightInventoryItem;

            public MarketItemCardModel Model
            {
                get;

                set;
            }
            /// <summary>
            /// Set by InitStrategy from Model and null until then. While it is null, SetProperImage
            /// skips the effect setup.
            /// </summary>
            public MarketItem.Item ItemMap
            {
                get;

                set;
            }
            public MarketItemCardView Parent
            {
                get;

                set;
            }
            ///////////////////////////////////////
            /// Interaction with screen   
            ///////////////////////////////////////

            public void SetupInventoryItem(Image left, Image middle, Image right)
            {
                // In PlaySpendingFx, left, middle and right stand for the Small, Medium and Large
                // energy packs.
                mLeftInventoryItem = left;
                mMiddleInventoryItem = middle;
                mRightInventoryItem = right;
            }

            ///////////////////////////////////////
            /// Strategy Impelementation   
            ///////////////////////////////////////

            public void InitStrategy()
            {
                // Both containers are shown again first, so SetItemQuantity can hide them afresh
                // from the new quantities.
                mCashContainer.SetActive(true);
                mEnergyContainer.SetActive(true);
                ItemMap = Model.GetMarketItem();

                if (ItemMap == null)
                {
                    // When the item is missing, the labels and image keep whatever they showed
                    // before.
                    Debug.LogWarning("MarketItem introuvable ");
                    return;
                }

                SetProperImage(ItemMap.ImageName);
                SetItemQuantity();
            }

            public void PlayBuyingFx()
            {
                // FX buy
                UIEventManager.LogEvent(mDealImage.gameObject, Input.mousePosition);
            }

            public void PlaySpendingFx()
            {
                // FX Spending
                UIEventManager.LogEvent(mDealImage.gameObject, Input.mousePosition);

                // transform the cards to energy in item
                Image destination = mLeftInventoryItem;
                // Only the first resource slot picks the target. Anything other than Medium or
                // Large, compared ignoring case, flies to the left icon.
                if (ItemMap.Resource_1.Equals(EconomyConfig.EnergyPackType.Medium.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    destination = mMiddleInventoryItem;
                }

                if (ItemMap.Resource_1.Equals(EconomyConfig.EnergyPackType.Large.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    destination = mRightInventoryItem;
                }

                // Animates Quantity_1 copies of the target icon's sprite from the deal image to
                // the target icon, at the target's size.
                ResourceTranslationFXGenerator.LaunchAnimationSequence(destination.rectTransform.sizeDelta, ItemMap.Quantity_1, mDealImage.rectTransform.position, destination.transform.position, () => { }, false, null , null,destination.sprite , 0.6f);
            }

            private void SetItemQuantity()
            {
                // The three slots are parallel arrays: slot i grants quantityList[i] of
                // resourcesList[i].
                int[] quantityList = { ItemMap.Quantity_1, ItemMap.Quantity_2, ItemMap.Quantity_3 };
                string[] resourcesList = { ItemMap.Resource_1, ItemMap.Resource_2, ItemMap.Resource_3 };

                EconomyConfig config = SwrveConfig.Get<EconomyConfig>();

                // Cash counts at 1 per unit, and energy packs count at their configured gain. For
                // example, slots Cash 50, Small 2 and Large 1 with gains 10 and 40 show "+50" cash
                // and "+60" energy.
                int result = calculateFinalResourceQuantity(quantityList, resourcesList, ResourceType.Cash.ToString(), 1); // 1 Because Cash valu is 1 in the file , Easier later for change
                mCashQuantityLabel.text = string.Format("+{0}", result.ToString());

                // The offer wall hides its payout as "+?" and keeps the cash container visible
                // even when the total is 0.
                if (Model is MarketItemCardOfferWallModel)
                {
                    mCashQuantityLabel.text = "+?";
                }
                else if (result == 0)
                {
                    mCashContainer.SetActive(false);
                }

                result = calculateFinalResourceQuantity(quantityList, resourcesList, EconomyConfig.EnergyPackType.Small.ToString(), config.EnergyPack1Gain);
                result += calculateFinalResourceQuantity(quantityList, resourcesList, EconomyConfig.EnergyPackType.Medium.ToString(), config.EnergyPack2Gain);
                result += calculateFinalResourceQuantity(quantityList, resourcesList, EconomyConfig.EnergyPackType.Large.ToString(), config.EnergyPack3Gain);

                mEnergyQuantityLabel.text = string.Format("+{0}", result.ToString());

                // A container whose total is 0 stays hidden until the next InitStrategy.
                if (result == 0)
                {
                    mEnergyContainer.SetActive(false);
                }
            }

            /// <summary>
            /// Sums quantity times unit value for every slot whose resource name matches, ignoring
            /// case. With no match it returns 0.
            /// </summary>
            private int calculateFinalResourceQuantity(int[] quantityList, string[] resourcesList, string resourceName, int resourceValue)
            {
                int sum = 0;
                for (int i = 0; i < quantityList.Length; ++i)
                {
                    if (resourcesList[i].Equals(resourceName, StringComparison.OrdinalIgnoreCase))
                    {
                        sum += quantityList[i] * resourceValue;
                    }
                }

                return sum;
            }

            public void SetProperImage(string imageName)
            {
                // If no mapping exists for the name, the method returns early and the previous
                // sprite and effects stay in place.
                var itemMapping = SwrveConfig.Get<MarketImageMapping>().GetImageMapping(imageName);
                if (itemMapping == null)
                {
                    return;
                }

                mDealImage.sprite = itemMapping.sprite;
                mDealImage.SetNativeSize();
                mDealImage.preserveAspect = true;

                // This is to force the aspect ratio to fit with the window size
                RectTransform rectTransform = mDealImage.GetComponent<RectTransform>();
                Rect rect = rectTransform.rect;
                // Both sides are scaled by one ratio to keep the aspect, so 380x200 becomes
                // 190x100. Narrower images keep their native size.
                if (rect.width > ImageMaxWidth)
                {
                    float ratio = ImageMaxWidth / rect.width;
                    rectTransform.sizeDelta = new Vector2(rect.width * ratio, rect.height * ratio);
                }

                // Set specific FX setting
                if (ItemMap != null)
                {
                    // The effects depend on the item type, so they are set only once ItemMap is
                    // known.
                    SetCashFX(itemMapping);
                    SetEnergyFX(itemMapping);
                    SetGodrayFX(itemMapping);
                }
            }

            private void SetCashFX(ImageMapping.ImageMap itemMapping)
            {
                // A zero on either fx scale in the mapping means no ruby effect. The effect is
                // also hidden for non-cash items.
                if (ItemMap.Type.Equals(ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase) && itemMapping.fxScaleX != 0.0f && itemMapping.fxScaleY != 0.0f)
                {
                    mRubyFX.gameObject.SetActive(true);
                    mRubyFX.localPosition = new Vector2(itemMapping.fxPosX, itemMapping.fxPosY);
                    mRubyFX.localScale = new Vector3(itemMapping.fxScaleX, itemMapping.fxScaleY, 1);
                }
                else
                {
                    mRubyFX.gameObject.SetActive(false);
                }
            }

            private void SetEnergyFX(ImageMapping.ImageMap itemMapping)
            {
                // Both effects are hidden first, so a card reused for another item shows neither
                // by default. Each one is then shown only for energy items, and only when its
                // mapping pair is nonzero on both axes.
                mCoffeeFX.gameObject.SetActive(false);
                mSteakFX.gameObject.SetActive(false);
                if (ItemMap.Type.Equals(ResourceType.Energy.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    if (itemMapping.fxScaleX != 0.0f && itemMapping.fxScaleY != 0.0f)
                    {
                        mCoffeeFX.gameObject.SetActive(true);
                        mCoffeeFX.localPosition = new Vector2(itemMapping.fxScaleX, itemMapping.fxScaleY);
                    }

                    if (itemMapping.fxPosX != 0.0f && itemMapping.fxPosY != 0.0f)
                    {
                        mSteakFX.gameObject.SetActive(true);
                        mSteakFX.localPosition = new Vector2(itemMapping.fxPosX, itemMapping.fxPosY);
                    }
                }
            }

            private void SetGodrayFX(ImageMapping.ImageMap itemMapping)
            {
                // God rays
                if (itemMapping.godRayScaleX != 0.0f && itemMapping.godRayScaleY != 0.0f)
                {
                    // God rays show for any item type when both god-ray scales are nonzero.
                    mGodRay.gameObject.SetActive(true);
                    mGodRay.localScale = new Vector3(itemMapping.godRayScaleX, itemMapping.godRayScaleY, 1);
                }
                else
                {
                    mGodRay.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Contract that CardStrategy implements. The view calls PlaySpendingFx and
        /// SetupInventoryItem directly on the concrete mStrategyItem.
        /// </summary>
        private interface IStrategy
        {
            MarketItemCardModel Model
            {
                get;

                set;
            }

            MarketItemCardView Parent
            {
                get;

                set;
            }

            MarketItem.Item ItemMap
            {
                get;

                set;
            }

            void InitStrategy();
            void PlayBuyingFx();
        }

        private const int ButtonOffset = 40;

        /// <summary>
        /// Null before InitView and after ResetView. While it is null, Update, DisplayPrice and
        /// SetupDeal do nothing.
        /// </summary>
        private MarketItemCardModel mModel;
         
        [SerializeField]
        private GameObject mNormalButton;

        [SerializeField]
        private GameObject mFreeButton;

        [SerializeField]
        private GameObject mPriceCashIcon;

        [SerializeField]
        private GameObject mRebateCashIcon;

        [SerializeField]
        private GameObject mMostPopularButton;

        [SerializeField]
        private GameObject mBestOfferButton;

        [SerializeField]
        private CardStrategy mStrategyItem;

        [SerializeField]
        private GameObject mOldPriceContainer;

        [SerializeField]
        private Text mOldPriceText;

        [SerializeField]
        private Text mCurrentPrice;

        [SerializeField]
        private Text mTimer;

        [SerializeField]
        private GameObject mTimerDock;

        [SerializeField]
        private GameObject mPromotionBackground;

        [SerializeField]
        private GameObject mClassiqueBackground;

        /// <summary>
        /// Energy or Cash after InitView. It selects the cash icons, the price format and the
        /// old-price rule.
        /// </summary>
        private ResourceType mMarketType;

        public void SetProperImage(string imageName)
        {
            mStrategyItem.SetProperImage(imageName);
        }

        public void SetupInventoryItem(Image left, Image middle, Image right)
        {
            mStrategyItem.SetupInventoryItem(left, middle, right);
        }

        public void InitView(ResourceType strategy, MarketItemCardModel model, float positionX)
        {
            // Base positioning runs even when model is null, and the method then returns before
            // any card content is set.
            InitView(positionX);
            mModel = model;

            if (model == null)
            {
                return;
            }

            // Through these callbacks the model reports a completed purchase or a spend back to
            // this card.
            mModel.RegisterOnItemJustBought(PlayBuyingFx);
            mModel.RegisterSpendingFX(PlaySpendingFx);
            
            mMarketType = strategy;
            if (mMarketType != ResourceType.Energy && mMarketType != ResourceType.Cash)
            {
                // Any other type falls back to the Energy layout with a warning.
                Debug.LogWarning("Market item strategy is not yet implemented. Using Energy Strategy instead.");
                mMarketType = ResourceType.Energy;
            }

            switch (mMarketType)
            {
                case ResourceType.Energy:
                    // Energy deals are priced in cash, so the cash icons show. Cash deals are
                    // priced as money in DisplayPrice, so the icons are hidden.
                    mPriceCashIcon.SetActive(true);
                    mRebateCashIcon.SetActive(true);
                    break;
                case ResourceType.Cash:
                    mPriceCashIcon.SetActive(false);
                    mRebateCashIcon.SetActive(false);
                    break;
                default:
                    Debug.LogWarning("Market item strategy is not yet implemented.");
                    break;
            }

            // Model must be set before InitStrategy, which reads it. SetProperStates then relies
            // on the ItemMap that InitStrategy has just set.
            mStrategyItem.Model = mModel;
            mStrategyItem.Parent = this;
            mStrategyItem.InitStrategy();
            SetProperStates();

            // The timer dock shows only for models that have a timer function, such as the starter
            // pack.
            mTimerDock.SetActive(mModel.TimerFonction != null);
            
        }

        public override void ResetView()
        {
            base.ResetView();
            // Clearing the model stops the timer polling in Update.
            mModel = null;
        }

        private void Update()
        {
            if (mModel == null || mModel.TimerFonction == null)
            {
                return;
            }
            mTimer.text = mModel.TimerFonction();
            // Empty timer text means the deal has ended, for example an expired starter pack, so
            // the whole card's dock is hidden.
            if (string.IsNullOrEmpty( mTimer.text ) )
            {
                mParentDock.SetActive( false );
            }
        }

        ///////////////////////////////////////
        ///   CARDS BEHAVIOR
        ///////////////////////////////////////

        private void SetProperStates()
        {
            // The badges and background follow the item and model flags. SetupDeal then decides
            // whether the old price shows.
            mBestOfferButton.SetActive(mStrategyItem.ItemMap.BestOffer);
            mMostPopularButton.SetActive(mStrategyItem.ItemMap.MostPopular);

            // Set the background (bloody or classic card)
            mPromotionBackground.SetActive(mModel.IsBloodyCard);
            mClassiqueBackground.SetActive(!mModel.IsBloodyCard);

            SetupDeal();
        }
        ///////////////////////////////////////
        ///   BUTTON BEHAVIORS
        ///////////////////////////////////////
        public void OnBuyPressed()
        {
            // The model decides what a purchase does. The offer-wall model, for instance, opens
            // the offer wall instead.
            mModel.TriggerItemBought();
        }
        ///////////////////////////////////////
        ///   SERVICES
        ///////////////////////////////////////

        public void PlayBuyingFx(MarketItem.Item unused)
        {
            mStrategyItem.PlayBuyingFx();
            // Unique deals, such as the starter pack, leave the market once bought.
            if (mModel.IsUniqueDeal)
            {
                mParentDock.SetActive( false );
            }
        }

        public void PlaySpendingFx()
        {
            mStrategyItem.PlaySpendingFx();

            // Items in promotion spend the rebate price, and others spend the full cash price.
            if (mStrategyItem.ItemMap.InPromotion)
            {
                AnimateCash(mPriceCashIcon.transform, mStrategyItem.ItemMap.PriceInCashRebate);
            }
            else
            {
                AnimateCash(mPriceCashIcon.transform, mStrategyItem.ItemMap.PriceInCash);
            }

            if (mModel.IsUniqueDeal)
            {
                mParentDock.SetActive( false );
            }
        }

        // Animation of the cards to Cash
        private void AnimateCash(Transform wheelButton, int cashPrice)
        {
            // A price of 0 spends nothing.
            if (cashPrice == 0)
            {
                return;
            }

            // Spends cashPrice cash against the item's product id.
            ResourcesHelper.SpendResource(ResourceType.Cash, mStrategyItem.ItemMap.ProductId, cashPrice, 1 /*full amount*/, true);
        }

        private void RefreshView()
        {
            mStrategyItem.InitStrategy();
        }

        public void DisplayPrice()
        {
            if (mModel == null)
            {
                return;
            }

            // The normal button is the default, and it is swapped for the free button on free
            // deals.
            mFreeButton.SetActive(false);
            mNormalButton.SetActive(true);

            if (mModel.IsFreeDeal())
            {
                mFreeButton.SetActive(true);
                mNormalButton.SetActive(false);
            }
            else if (mMarketType == ResourceType.Energy) // cashPack (energy with cash)   
            {
                mCurrentPrice.text = mStrategyItem.ItemMap.PriceInCash.ToString();
                // The old price always holds the full cash price. In promotion the current price
                // switches to the rebate, for example 80 shown over a struck-out 100.
                mOldPriceText.text = mStrategyItem.ItemMap.PriceInCash.ToString();

                if (mStrategyItem.ItemMap.InPromotion)
                {
                    mCurrentPrice.text = mStrategyItem.ItemMap.PriceInCashRebate.ToString();
                }
            }
            else // cardPack (cash with money)
            {
                // Money prices are formatted as currency in the culture that PriceTableManager
                // returns.
                CultureInfo cultureInfo = PriceTableManager.GetCultureInfo();
                MarketItem.Item item = mStrategyItem.ItemMap;

                // Setup Current Price
                var formatPrice = Mathf.Min(item.RegularPrice, item.DiscountPrice).ToString("C", cultureInfo);
                mCurrentPrice.text = formatPrice;

                // Setup Old Price if strategic discount is active
                mOldPriceText.text = formatPrice;
                // The current price is the lower of regular and discount. When regular is higher,
                // the old price shows it, but as a plain number rather than currency. For example,
                // regular 4.99 and discount 2.99 show 2.99 as current and 4.99 as old.
                if (item.RegularPrice > item.DiscountPrice)
                {
                    mOldPriceText.text = item.RegularPrice.ToString();
                }
            }
        }

        public void SetupDeal()
        {
            if (mModel == null)
            {
                return;
            }

            // The old price container shows only for non-free deals with something to strike out:
            // a Cash deal whose regular price exceeds the discount, or an Energy deal in
            // promotion.
            mOldPriceContainer.SetActive(          
                !mModel.IsFreeDeal() &&
                (
                    (mMarketType == ResourceType.Cash && mStrategyItem.ItemMap.RegularPrice > mStrategyItem.ItemMap.DiscountPrice) ||
                    (mMarketType == ResourceType.Energy && mStrategyItem.ItemMap.InPromotion)
                )
            );
        }
    }
}
