/*
 * Reads the energy boost settings and an ordered price list for successive boosts. Init turns the
 * six configured prices into a seven-entry array whose last entry is the sixth price plus
 * PriceToAddToFurtherBoosts. For example, a sixth price of 50 and an increment of 10 give a
 * seventh price of 60.
 */
using UnityEngine;

public class BoostEnergyBarConfig : SwrveConfig
{
	/// <summary>
	/// This stays null until Init runs. Because it is public, other code can replace or edit the
	/// array that BoostPrices returns.
	/// </summary>
	public int[] mBoostPrices;

   [SerializeField][SwrveResourceAttribute("DaysRequiredForFreeBoost")] int mDaysRequiredForFreeBoost;
    public int DaysRequiredForFreeBoost
    {
        get { return mDaysRequiredForFreeBoost; }
    }

    [SerializeField][SwrveResourceAttribute("PriceReducedByDay")] int mPriceReducedByDay;
    public int PriceReducedByDay
    {
        get { return mPriceReducedByDay; }
    }

    [SerializeField][SwrveResourceAttribute("EnergyIncreasedByBoost")] int mEnergyIncreasedByBoost;
    public int EnergyIncreasedByBoost
    {
        get { return mEnergyIncreasedByBoost; }
    }

    [SerializeField][SwrveResourceAttribute("FirstBoostPrice")] int mFirstBoostPrice;
    public int FirstBoostPrice
    {
        get { return mFirstBoostPrice; }
    }

    [SerializeField][SwrveResourceAttribute("SecondBoostPrice")] int mSecondBoostPrice;
    public int SecondBoostPrice
    {
        get { return mSecondBoostPrice; }
    }

    [SerializeField][SwrveResourceAttribute("ThirdBoostPrice")] int mThirdBoostPrice;
    public int ThirdBoostPrice
    {
        get { return mThirdBoostPrice; }
    }

    [SerializeField][SwrveResourceAttribute("FourthBoostPrice")] int mFourthBoostPrice;
    public int FourthBoostPrice
    {
        get { return mFourthBoostPrice; }
    }

    [SerializeField][SwrveResourceAttribute("FifthBoostPrice")] int mFifthBoostPrice;
    public int FifthBoostPrice
    {
        get { return mFifthBoostPrice; }
    }

    [SerializeField][SwrveResourceAttribute("SixthBoostPrice")] int mSixthBoostPrice;
    public int SixthBoostPrice
    {
        get { return mSixthBoostPrice; }
    }

    [SerializeField][SwrveResourceAttribute("PriceToAddToFurtherBoosts")] int mPriceToAddToFurtherBoosts;
    public int PriceToAddToFurtherBoosts
    {
        get { return mPriceToAddToFurtherBoosts; }
    }

    /// <summary>
    /// The array is rebuilt on every call, so calling Init again picks up new prices but replaces
    /// any reference held earlier.
    /// </summary>
    public override void Init()
    {
        base.Init();

        mBoostPrices = new int[]
        {
            FirstBoostPrice,
            SecondBoostPrice,
            ThirdBoostPrice,
            FourthBoostPrice,
            FifthBoostPrice,
            SixthBoostPrice,
            SixthBoostPrice+PriceToAddToFurtherBoosts
        };
    }

	/// <summary>
	/// This returns the live array, not a copy.
	/// </summary>
	public int[] BoostPrices { get { return mBoostPrices; } }
}
