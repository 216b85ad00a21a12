/*
 * Exposes the settings of a single booster offer: amount, price, button text, product id and tier,
 * each read from a tagged resource field.
 */
using UnityEngine;
using System;

public class BoosterOfferConfig : SwrveConfig
{
	[SerializeField][SwrveResourceAttribute("CurrentAmount")]	 int mCurrentAmount;
	public int CurrentAmount { get { return mCurrentAmount; } }
	[SerializeField][SwrveResourceAttribute("CurrentPrice")]  float	mCurrentPrice;
	public float CurrentPrice { get { return mCurrentPrice; } }
	[SerializeField][SwrveResourceAttribute("ButtonText")]  string	mButtonText;
	public string ButtonText { get { return mButtonText; } }
    /// <summary>
    /// Range(0, 1) limits only the Unity inspector. A remote value of 2 is still stored.
    /// </summary>
    [SerializeField][Range(0, 1)][SwrveResourceAttribute("UseButtonText")] int mUseButtonText;
    /// <summary>
    /// Any nonzero value counts as true, so 2 or -1 also enable the button text.
    /// </summary>
    public bool UseButtonText { get { return mUseButtonText == 0 ? false : true; } }
	[SerializeField][SwrveResourceAttribute("ProductId")]  string	mProductId;
	public string ProductId { get { return mProductId; } }
	[SerializeField][SwrveResourceAttribute("Tier")]	 int mTier;
	public int Tier { get { return mTier; } }
}
