/*
 * Supplies the deal view with a fixed test deal, priced from the price tier tables at
 * construction, and a remaining time of one hour. Buy only logs the product id, while DenyOffer
 * and Dispose do nothing.
 */
using Taldavex.Package;
using System;
using UnityEngine;

namespace BelsaZa
{
    /// <summary>
    /// Temporary deal model used to debug LimitedTimeDealPresenter view
    /// Used as @MockModel of LimitedTimeDealView.
    /// </summary>
    public sealed class MockLimitedTimeDealModel : IGUIModel, ILimitedTimeDealModel
    {
        private ConversionDeal.DealItem mDeal;

        private bool mIsBuying;

        /// <summary>
        /// Starts with an empty delegate, so invoking the backing event never hits null.
        /// </summary>
        private event System.Action mOnPurchaseSuccessful = delegate { };

        public MockLimitedTimeDealModel()
        {
            mDeal = ConversionDeal.DealItem.GetTestingDeal();
            SetPrices();
        }

        public event System.Action OnPurchaseSuccessful
        {
            add
            {
                mOnPurchaseSuccessful += value;
            }
            remove
            {
                mOnPurchaseSuccessful -= value;
            }
        }

        public ConversionDeal.DealItem Deal
        {
            get
            {
                return mDeal;
            }
        }

        public TimeSpan RemainingTime
        {
            get
            {
                // A new one-hour span on each read, so a timed test deal always counts down from
                // one hour.
                return new TimeSpan(1, 0, 0);
            }
        }

        public bool IsBuying
        {
            get
            {
                return mIsBuying;
            }
        }

        public void SetPrices()
        {
            // RegularPrice comes from ValueTier and DiscountPrice from Tier; the view displays
            // DiscountPrice.
            mDeal.RegularPrice = PriceTableManager.GetPriceFromTier(mDeal.ValueTier);
            mDeal.DiscountPrice = PriceTableManager.GetPriceFromTier(mDeal.Tier);
        }

        public void Buy()
        {
            Debug.Log("Buy " + mDeal.ProductId);
        }

        public void DenyOffer()
        {    
        }

        public void Dispose()
        {            
        }
    }
}
