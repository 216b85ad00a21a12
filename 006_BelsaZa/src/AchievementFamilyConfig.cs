/*
 * Holds remotely configured achievement families, per-market product ids and a retroactive reward,
 * and turns each family string into an AchievementFamilyDescription. Init builds the
 * market-to-product map from the four product fields, then calls
 * GameAchievements.FillAchievementFamily. GetAchievementFamilies collects a fixed list of the
 * family data strings and parses each one through GetDescriptionFromData. Any string that fails to
 * parse is logged and left out, so the returned list can be shorter than the field list. Nothing
 * is cached: each call parses the strings again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AchievementFamilyConfig : SwrveConfig
{
    /// <summary>
    /// Every occurrence of this character splits a field. An id that itself holds a hyphen shifts
    /// all later fields by one, which usually makes a later int.Parse fail and drops the whole
    /// family.
    /// </summary>
    const char SplitChar = '-';

    #region properties

    /// <summary>
    /// Each family string carries at least eleven hyphen-separated fields: four ids, three reward
    /// amounts, a reward type and three tiers. For example, "famA-s1-s2-s3-10-20-30-1-0-1-2" parses
    /// to reward amounts 10/20/30, reward type 1 and tiers 0/1/2.
    /// </summary>
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData1")]    string mAchievementFamilyData1;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData2")]    string mAchievementFamilyData2;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData3")]    string mAchievementFamilyData3;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData4")]    string mAchievementFamilyData4;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData5")]	 string mAchievementFamilyData5;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData6")]	 string mAchievementFamilyData6;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData7")]	 string mAchievementFamilyData7;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData8")]	 string mAchievementFamilyData8;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData9")]	 string mAchievementFamilyData9;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData10")]  string mAchievementFamilyData10;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData11")]  string mAchievementFamilyData11;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData12")]  string mAchievementFamilyData12;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData13")]  string mAchievementFamilyData13;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData14")]  string mAchievementFamilyData14;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData15")]  string mAchievementFamilyData15;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData16")]  string mAchievementFamilyData16;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData17")]  string mAchievementFamilyData17;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData18")]  string mAchievementFamilyData18;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData19")]  string mAchievementFamilyData19;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData20")]  string mAchievementFamilyData20;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData21")]  string mAchievementFamilyData21;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData22")]  string mAchievementFamilyData22;
    [SerializeField][SwrveResourceAttribute("AchievementFamilyData23")]  string mAchievementFamilyData23;

    /// <summary>
    /// These getters return the raw field. GetProductId returns the same values only after Init has
    /// copied them into mProductIds.
    /// </summary>
    public string productId1 { get { return mProductId1; } }
    public string productId2 { get { return mProductId2; } }
    public string productId3 { get { return mProductId3; } }
    public string productId4 { get { return mProductId4; } }
    [SerializeField][SwrveResourceAttribute("ProductId1")] string mProductId1;
    [SerializeField][SwrveResourceAttribute("ProductId2")] string mProductId2;
    [SerializeField][SwrveResourceAttribute("ProductId3")] string mProductId3;
    [SerializeField][SwrveResourceAttribute("ProductId4")] string mProductId4;

    public int marketTier1 { get { return mMarketTier1; } }
    public int marketTier2 { get { return mMarketTier2; } }
    public int marketTier3 { get { return mMarketTier3; } }
    public int marketTier4 { get { return mMarketTier4; } }
    [SerializeField][SwrveResourceAttribute("MarketTier1")] int	mMarketTier1;
    [SerializeField][SwrveResourceAttribute("MarketTier2")] int	mMarketTier2;
    [SerializeField][SwrveResourceAttribute("MarketTier3")] int	mMarketTier3;
    [SerializeField][SwrveResourceAttribute("MarketTier4")] int	mMarketTier4;

	public int retroactiveRewardType { get { return mRetroactiveRewardType; } }
    /// <summary>
    /// The result is not the stored amount. The stored amount goes through
    /// HappyHoursConfig.ApplyResourceModifier, keyed by the name of the
    /// AchievementsFamily.AchievementReward member that the stored type casts to. If the int has no
    /// named member, ToString gives its digits, so a type of 7 without a member becomes the key
    /// "7".
    /// </summary>
    public int retroactiveRewardAmount 
    { 
        get 
        { 
            return SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(mRetroactiveRewardAmount,((AchievementsFamily.AchievementReward)mRetroactiveRewardType).ToString(), false, false); 
        } 
    }
    [SerializeField][SwrveResourceAttribute("RetroactiveRewardType")] int mRetroactiveRewardType;
    [SerializeField][SwrveResourceAttribute("RetroactiveRewardAmount")] int mRetroactiveRewardAmount;
    #endregion



    /// <summary>
    /// Until Init runs this is empty, and GetProductId throws KeyNotFoundException for every
    /// market.
    /// </summary>
    Dictionary<int,string> mProductIds=new Dictionary<int,string>();
	Dictionary<string, AchievementFamilyDescription> mDefaultData = new Dictionary<string, AchievementFamilyDescription>();

    #region SwrveConfig implementation


    /// <summary>
    /// base.Init runs first so the serialized fields hold their values before they are copied. The
    /// product map is then built before GameAchievements.FillAchievementFamily is called.
    /// </summary>
    public override void Init()
    {
        base.Init ();

        // The keys are fixed at 1 to 4. A value is null if its product field was never set.
        mProductIds = new Dictionary<int, string>
        {
            {1, mProductId1},
            {2, mProductId2},
            {3, mProductId3},
            {4, mProductId4}
        };

        GameAchievements.FillAchievementFamily();
    }

    #endregion

    #region methods

    /// <summary>
    /// The result order follows the order in which the fields are added below. Adding a new data
    /// field to the family list also requires adding it here.
    /// </summary>
    public List<AchievementFamilyDescription> GetAchievementFamilies()
    {
        List<AchievementFamilyDescription> _result = new List<AchievementFamilyDescription>();

        List<string> _families = new List<string>();

        _families.Add(mAchievementFamilyData1);
        _families.Add(mAchievementFamilyData2);
        _families.Add(mAchievementFamilyData3);
        _families.Add(mAchievementFamilyData4);
        _families.Add(mAchievementFamilyData5);
        _families.Add(mAchievementFamilyData6);
        _families.Add(mAchievementFamilyData7);
        _families.Add(mAchievementFamilyData8);
        _families.Add(mAchievementFamilyData9);
        _families.Add(mAchievementFamilyData10);
        _families.Add(mAchievementFamilyData13);
        _families.Add(mAchievementFamilyData14);
        _families.Add(mAchievementFamilyData15);
        _families.Add(mAchievementFamilyData16);
        _families.Add(mAchievementFamilyData17);
        _families.Add(mAchievementFamilyData18);
        _families.Add(mAchievementFamilyData20);
        _families.Add(mAchievementFamilyData21);
        _families.Add(mAchievementFamilyData23);

        // A failed parse returns null and is skipped, so one bad string removes only its own
        // family.
        foreach (string currentFamily in _families)
        {
            AchievementFamilyDescription _result_desc = GetDescriptionFromData(currentFamily);
            if (_result_desc != null)
                _result.Add(_result_desc);
        }

        return _result;
    }


    /// <summary>
    /// Any marketId other than 1 to 4 throws KeyNotFoundException from the dictionary indexer. The
    /// caller must pass a known market.
    /// </summary>
    public string GetProductId(int marketId)
    {
        return mProductIds[marketId];
    }

    /// <summary>
    /// Parsing reads fields 0 through 10 and ignores any extras. A short string throws
    /// IndexOutOfRangeException inside the try and returns null.
    /// </summary>
    AchievementFamilyDescription GetDescriptionFromData(string data)
    {
        AchievementFamilyDescription _family = new AchievementFamilyDescription();

        // This Split runs before the try, so a null data string throws a NullReferenceException
        // that reaches the caller instead of being logged.
        string[] _tmpStrList = data.Split(SplitChar);
        try
        {
            int _tmp = 0;

            _family.familyID = _tmpStrList[0];
            _family.firstStepID = _tmpStrList[1];
            _family.secondStepID = _tmpStrList[2];
            _family.thirdStepID = _tmpStrList[3];
            
            // int.Parse uses the current culture and throws FormatException on text such as "ten",
            // or OverflowException above 2147483647. Both are caught below.
            _tmp = int.Parse(_tmpStrList[4]);
            _family.firstStepRewardAmount =(_tmp);
            _tmp = int.Parse(_tmpStrList[5]);
            _family.secondStepRewardAmount = (_tmp);
            _tmp = int.Parse(_tmpStrList[6]);
            _family.thirdStepRewardAmount = (_tmp);
            _tmp = int.Parse(_tmpStrList[7]);
            _family.rewardType =(_tmp);

            _tmp = int.Parse(_tmpStrList[8]);
            _family.firstStepTier = (_tmp);
            _tmp = int.Parse(_tmpStrList[9]);
            _family.secondStepTier = (_tmp);
            _tmp = int.Parse(_tmpStrList[10]);
            _family.thirdStepTier = (_tmp);

            return _family;
        }
        catch(Exception e)
        {
            // After logging, null is returned so that GetAchievementFamilies drops this family
            // without stopping the loop.
            Debug.LogError("Invalid data for achievement family initialization : "+e);
            return null;
        }
    }

    #endregion
}
