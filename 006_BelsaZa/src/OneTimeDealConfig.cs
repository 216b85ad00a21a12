/*
 * Exposes the settings of a one-time deal: a product id, day and energy thresholds, base and promo
 * prices, a promo percent and a tier, each loaded from its config resource.
 */
using UnityEngine;

public class OneTimeDealConfig : SwrveConfig
{
    #region members

    [SwrveResource("ProductId")]
    [SerializeField]
    string mProductId;
    [SerializeField]
    [SwrveResource("DaysPlayerWasConnected")]
    int mDaysPlayerWasConnected;
    [SerializeField]
    [SwrveResource("EnergyLowLevelLimit")]
    int mEnergyLowLevelLimit;
    [SerializeField]
    [SwrveResource("BasePrice")]
    int mBasePrice;
    [SerializeField]
    [SwrveResource("PromoPrice")]
    int mPromoPrice;
    [SerializeField]
    [SwrveResource("PromoPercent")]
    int mPromoPercent;
    [SerializeField]
    [SwrveResource("Tier")]
    int mTier;
    #endregion

    #region Getters / Setters
    /// <summary>
    /// Each getter returns its field exactly as loaded. No value is derived from or checked against
    /// another, so promoPercent is not computed from the prices.
    /// </summary>
    public string productId { get { return mProductId; } }
    public int energyLowLevelLimit { get { return mEnergyLowLevelLimit; } }
    public int daysPlayerWasConnected { get { return mDaysPlayerWasConnected; } }
    public int basePrice { get { return mBasePrice; } }
    public int promoPrice { get { return mPromoPrice; } }
    public int promoPercent { get { return mPromoPercent; } }
    public int tier { get { return mTier; } }
    #endregion
}
