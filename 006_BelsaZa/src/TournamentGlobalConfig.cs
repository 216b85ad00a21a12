using System;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using Match_3.Gameplay.Tournament;


/// <summary>
/// Global configuration that holds all tournament settings
/// </summary>
public class TournamentGlobalConfig : SwrveConfig
{
    /// <summary>
    /// Autonomy beginning, as a string
    /// </summary>
    [SerializeField]
    [SwrveResource("AutonomyBeginning")]
    private string mAutonomyBeginningStr;

    /// <summary>
    /// Extracted pool data
    /// </summary>
    private List<List<string>> mPools;

    /// <summary>
    /// Autonomy beggining, as a DateTime
    /// </summary>
    private DateTime mAutonomyBeginning;

    /// <summary>
    /// Tournament's ending time
    /// </summary>
    [SerializeField]
    [SwrveResource("TournamentEndTime")]
    private int mTournamentEndTime = 18;

    /// <summary>
    /// Tournaments's length, in days
    /// </summary>
    [SerializeField]
    [SwrveResource("TournamentLengthInDays")]
    private int mTournamentLengthInDays = 7;

    /// <summary>
    /// Tournament' entrance price
    /// </summary>
    [SerializeField]
    [SwrveResource("TournamentPrice")]
    private int mTournamentPrice = 15;

    /// <summary>
    /// For pool 1, reward type
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool1_RewardType")]
    private string mPool1_RewardType = "Coin";

    /// <summary>
    /// For pool 1, prizes when the pool holds 1 to 5 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool1_1To5")]
    private string mPool1_1To5 = "500-250-150-50";

    /// <summary>
    /// For pool 1, prizes when the pool holds 6 to 10 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool1_6To10")]
    private string mPool1_6To10 = "750-500-250-75";

    /// <summary>
    /// For pool 1, prizes when the pool holds 11 to 20 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool1_11To20")]
    private string mPool1_11To20 = "1000-750-500-100";

    /// <summary>
    /// For pool 1, prizes when the pool holds 21 to 35 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool1_21To35")]
    private string mPool1_21To35 = "2000-1000-500-125";

    /// <summary>
    /// For pool 1, prizes when the pool holds 36 players or more
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool1_36Plus")]
    private string mPool1_36Plus = "2500-1500-1000-150";



    /// <summary>
    /// For pool 2, reward type
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool2_RewardType")]
    private string mPool2_RewardType = "Coin";

    /// <summary>
    /// For pool 2, prizes when the pool holds 1 to 5 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool2_1To5")]
    private string mPool2_1To5 = "1000-500-250-75";

    /// <summary>
    /// For pool 2, prizes when the pool holds 6 to 10 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool2_6To10")]
    private string mPool2_6To10 = "2000-1000-500-100";

    /// <summary>
    /// For pool 2, prizes when the pool holds 11 to 20 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool2_11To20")]
    private string mPool2_11To20 = "3000-1500-750-150";

    /// <summary>
    /// For pool 2, prizes when the pool holds 21 to 35 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool2_21To35")]
    private string mPool2_21To35 = "4000-2000-1000-200";

    /// <summary>
    /// For pool 2, prizes when the pool holds 36 players or more
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool2_36Plus")]
    private string mPool2_36Plus = "5000-2500-1000-250";



    /// <summary>
    /// For pool 3, reward type
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool3_RewardType")]
    private string mPool3_RewardType = "Coin";

    /// <summary>
    /// For pool 3, prizes when the pool holds 1 to 5 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool3_1To5")]
    private string mPool3_1To5 = "2000-1000-500-100";

    /// <summary>
    /// For pool 3, prizes when the pool holds 6 to 10 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool3_6To10")]
    private string mPool3_6To10 = "3000-2000-1000-200";

    /// <summary>
    /// For pool 3, prizes when the pool holds 11 to 20 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool3_11To20")]
    private string mPool3_11To20 = "5000-3000-1500-250";

    /// <summary>
    /// For pool 3, prizes when the pool holds 21 to 35 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool3_21To35")]
    private string mPool3_21To35 = "7500-4000-2000-400";

    /// <summary>
    /// For pool 3, prizes when the pool holds 36 players or more
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool3_36Plus")]
    private string mPool3_36Plus = "10000-5000-2500-500";



    /// <summary>
    /// For pool 4, reward type
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool4_RewardType")]
    private string mPool4_RewardType = "SmallEnergy";

    /// <summary>
    /// For pool 4, prizes when the pool holds 1 to 5 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool4_1To5")]
    private string mPool4_1To5 = "2-2-1-1";

    /// <summary>
    /// For pool 4, prizes when the pool holds 6 to 10 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool4_6To10")]
    private string mPool4_6To10 = "3-2-2-1";

    /// <summary>
    /// For pool 4, prizes when the pool holds 11 to 20 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool4_11To20")]
    private string mPool4_11To20 = "3-3-2-1";

    /// <summary>
    /// For pool 4, prizes when the pool holds 21 to 35 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool4_21To35")]
    private string mPool4_21To35 = "4-3-2-1";

    /// <summary>
    /// For pool 4, prizes when the pool holds 36 players or more
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool4_36Plus")]
    private string mPool4_36Plus = "5-3-2-1";



    /// <summary>
    /// For pool 5, reward type
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool5_RewardType")]
    private string mPool5_RewardType = "MediumEnergy";

    /// <summary>
    /// For pool 5, prizes when the pool holds 1 to 5 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool5_1To5")]
    private string mPool5_1To5 = "2-2-1-1";

    /// <summary>
    /// For pool 5, prizes when the pool holds 6 to 10 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool5_6To10")]
    private string mPool5_6To10 = "3-2-2-1";

    /// <summary>
    /// For pool 5, prizes when the pool holds 11 to 20 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool5_11To20")]
    private string mPool5_11To20 = "3-3-2-1";

    /// <summary>
    /// For pool 5, prizes when the pool holds 21 to 35 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool5_21To35")]
    private string mPool5_21To35 = "4-3-2-1";

    /// <summary>
    /// For pool 5, prizes when the pool holds 36 players or more
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool5_36Plus")]
    private string mPool5_36Plus = "5-3-2-1";



    /// <summary>
    /// For pool 6, reward type
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool6_RewardType")]
    private string mPool6_RewardType = "LargeEnergy";

    /// <summary>
    /// For pool 6, prizes when the pool holds 1 to 5 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool6_1To5")]
    private string mPool6_1To5 = "2-2-1-1";

    /// <summary>
    /// For pool 6, prizes when the pool holds 6 to 10 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool6_6To10")]
    private string mPool6_6To10 = "3-2-2-1";

    /// <summary>
    /// For pool 6, prizes when the pool holds 11 to 20 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool6_11To20")]
    private string mPool6_11To20 = "3-3-2-1";

    /// <summary>
    /// For pool 6, prizes when the pool holds 21 to 35 players
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool6_21To35")]
    private string mPool6_21To35 = "4-3-2-1";

    /// <summary>
    /// For pool 6, prizes when the pool holds 36 players or more
    /// </summary>
    [SerializeField]
    [SwrveResource("Pool6_36Plus")]
    private string mPool6_36Plus = "5-3-2-1";


    /// <summary>
    /// Buy back price for coin rewards (top 3 - others)
    /// </summary>
    [SerializeField]
    [SwrveResource("CoinBuyBackPrice")]
    private string mCoinBuyBackPrice = "12-16";

    /// <summary>
    /// Buy back price for small consumable rewards (top 3 - others)
    /// </summary>
    [SerializeField]
    [SwrveResource("SmallConsumableBuyBackPrice")]
    private string mSmallConsumableBuyBackPrice = "7500-10000";

    /// <summary>
    /// Buy back price for medium consumable rewards (top 3 - others)
    /// </summary>
    [SerializeField]
    [SwrveResource("MediumConsumableBuyBackPrice")]
    private string mMediumConsumableBuyBackPrice = "20000-25000";

    /// <summary>
    /// Buy back price for large consumable rewards (top 3 - others)
    /// </summary>
    [SerializeField]
    [SwrveResource("LargeConsumableBuyBackPrice")]
    private string mLargeConsumableBuyBackPrice = "50000-60000";



    /// <summary>
    /// Number of hints to give
    /// </summary>
    [SerializeField]
    [SwrveResource("GenericHelperHint")]
    private int mGenericHelperHint = 3;

    /// <summary>
    /// Time to lock a pool in minutes
    /// </summary>
    [SerializeField]
    [SwrveResource("PoolLockTime")]
    private int mPoolLockTime = 1440;



    /// <summary>
    /// Tournament's end time
    /// </summary>
    public int TournamentEndTime
    {
        get
        {
            return mTournamentEndTime;
        }
    }

    /// <summary>
    /// Tournament's length, in days
    /// </summary>
    public int TournamentLengthInDays
    {
        get
        {
            return mTournamentLengthInDays;
        }
    }

    /// <summary>
    /// Tournament's entrance price
    /// </summary>
    public int TournamentPrice
    {
        get
        {
            return mTournamentPrice;
        }
    }

    /// <summary>
    /// DateTime version of the AutonomyBeggining string
    /// </summary>
    public DateTime AutonomyBeginning
    {
        get
        {
            // The string is read lazily on first access, so a value changed after that first read
            // is not picked up until the cached DateTime is reset.
            if (mAutonomyBeginning == DateTime.MinValue)
            {
                // The parsed value is cached and DateTime.MinValue is the "not parsed yet" marker,
                // so a string that parses to MinValue is parsed again on every read.
                mAutonomyBeginning = TournamentUtils.ParseToUtc(mAutonomyBeginningStr);
            }
            return mAutonomyBeginning;
        }
    }

    /// <summary>
    /// Number of hints to be earned
    /// </summary>
    public int GenericHelperHint
    {
        get
        {
            return mGenericHelperHint;
        }
    }

    /// <summary>
    /// Pool lock time
    /// </summary>
    public int PoolLockTime
    {
        get
        {
            return mPoolLockTime;
        }
    }


    /// <summary>
    /// Initializas the global config
    /// </summary>
    public override void Init()
    {
        base.Init();
        // Init and SelfInit both end here, so the pool lists always reflect whichever source ran
        // last; GetRewards fails until one of them has run.
        Populate();
    }

    /// <summary>
    /// Populate from local resources only
    /// </summary>
    public override void SelfInit()
    {
        base.SelfInit();
        Populate();
    }

    /// <summary>
    /// Populate the pool settings
    /// </summary>
    private void Populate()
    {
        // A new outer list is built each time, so a second populate replaces the old lists rather
        // than appending a second copy of the six pools.
        mPools = new List<List<string>>();

        // Each inner list is ordered by ascending player bracket; GetRewards picks index 0 to 4 by
        // position, so the order here must match its thresholds.
        List<string> pool1 = new List<string>()
        {
            mPool1_1To5,
            mPool1_6To10,
            mPool1_11To20,
            mPool1_21To35,
            mPool1_36Plus
        };

        List<string> pool2 = new List<string>()
        {
            mPool2_1To5,
            mPool2_6To10,
            mPool2_11To20,
            mPool2_21To35,
            mPool2_36Plus
        };

        List<string> pool3 = new List<string>()
        {
            mPool3_1To5,
            mPool3_6To10,
            mPool3_11To20,
            mPool3_21To35,
            mPool3_36Plus
        };

        List<string> pool4 = new List<string>()
        {
            mPool4_1To5,
            mPool4_6To10,
            mPool4_11To20,
            mPool4_21To35,
            mPool4_36Plus
        };

        List<string> pool5 = new List<string>()
        {
            mPool5_1To5,
            mPool5_6To10,
            mPool5_11To20,
            mPool5_21To35,
            mPool5_36Plus
        };

        List<string> pool6 = new List<string>()
        {
            mPool6_1To5,
            mPool6_6To10,
            mPool6_11To20,
            mPool6_21To35,
            mPool6_36Plus
        };

        // Insertion order is the pool index: pool N sits at index N-1, which is what GetRewards
        // relies on.
        mPools.Add(pool1);
        mPools.Add(pool2);
        mPools.Add(pool3);
        mPools.Add(pool4);
        mPools.Add(pool5);
        mPools.Add(pool6);
    }

    /// <summary>
    /// Gets a pool setting for a count
    /// </summary>
    /// <param name="poolID">The ID of the pool, going from 1 to 6</param>
    /// <param name="playerCount">The number of players in the pool</param>
    /// <returns>The pool reward settings</returns>
    public int[] GetRewards(int poolID, int playerCount)
    {
        // Pool IDs are 1-based; an ID of 0 or above 6 throws ArgumentOutOfRangeException here
        // instead of returning a default.
        List<string> selectedPool = mPools[poolID -1];

        string rewards;
        // Brackets are inclusive upper bounds: 5 players uses index 0, 6 uses index 1, 36 or more
        // uses index 4. A count of zero or a negative count also falls into the first bracket.
        if (playerCount <= 5)
        {
            rewards = selectedPool[0];
        }
        else if (playerCount <= 10)
        {
            rewards = selectedPool[1];   
        }
        else if (playerCount <= 20)
        {
            rewards = selectedPool[2];
        }
        else if (playerCount <= 35)
        {
            rewards = selectedPool[3];
        }
        else
        {
            rewards = selectedPool[4];
        }

        // Tiers are dash-separated, so "500-250-150-50" yields {500, 250, 150, 50}. The array
        // length follows the string, not a fixed rank count.
        string[] temp = rewards.Split('-');
        int[] result = new int[temp.Length];

        for (int i = 0; i < temp.Length; i++)
        {
            // A non-numeric or empty segment, such as from a doubled or trailing dash, makes
            // int.Parse throw FormatException.
            result[i] = int.Parse(temp[i]);
        }

        return result;
    }

    /// <summary>
    /// Gets the reward type for a pool
    /// </summary>
    /// <param name="poolID">The ID of the pool</param>
    /// <returns>The reward type</returns>
    public string GetRewardType(int poolID)
    {
        // Unlike GetRewards, an unknown pool ID here gives an empty string rather than an
        // exception.
        switch(poolID)
        {
            case 1:
                return mPool1_RewardType;
            case 2:
                return mPool2_RewardType;
            case 3:
                return mPool3_RewardType;
            case 4:
                return mPool4_RewardType;
            case 5:
                return mPool5_RewardType;
            case 6:
                return mPool6_RewardType;
            default:
                return string.Empty;

        }
    }


    /// <summary>
    /// Gets teh buy back price for a tournament reward
    /// </summary>
    /// <param name="rewardType">The reward type to be sold</param>
    /// <param name="quantity">How many will be sold</param>
    /// <param name="playerRank">The player rank (if its top 3 or not, at least for now...)</param>
    /// <returns>The coin cost</returns>
    public int GetBuyBackPrice(string rewardType, int quantity, int playerRank)
    {
        // An unmatched reward type keeps a price of 1, so the result is the quantity itself.
        int price = 1;
        switch(rewardType)
        {
            // These keys are matched exactly and case-sensitively against rewardType.
            case "Coins":
                // Ranks 1 to 3 use the first value of the pair and every other rank the second, so
                // with "12-16" a rank-2 buy-back of 5 costs 12 * 5 = 60.
                price = GetBaseCost(mCoinBuyBackPrice, playerRank <= 3);
                break;
            case "ConsumableSmall":
                price = GetBaseCost(mSmallConsumableBuyBackPrice, playerRank <= 3);
                break;
            case "ConsumableMedium":
                price = GetBaseCost(mMediumConsumableBuyBackPrice, playerRank <= 3);
                break;
            case "ConsumableLarge":
                price = GetBaseCost(mLargeConsumableBuyBackPrice, playerRank <= 3);
                break;
        }
        // The product is unchecked int arithmetic, so a large quantity times a large base cost can
        // wrap around.
        return price * quantity;
    }

    /// <summary>
    /// Extracts teh base cost for a given config setting based on a condition
    /// </summary>
    /// <param name="baseCostString">The string extracted from the config</param>
    /// <param name="isTop3">Is top 3</param>
    /// <returns>The base cost</returns>
    private int GetBaseCost(string baseCostString, bool isTop3)
    {
        // The string must hold at least two dash-separated numbers, or reading values[1] throws
        // IndexOutOfRangeException for non-top-3 players.
        string[] values = baseCostString.Split('-');
        if (isTop3)
        {
            return int.Parse(values[0]);
        }
        return int.Parse(values[1]);
    }
}
