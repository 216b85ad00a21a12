/*
 * Holds friend-referral thresholds and rewards, double-offer product IDs and tiers, and platform
 * switches, all loaded from Swrve. The two step methods turn a zero-based referral step into a
 * required referral count and a reward. Steps 0 and 1 use fixed values, and later steps use an
 * increment. IsOn reads only the Android switch.
 */
using System;
using UnityEngine;

public class FriendReferralConfig : SwrveConfig {
    [SwrveResource("Step1Referrals")]
    [SerializeField]
    private int mStep1Referrals;

    [SwrveResource("Step2Referrals")]
    [SerializeField]
    private int mStep2Referrals;

    [SwrveResource("ReferralsIncrement")]
    [SerializeField]
    private int mReferralsIncrement;

    [SwrveResource("Step1Reward")]
    [SerializeField]
    private int mStep1Reward;

    [SwrveResource("Step2Reward")]
    [SerializeField]
    private int mStep2Reward;

    [SwrveResource("RewardIncrement")]
    [SerializeField]
    private int mRewardIncrement;

    [SwrveResource("RewardLevel")]
    [SerializeField]
    private int mRewardLevel;

    [SwrveResource("WakeupFriendCooldown")]
    [SerializeField]
    private int mWakeupFriendCooldown;
	
	[SwrveResource("LowCostDoubleOfferProductId")][SerializeField]
	private string mLowCostDoubleOfferProductId;
	
	[SwrveResource("MediumCostDoubleOfferProductId")][SerializeField]
	private string mMediumCostDoubleOfferProductId;
	
	[SwrveResource("HighCostDoubleOfferProductId")][SerializeField]
	private string mHighCostDoubleOfferProductId;
	
	[SwrveResource("LowCostTier")][SerializeField]
	private int mLowCostTier;
	
	[SwrveResource("MediumCostTier")][SerializeField]
	private int mMediumCostTier;
	
	[SwrveResource("HighCostTier")][SerializeField]
	private int mHighCostTier;
	
	[SwrveResource("MaxDoubledValueForLowCost")][SerializeField]
	private int mMaxDoubledValueForLowCost;
	
	[SwrveResource("MinDoubledValueForHighCost")][SerializeField]
	private int mMinDoubledValueForHighCost;

    public int RewardLevel { get { return mRewardLevel; } }

    public int WakeupFriendCooldown { get { return mWakeupFriendCooldown; } }

	public string LowCostDoubleOfferProductId { get { return mLowCostDoubleOfferProductId; } }
	
	public string MediumCostDoubleOfferProductId { get { return mMediumCostDoubleOfferProductId; } }
	
	public string HighCostDoubleOfferProductId { get { return mHighCostDoubleOfferProductId; } }
	
	public int LowCostTier { get { return mLowCostTier; } }
	
	public int MediumCostTier { get { return mMediumCostTier; } }
	
	public int HighCostTier { get { return mHighCostTier; } }
	
	public int MaxDoubledValueForLowCost { get { return mMaxDoubledValueForLowCost; } }
	
	public int MinDoubledValueForHighCost { get { return mMinDoubledValueForHighCost; } }

    /// <summary>
    /// Negative steps need 0. For step 2 and above the result is step times the increment and does
    /// not build on the step-2 count. With an increment of 5, step 3 needs 15.
    /// </summary>
    public int GetReferralsNeeded(int step)
    {
        if (step < 0)
        {
            return 0;
        }
        else if (step == 0)
        {
            return mStep1Referrals;
        }
        else if (step == 1)
        {
            return mStep2Referrals;
        }
        else
        {
            return step * mReferralsIncrement;
        }
    }

    /// <summary>
    /// For step 2 and above the reward grows linearly from the step-2 reward. With a step-2 reward
    /// of 100 and an increment of 20, step 3 gives 100 + 20 × 2 = 140. The formula also yields the
    /// step-2 reward at step 1.
    /// </summary>
    public int GetReward(int step)
    {
        if (step < 0)
        {
            return 0;
        }
        else if (step == 0)
        {
            return mStep1Reward;
        }
        else if (step == 1)
        {
            return mStep2Reward;
        }
        else
        {
            return mStep2Reward + (mRewardIncrement * (step - 1));
        }
    }
	
	/// <summary>
	/// Range(0, 1) limits the Inspector slider for these switch fields. It does not check values
	/// that come from Swrve.
	/// </summary>
	[SwrveResource("IOSSwitch"), Range(0f,1f)]
	[SerializeField]
	private int mIOSSwitch;
	
	[SwrveResource("AndroidSwitch"), Range(0f,1f)]
	[SerializeField]
	private int mAndroidSwitch;
	
	[SwrveResource("WebGLSwitch"), Range(0f,1f)]
	[SerializeField]
	private int mWebGLSwitch;
	
	/// <summary>
	/// Only the Android switch is read. The iOS and WebGL switches are stored but not used by this
	/// property.
	/// </summary>
	public bool IsOn
	{
		get
		{
			return mAndroidSwitch != 0;
		}
	}
}
