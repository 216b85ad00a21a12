/*
 * Holds the market's purchasable items as a serialized list of Item entries loaded from config.
 * Each entry bundles up to three resource-quantity pairs with display flags, position, tier and
 * cash prices. GetInstance finds an item by its uid or appends a new empty one, and GetAllInstance
 * exposes the list as objects. SetupDeal fills an item's runtime RegularPrice and DiscountPrice
 * from the price table, and it must run before those two values mean anything. Items sort by
 * Position through CompareTo, and the helper methods total the quantities of a given resource
 * across the three slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CoreEngine;

[SwrveClass("MarketItem")]
public sealed class MarketItem : SwrveConfig
{
    /// <summary>
    /// One market entry. The three Resource/Quantity slots are independent of each other, and the
    /// _original quantities are stored alongside them but are not read by the methods here.
    /// </summary>
    [System.Serializable]
    public class Item : SwrveClassItem, IComparable
    {
        #region excelize
        [SerializeField]
        [SwrveResource("ProductId")]
        public string mProductId = string.Empty;
        [SerializeField]
        [SwrveResource("Type")]
        public string mType = string.Empty;

        [SerializeField]
        [SwrveResource("Resource_1")]
        public string mResource_1 = string.Empty;
        [SerializeField]
        [SwrveResource("Quantity_1")]
        public int mQuantity_1;
        [SerializeField]
        [SwrveResource("Quantity_1_original")]
        public int mQuantity_1_original;

        [SerializeField]
        [SwrveResource("Resource_2")]
        public string mResource_2 = string.Empty;
        [SerializeField]
        [SwrveResource("Quantity_2")]
        public int mQuantity_2;
        [SerializeField]
        [SwrveResource("Quantity_2_original")]
        public int mQuantity_2_original;

        [SerializeField]
        [SwrveResource("Resource_3")]
        public string mResource_3 = string.Empty;
        [SerializeField]
        [SwrveResource("Quantity_3")]
        public int mQuantity_3;
        [SerializeField]
        [SwrveResource("Quantity_3_original")]
        public int mQuantity_3_original;

        /// <summary>
        /// The flag is stored as an int for config, and the BestOffer property treats any non-zero
        /// value as true, not just 1.
        /// </summary>
        [Range(0, 1)]
        [ToolTip("0 = false, 1 = true")]
        [SerializeField]
        [SwrveResource("BestOffer")]
        public int mBestOffer = 0;

        [ToolTip("0 = false, 1 = true")]
        [Range(0, 1)]
        [SerializeField]
        [SwrveResource("MostPopular")]
        public int mMostPopular = 0;

        [ToolTip("0 = false, 1 = true")]
        [Range(0, 1)]
        [SerializeField]
        [SwrveResource("IsInPromotion")]
        public int mInPromotion = 0;

        [SerializeField]
        [SwrveResource("ImageName")]
        public string mImageName = string.Empty;
        [SerializeField]
        [SwrveResource("Position")]
        public int mPosition;

        [SerializeField]
        [SwrveResource("Tier")]
        public int mTier = 0;

        [SerializeField]
        [SwrveResource("Price")]
        public int mPrice;
        [SerializeField]
        [SwrveResource("PriceRebate")]
        public int mPriceRebate;

        #endregion

        #region getters / setters
        public string ProductId
        {
            get { return mProductId; }
        }

        public string Type
        {
            get { return mType; }
        }

        public string Resource_1
        {
            get { return mResource_1; }
        }

        public int Quantity_1
        {
            get { return mQuantity_1; }
        }

        public int Quantity_1_original
        {
            get { return mQuantity_1_original; }
        }

        public string Resource_2
        {
            get { return mResource_2; }
        }

        public int Quantity_2
        {
            get { return mQuantity_2; }
        }

        public int Quantity_2_original
        {
            get { return mQuantity_2_original; }
        }

        public string Resource_3
        {
            get { return mResource_3; }
        }

        public int Quantity_3
        {
            get { return mQuantity_3; }
        }

        public int Quantity_3_original
        {
            get { return mQuantity_3_original; }
        }

        public bool BestOffer
        {
            get { return (mBestOffer == 0) ? false : true; }
        }

        public bool MostPopular
        {
            get { return (mMostPopular == 0) ? false : true; }
        }

        public bool InPromotion
        {
            get { return (mInPromotion == 0) ? false : true; }
        }

        public string ImageName
        {
            get { return mImageName; }
        }

        public int Position
        {
            get { return mPosition; }
        }

        public int Tier
        {
            get { return mTier; }
        }

        /// <summary>
        /// This value is not read from config. SetupDeal assigns both prices, and each stays 0
        /// until it does.
        /// </summary>
        public float RegularPrice
        {
            get;
            set;
        }

        public float DiscountPrice
        {
            get;
            set;
        }

        public int PriceInCash
        {
            get { return mPrice; }
        }

        public int PriceInCashRebate
        {
            get { return mPriceRebate; }
        }

        #endregion

        #region methods
        /// <summary>
        /// Orders items by ascending Position, so a sorted list starts with the lowest position.
        /// </summary>
        public int CompareTo(object obj)
        {
            Item other = obj as Item;
            if (Position < other.Position)
                return -1;
            return 1;
        }

        /// <summary>
        /// Sums the quantities of every slot whose resource name equals the pack type's name,
        /// ignoring case. For example, slot 1 "Small" x2 and slot 3 "small" x1 give 3 for
        /// EnergyPackType.Small, and no match gives 0.
        /// </summary>
        public int GetConsommableTypeAmount(EconomyConfig.EnergyPackType energyPackType)
        {
            string energyPackTypeStr = energyPackType.ToString().ToLower();

            int result = 0;
            if (mResource_1.ToLower() == energyPackTypeStr)
                result += mQuantity_1;
            if (mResource_2.ToLower() == energyPackTypeStr)
                result += mQuantity_2;
            if (mResource_3.ToLower() == energyPackTypeStr)
                result += mQuantity_3;

            return result;
        }

        /// <summary>
        /// Performs the same summation for the cash resource, matched with an ordinal
        /// case-insensitive comparison instead of lowering both strings.
        /// </summary>
        public int GetCashAmount()
        {
            int amount = 0;
            if (mResource_1.Equals(ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase))
                amount += mQuantity_1;
            if (mResource_2.Equals(ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase))
                amount += mQuantity_2;
            if (mResource_3.Equals(ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase))
                amount += mQuantity_3;

            return amount;
        }
        #endregion
    }

    #region members
    [SerializeField]
    List<Item> mItemData = new List<Item>();
    #endregion

    #region methods

    /// <summary>
    /// Searches linearly by mUID. When nothing matches, a fresh Item is appended and returned, so
    /// each request for an unknown uid grows the list by one.
    /// </summary>
    public override object GetInstance(string uid)
    {
        foreach (Item item in mItemData)
        {
            if (item.mUID == uid)
                return item;
        }

        Item outItem = new Item();
        mItemData.Add(outItem);
        return outItem;
    }

    public override List<object> GetAllInstance()
    {
        // Builds a new list of object references to the same items, so adding to the result does
        // not change mItemData.
        return mItemData.ConvertAll<object>(o => o);
    }

    public static void SetupDeal(Item deal)
    {
        // Both lookups use the item's ProductId, and the discount price is always the product's
        // own price.
        float price = PriceTableManager.GetPrice(deal.ProductId);
        int productTier = PriceTableManager.GetProductTier(deal.ProductId);

        deal.DiscountPrice = price;
        // The regular price is raised to the deal's tier only when the product has a known tier
        // below it. For example, product tier 2 with deal Tier 4 shows the tier-4 price as
        // regular, while tier -1, or a tier of 4 or higher, keeps the regular price equal to the
        // discount price.
        if(productTier == -1 || productTier >= deal.Tier)
            deal.RegularPrice = price;
        else 
            deal.RegularPrice = PriceTableManager.GetPriceFromTier(deal.Tier);
    }

    #endregion
}
