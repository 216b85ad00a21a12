/*
 * Holds five retention tiers, each a day number with steak, VIP and cash amounts. It also holds
 * three gift percentages and day counts for becoming active, becoming inactive and claiming a
 * reward. Init packs each column of the tiers into a five-element array ordered first to fifth, so
 * one index selects the same tier in all four arrays. GetResourceAmounts picks one amount array by
 * resource name. The arrays exist only after this Init override runs; until then they, and the
 * properties returning them, are null.
 */
using UnityEngine;

public class DynamicRetentionConfig : SwrveConfig
{
    /// <summary>
    /// First tier; the next four groups repeat the same four fields for tiers two to five.
    /// </summary>
    [SerializeField]
    [SwrveResource("FirstRetentionDay")]
    private int mFirstRetentionDay;
    [SerializeField]
    [SwrveResource("FirstRetentionSteakAmount")]
    private int mFirstRetentionSteakAmount;
    [SerializeField]
    [SwrveResource("FirstRetentionVIPAmount")]
    private int mFirstRetentionVIPAmount;
    [SerializeField]
    [SwrveResource("FirstRetentionCashAmount")]
    private int mFirstRetentionCashAmount;

    [SerializeField]
    [SwrveResource("SecondtRetentionDay")]
    private int mSecondRetentionDay;
    [SerializeField]
    [SwrveResource("SecondRetentionSteakAmount")]
    private int mSecondRetentionSteakAmount;
    [SerializeField]
    [SwrveResource("SecondRetentionVIPAmount")]
    private int mSecondRetentionVIPAmount;
    [SerializeField]
    [SwrveResource("SecondRetentionCashAmount")]
    private int mSecondRetentionCashAmount;

    [SerializeField]
    [SwrveResource("ThirdRetentionDay")]
    private int mThirdRetentionDay;
    [SerializeField]
    [SwrveResource("ThirdRetentionSteakAmount")]
    private int mThirdRetentionSteakAmount;
    [SerializeField]
    [SwrveResource("ThirdRetentionVIPAmount")]
    private int mThirdRetentionVIPAmount;
    [SerializeField]
    [SwrveResource("ThirdRetentionCashAmount")]
    private int mThirdRetentionCashAmount;

    [SerializeField]
    [SwrveResource("FourthRetentionDay")]
    private int mFourthRetentionDay;
    [SerializeField]
    [SwrveResource("FourthRetentionSteakAmount")]
    private int mFourthRetentionSteakAmount;
    [SerializeField]
    [SwrveResource("FourthRetentionVIPAmount")]
    private int mFourthRetentionVIPAmount;
    [SerializeField]
    [SwrveResource("FourthRetentionCashAmount")]
    private int mFourthRetentionCashAmount;

    [SerializeField]
    [SwrveResource("FifthRetentionDay")]
    private int mFifthRetentionDay;
    [SerializeField]
    [SwrveResource("FifthRetentionSteakAmount")]
    private int mFifthRetentionSteakAmount;
    [SerializeField]
    [SwrveResource("FifthRetentionVIPAmount")]
    private int mFifthRetentionVIPAmount;
    [SerializeField]
    [SwrveResource("FifthRetentionCashAmount")]
    private int mFifthRetentionCashAmount;

    /// <summary>
    /// Three independent percentages; nothing here checks their sum or their range.
    /// </summary>
    [SerializeField]
    [SwrveResource("SteakGiftPercentage")]
    private int mSteakGiftPercentage;
    [SerializeField]
    [SwrveResource("CashGiftPercentage")]
    private int mCashGiftPercentage;
    [SerializeField]
    [SwrveResource("VIPGiftPercentage")]
    private int mVIPGiftPercentage;

    /// <summary>
    /// Plain day counts returned as read; no relation between them is enforced here.
    /// </summary>
    [SerializeField]
    [SwrveResource("DaysToBecomeActive")]
    private int mDaysToBecomeActive;
    [SerializeField]
    [SwrveResource("DaysToBecomeInactive")]
    private int mDaysToBecomeInactive;

    [SerializeField]
    [SwrveResource("DaysToClaimReward")]
    private int mDaysToClaimReward;

    /// <summary>
    /// These properties pass the serialized fields through unchanged, and Init reads through them
    /// to build the arrays.
    /// </summary>
    public int FirstRetentionDay
    {
        get { return mFirstRetentionDay; }
    }

    public int FirstRetentionSteakAmount
    {
        get { return mFirstRetentionSteakAmount; }
    }

    public int FirstRetentionVIPAmount
    {
        get { return mFirstRetentionVIPAmount; }
    }

    public int FirstRetentionCashAmount
    {
        get { return mFirstRetentionCashAmount; }
    }

    public int SecondRetentionDay
    {
        get { return mSecondRetentionDay; }
    }

    public int SecondRetentionSteakAmount
    {
        get { return mSecondRetentionSteakAmount; }
    }

    public int SecondRetentionVIPAmount
    {
        get { return mSecondRetentionVIPAmount; }
    }

    public int SecondRetentionCashAmount
    {
        get { return mSecondRetentionCashAmount; }
    }

    public int ThirdRetentionDay
    {
        get { return mThirdRetentionDay; }
    }

    public int ThirdRetentionSteakAmount
    {
        get { return mThirdRetentionSteakAmount; }
    }

    public int ThirdRetentionVIPAmount
    {
        get { return mThirdRetentionVIPAmount; }
    }

    public int ThirdRetentionCashAmount
    {
        get { return mThirdRetentionCashAmount; }
    }

    public int FourthRetentionDay
    {
        get { return mFourthRetentionDay; }
    }

    public int FourthRetentionSteakAmount
    {
        get { return mFourthRetentionSteakAmount; }
    }

    public int FourthRetentionVIPAmount
    {
        get { return mFourthRetentionVIPAmount; }
    }

    public int FourthRetentionCashAmount
    {
        get { return mFourthRetentionCashAmount; }
    }

    public int FifthRetentionDay
    {
        get { return mFifthRetentionDay; }
    }

    public int FifthRetentionSteakAmount
    {
        get { return mFifthRetentionSteakAmount; }
    }

    public int FifthRetentionVIPAmount
    {
        get { return mFifthRetentionVIPAmount; }
    }

    public int FifthRetentionCashAmount
    {
        get { return mFifthRetentionCashAmount; }
    }

    /// <summary>
    /// Returned as stored integers, not fractions; no scaling by 100 happens here.
    /// </summary>
    public int SteakGiftPercentage
    {
        get { return mSteakGiftPercentage; }
    }

    public int CashGiftPercentage
    {
        get { return mCashGiftPercentage; }
    }

    public int VIPGiftPercentage
    {
        get { return mVIPGiftPercentage; }
    }

    public int DaysToBecomeActive
    {
        get { return mDaysToBecomeActive; }
    }

    public int DaysToBecomeInactive
    {
        get { return mDaysToBecomeInactive; }
    }

    public int DaysToClaimReward
    {
        get { return mDaysToClaimReward; }
    }

    /// <summary>
    /// Built from the tier properties in Init; index 0 is tier one and index 4 is tier five.
    /// </summary>
    private int[] mRetentionDays;
    private int[] mRetentionSteakAmounts;
    private int[] mRetentionVIPAmounts;
    private int[] mRetentionCashAmounts;

    /// <summary>
    /// Init is overridden here but SelfInit is not, so only a path that calls Init fills the
    /// arrays.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // The int values are copied into the arrays at this moment, so later changes to the fields
        // do not reach the arrays until Init runs again. Example: with FirstRetentionDay 2 and
        // FirstRetentionCashAmount 100, the day array and the cash array each hold their value at
        // index 0.
        mRetentionDays = new int[5] { FirstRetentionDay, SecondRetentionDay, ThirdRetentionDay, FourthRetentionDay, FifthRetentionDay };
        mRetentionSteakAmounts = new int[5] { FirstRetentionSteakAmount, SecondRetentionSteakAmount, ThirdRetentionSteakAmount, FourthRetentionSteakAmount, FifthRetentionSteakAmount };
        mRetentionVIPAmounts = new int[5] { FirstRetentionVIPAmount, SecondRetentionVIPAmount, ThirdRetentionVIPAmount, FourthRetentionVIPAmount, FifthRetentionVIPAmount };
        mRetentionCashAmounts = new int[5] { FirstRetentionCashAmount, SecondRetentionCashAmount, ThirdRetentionCashAmount, FourthRetentionCashAmount, FifthRetentionCashAmount };
    }

    /// <summary>
    /// Only the exact, case-sensitive strings "Steak" and "VIPCoins" select those two arrays. Every
    /// other name, including null or "steak", gets the cash array.
    /// </summary>
    public int[] GetResourceAmounts(string resourceName)
    {
        if (resourceName == "Steak") return mRetentionSteakAmounts;
        else if (resourceName == "VIPCoins") return mRetentionVIPAmounts;
        else return mRetentionCashAmounts;
    }

    /// <summary>
    /// Each of these returns the internal array itself, so a caller writing an element changes the
    /// value that every later reader sees.
    /// </summary>
    public int[] RetentionDays
    {
        get { return mRetentionDays; }
    }

    public int[] RetentionSteakAmounts
    {
        get { return mRetentionSteakAmounts; }
    }

    public int[] RetentionVIPAmounts
    {
        get { return mRetentionVIPAmounts; }
    }

    public int[] RetentionCashAmounts
    {
        get { return mRetentionCashAmounts; }
    }
}
