/*
 * Groups three Achievement steps into one progression and tracks, per step, whether its reward was
 * claimed and whether the user has seen it unlocked. Both constructors run in a fixed order:
 * register the step IDs with AchievementManager, load the flags from the current user's save data,
 * then build the localized title and body ids from the current step. Serialize writes the flags
 * back as the highest claimed step and highest seen step. The remaining members expose progress,
 * rewards, market ids and texts to the UI, and ShouldBeClaimed decides whether a reward is
 * waiting.
 */
using CoreEngine;
using CoreEngine.BundleManager;
using System;
using System.Collections.Generic;
using TaldavexDexterApi;
using TaldavexDexterApi.Repositories;
using UnityEngine;

/// <summary>
/// Achievements are linked as a family when they represent the same step progression goal.
/// </summary>
public class AchievementsFamily
{
	/// <summary>
	/// Constructors cast a plain int to this enum, so declaration order fixes the mapping: 0 is
	/// Coffee and 6 is BoosterRewind.
	/// </summary>
	public enum AchievementReward
	{
		Coffee,
		Donut,
		Steak,
		Cash,
		BoosterMultiplier,
		BoosterHint,
		BoosterRewind,
	}

	#region Image names
	/// <summary>
	/// Texture names that BuildSpriteMapping loads, one for each reward type.
	/// </summary>
	private const string mSmallEnergyImageName = "gui_icon_food_1";
	private const string mMediumEnergyImageName = "gui_icon_food_2";
	private const string mLargeEnergyImageName = "gui_roulette_icon_steak";
	private const string mCashImageName = "gui_icon_market_offer_2";
	private const string mBoosterx9ImageName = "gui_icon_tactical_booster_3_big";
	private const string mBoosterHintImageName = "gui_icon_tactical_booster_2_big";
	private const string mBoosterRewindImageName = "gui_icon_tactical_booster_1_big";
	#endregion

	/// <summary>
	/// Prepended to the family name to form the save-data key, for example "AchFam_" plus the
	/// family name; Serialize and Deserialize both use it.
	/// </summary>
	private const string SavePrefix = "AchFam_";

	#region MemberAchievements
	private Achievement mFirstStep;
	private Achievement mSecondStep;
	private Achievement mThirdStep;
	#endregion

	#region Text
	protected string mFamilyName;
	protected string mLocaleTitleId;
	private string mCustomTitle = string.Empty;
	protected string mLocaleBodyId;
	private string mCustomBody = string.Empty;
	#endregion

	// Reward Management
	protected string mAchievementImage;
	protected AchievementReward mRewardType;
	protected int mFirstStepRewardAmount = 0;
	protected int mSecondStepRewardAmount = 0;
	protected int mThirdStepRewardAmount = 0;
	protected int mFirstStepMarketId = 0;
	protected int mSecondStepMarketId = 0;
	protected int mThirdStepMarketId = 0;

	#region StepStatus
	/// <summary>
	/// Deserialize sets these cumulatively, so a later step being claimed implies the earlier ones
	/// are claimed too.
	/// </summary>
	protected bool mHasFirstStepBeenClaimed;
	protected bool mHasSecondStepBeenClaimed;
	protected bool mHasThirdStepBeenClaimed;

	// A user must see each unclaimed reward awaiting them before claiming them.
	protected bool mHasUserSeenSecondStep;
	/// <summary>
	/// There is no seen flag for the first step; a stored seen value of 1 or 0 leaves both flags
	/// false.
	/// </summary>
	protected bool mHasUserSeenThirdStep;
	#endregion

	/// <summary>
	/// Resolves the three steps by ID through AchievementManager; unlike the other constructor, the
	/// title and body ids come only from SetTexts.
	/// </summary>
	public AchievementsFamily(AchievementFamilyDescription desc)
	{
		// Setup members
		mFirstStep = AchievementManager.Instance.Get<Achievement>(desc.firstStepID);
		mSecondStep = AchievementManager.Instance.Get<Achievement>(desc.secondStepID);
		mThirdStep = AchievementManager.Instance.Get<Achievement>(desc.thirdStepID);

		mFamilyName = desc.familyID;
		mAchievementImage = string.Empty;

		// Setup rewards
		mRewardType = (AchievementReward)desc.rewardType;

		mFirstStepRewardAmount = desc.firstStepRewardAmount;
		mSecondStepRewardAmount = desc.secondStepRewardAmount;
		mThirdStepRewardAmount = desc.thirdStepRewardAmount;

		mFirstStepMarketId = desc.firstStepTier;
		mSecondStepMarketId = desc.secondStepTier;
		mThirdStepMarketId = desc.thirdStepTier;

		SaveAchievementsReferences();
		// The text ids follow the saved claim flags, so they are built once those are loaded.
		Deserialize();
		SetTexts();
	}

	// Constructor
	public AchievementsFamily(Achievement firstStep,
	                          Achievement secondStep,
	                          Achievement thirdStep,
	                          string familyname,
	                          string localeTitleId,
	                          string localeBodyId,
	                          int rewardType,
	                          int firstStepRewardAmount,
	                          int secondStepRewardAmount,
	                          int thirdStepRewardAmount,
	                          string achievementImage = null,
	                          int firstStepTier = 0,
	                          int secondStepTier = 0,
	                          int thirdStepTier = 0
						  )
	{
		// Setup members
		mFirstStep = firstStep;
		mSecondStep = secondStep;
		mThirdStep = thirdStep;

		mFamilyName = familyname;
		mLocaleTitleId = localeTitleId;
		mLocaleBodyId = localeBodyId;
		mAchievementImage = achievementImage;
		
		// Setup rewards
		mRewardType = (AchievementReward)rewardType;

		mFirstStepRewardAmount = firstStepRewardAmount;
		mSecondStepRewardAmount = secondStepRewardAmount;
		mThirdStepRewardAmount = thirdStepRewardAmount;

		mFirstStepMarketId = firstStepTier;
		mSecondStepMarketId = secondStepTier;
		mThirdStepMarketId = thirdStepTier;

		// Same order as the other constructor: references, saved state, then texts that depend on
		// that state.
		SaveAchievementsReferences();
		Deserialize();
		SetTexts();
	}

#region identifier
	public string FirstStepAchievementName
	{
		get
		{
			return mFirstStep.ID;
		}
	}

	public string SecondStepAchievementName
	{
		get
		{
			return mSecondStep.ID;
		}
	}

	public string ThirdStepAchievementName
	{
		get
		{
			return mThirdStep.ID;
		}
	}

	private void SaveAchievementsReferences()
	{
		// The mock passes null steps, so registering their IDs is skipped.
		if (this is MockAchievementsFamily) { return; }

		// Associate Achievements
		AchievementManager.Instance.SetAchievementReferences(mFamilyName,
															  mFirstStep.ID,
															   mSecondStep.ID,
															    mThirdStep.ID
		);
	}

	/// <summary>
	/// Does nothing while the first or second step is missing, which leaves the ids given to the
	/// constructor in place.
	/// </summary>
	public void SetTexts()
	{
		if (mFirstStep == null || mSecondStep == null) { return; }

		// "A" until the first reward is claimed, "B" after that, and "C" once the second is
		// claimed; claiming the third step does not change the letter. For example, family "coins"
		// with only the first step claimed gives "ACHIEVEMENT_COINS_B_TITLE".
		String currentStep = !mHasFirstStepBeenClaimed ? "A" 
							: mHasSecondStepBeenClaimed ? "C" : "B";


		// Update Model's texts
		mLocaleTitleId = string.Format("ACHIEVEMENT_{0}_{1}_TITLE", mFamilyName, currentStep).ToUpper();
		mLocaleBodyId = string.Format("ACHIEVEMENT_{0}_{1}_DESC", mFamilyName, currentStep).ToUpper();
	}

	/// <summary>
	/// Stored separately from the locale ids; SetTexts never overwrites them.
	/// </summary>
	public void SetCustomTexts(string title, string body)
	{
		mCustomTitle = title;
		mCustomBody = body;
	}
#endregion

	/// <summary>
	/// Marks each completed step and every earlier step as completed and claimed. If only the third
	/// step reports Completed, all three become claimed. The flags are not written back here;
	/// Serialize must be called to keep them.
	/// </summary>
	public void Restore()
	{
		if (mFirstStep.Completed)
		{
			mFirstStep.SetCompleted();
			mHasFirstStepBeenClaimed = true;
		}

		if (mSecondStep.Completed)
		{
			mFirstStep.SetCompleted();
			mSecondStep.SetCompleted();
			mHasFirstStepBeenClaimed = true;
			mHasSecondStepBeenClaimed = true;
		}

		if (mThirdStep.Completed)
		{
			mFirstStep.SetCompleted();
			mSecondStep.SetCompleted();
			mThirdStep.SetCompleted();
			mHasFirstStepBeenClaimed = true;
			mHasSecondStepBeenClaimed = true;
			mHasThirdStepBeenClaimed = true;
		}
	}

#region Save
	/// <summary>
	/// Only ever sets flags to true, so flags already set in memory are never cleared. For example,
	/// StepClaimed = 2 marks the first and second steps as claimed, and StepSeen = 3 marks the
	/// second and third steps as seen.
	/// </summary>
	public void Deserialize()
	{
		SaveData.AchievementFamilyData familyData = TaldavexSingleton.Context.CurrentUser.Get().GetAchievementFamilyData(SavePrefix + mFamilyName);

		// A missing save entry is logged and the flags keep their current values.
		if (familyData == null)
		{
			Debug.LogError("Achievement not found (" + SavePrefix + mFamilyName + ")");
			return;
		}

		int lastClaimedStep = familyData.StepClaimed.Value;

		if (lastClaimedStep >= 3)
		{
			mHasThirdStepBeenClaimed = true;
			mHasSecondStepBeenClaimed = true;
			mHasFirstStepBeenClaimed = true;
		}
		else if (lastClaimedStep >= 2)
		{
			mHasSecondStepBeenClaimed = true;
			mHasFirstStepBeenClaimed = true;
		}
		else if (lastClaimedStep >= 1)
		{
			mHasFirstStepBeenClaimed = true;
		}

		int lastSeenStep = familyData.StepSeen.Value;

		if (lastSeenStep >= 3)
		{
			mHasUserSeenThirdStep = true;
			mHasUserSeenSecondStep = true;
		}
		else if (lastSeenStep >= 2)
		{
			mHasUserSeenSecondStep = true;
		}
	}

	/// <summary>
	/// Collapses the flags to the highest step that is set, which is the inverse of Deserialize.
	/// With save false, the values are only written into the user data object and
	/// TaldavexSingleton.Context.Save is not called.
	/// </summary>
	public void Serialize(bool save = true)
	{
		SaveData.AchievementFamilyData familyData = TaldavexSingleton.Context.CurrentUser.Get().GetAchievementFamilyData(SavePrefix + mFamilyName);

		if (familyData == null)
		{
			Debug.LogError("Achievement not found (" + mFamilyName + ")");
			return;
		}

		int lastClaimedStep = 0;

		// Checks run from highest to lowest, so the third flag alone yields 3. Reading that back
		// with Deserialize then marks all three steps as claimed.
		if (mHasThirdStepBeenClaimed)
		{
			lastClaimedStep = 3;
		}
		else if (mHasSecondStepBeenClaimed)
		{
			lastClaimedStep = 2;
		}
		else if (mHasFirstStepBeenClaimed)
		{
			lastClaimedStep = 1;
		}

		int lastSeenStep = 0;

		if (mHasUserSeenThirdStep)
		{
			lastSeenStep = 3;
		}
		else if (mHasUserSeenSecondStep)
		{
			lastSeenStep = 2;
		}

		familyData.StepClaimed.Value = lastClaimedStep;
		familyData.StepSeen.Value = lastSeenStep;

		if (save)
		{
			TaldavexSingleton.Context.Save(false);
		}
	}
#endregion

	#region Bool

	public bool FirstStepHasClaimed
	{
		set { mHasFirstStepBeenClaimed = value; }
		get { return mHasFirstStepBeenClaimed; }
	}

	public bool SecondStepHasClaimed
	{
		set { mHasSecondStepBeenClaimed = value; }
		get { return mHasSecondStepBeenClaimed; }
	}

	public bool ThirdStepHasClaimed
	{
		set { mHasThirdStepBeenClaimed = value; }
		get { return mHasThirdStepBeenClaimed; }
	}

	/// <summary>
	/// Compares the id with each step's ID in order and stops at the first match.
	/// </summary>
	public bool ContainsAchievement(string id)
	{
		return mFirstStep.ID == id
			|| mSecondStep.ID == id
			|| mThirdStep.ID == id;
	}
#endregion

#region Read access.
	// Progress of each step.
	public virtual float FirstStepProgress
	{
		get
		{
			return mFirstStep.GetProgress(false);
		}
	}

	public virtual float SecondStepProgress
	{
		get
		{
			return mSecondStep.GetProgress(false);
		}
	}

	public virtual float ThirdStepProgress
	{
		get
		{
			return mThirdStep.GetProgress(false);
		}
	}

	public virtual float FirstStepCurrentAmount
	{
		get
		{
			return mFirstStep.GetCurrentAmount();
		}
	}

	public virtual float SecondStepCurrentAmount
	{
		get
		{
			return mSecondStep.GetCurrentAmount();
		}
	}

	public virtual float ThirdStepCurrentAmount
	{
		get
		{
			return mThirdStep.GetCurrentAmount();
		}
	}

	// Amount needed to fill progress bar.
	public virtual int FirstStepAmountNeeded
	{
		get
		{
			// Steps that are not CountAchievement report 1, so they are treated as a single unit
			// of progress.
			if (mFirstStep is CountAchievement)
			{
				return (mFirstStep as CountAchievement).amountNeeded;
			}
			else
			{
				return 1;
			}
		}
		// Forwards the value to the step's SetCount.
		set
		{
			(mFirstStep as CountAchievement).SetCount(value);
		}
	}

	public virtual int SecondStepAmountNeeded
	{
		get
		{
			if (mSecondStep is CountAchievement)
			{
				return (mSecondStep as CountAchievement).amountNeeded;
			}
			else
			{
				return 1;
			}
		}
		set
		{
			(mSecondStep as CountAchievement).SetCount(value);
		}
	}

	public virtual int ThirdStepAmountNeeded
	{
		get
		{
			if (mThirdStep is CountAchievement)
			{
				return (mThirdStep as CountAchievement).amountNeeded;
			}
			else
			{
				return 1;
			}
		}
		set
		{
			(mThirdStep as CountAchievement).SetCount(value);
		}
	}

	// Amount rewarded to user if he claims it.
	public int FirstStepRewardAmount
	{
		get
		{
			return mFirstStepRewardAmount;
		}
	}

	public int SecondStepRewardAmount
	{
		get
		{
			return mSecondStepRewardAmount;
		}
	}

	public int ThirdStepRewardAmount
	{
		get
		{
			return mThirdStepRewardAmount;
		}
	}

	public AchievementReward RewardType
	{
		get
		{
			return mRewardType;
		}
	}

	/// <summary>
	/// Builds a fresh map on each call. If a load throws ArgumentException, the entries assigned
	/// before it remain and the later reward types have no key, so callers may get a partial
	/// dictionary.
	/// </summary>
	public static Dictionary<AchievementReward, Sprite> BuildSpriteMapping()
	{
		Dictionary<AchievementReward, Sprite> sprites = new Dictionary<AchievementReward, Sprite>();
		
		try
		{
			sprites[AchievementReward.Coffee] = AssetLoader.LoadAsset<Texture2D>(mSmallEnergyImageName).CreateSprite();
			sprites[AchievementReward.Donut] = AssetLoader.LoadAsset<Texture2D>(mMediumEnergyImageName).CreateSprite();
			sprites[AchievementReward.Steak] = AssetLoader.LoadAsset<Texture2D>(mLargeEnergyImageName).CreateSprite();
			sprites[AchievementReward.Cash] = AssetLoader.LoadAsset<Texture2D>(mCashImageName).CreateSprite();
			sprites[AchievementReward.BoosterMultiplier] = AssetLoader.LoadAsset<Texture2D>(mBoosterx9ImageName).CreateSprite();
			sprites[AchievementReward.BoosterHint] = AssetLoader.LoadAsset<Texture2D>(mBoosterHintImageName).CreateSprite();
			sprites[AchievementReward.BoosterRewind] = AssetLoader.LoadAsset<Texture2D>(mBoosterRewindImageName).CreateSprite();
		}
		catch (ArgumentException e)
		{
			Debug.LogException(e);
			Debug.LogError("Sprite(s) not found");
		}

		return sprites;
	}

	// Has achievement been completed?
	public virtual bool FirstStepCompleted
	{
		get
		{
			return mFirstStep.Completed;
		}
	}

	public virtual bool SecondStepCompleted
	{
		get
		{
			return mSecondStep.Completed;
		}
	}

	public virtual bool ThirdStepCompleted
	{
		get
		{
			return mThirdStep.Completed;
		}
	}

	// Name of the group of achievements.
	public string FamilyName
	{
		get
		{
			return mFamilyName;
		}
	}

	// Title text locale identifier to update UI.
	public string TitleLocaleId
	{
		get
		{
			return mLocaleTitleId;
		}
	}
	public string CustomTitle
	{
		get
		{
			return mCustomTitle;
		}
	}
	// Description corresponding to the user progression for an achievement in UI.
	public string BodyLocaleId
	{
		get
		{
			return mLocaleBodyId;
		}
	}
	public string CustomBody
	{
		get
		{
			return mCustomBody;
		}
	}
	// Corresponding item in market to represent
	// reward. See achievements table in Model.
	public int FirstStepMarketId
	{
		get
		{
			return mFirstStepMarketId;
		}
	}
	public int SecondStepMarketId
	{
		get
		{
			return mSecondStepMarketId;
		}
	}
	public int ThirdStepMarketId
	{
		get
		{
			return mThirdStepMarketId;
		}
	}

	/// <summary>
	/// Returns true only for the next reward in sequence. An unclaimed first step is always
	/// claimable once completed. Later steps are considered only when isFacebook is true or
	/// blockIfNotFacebook is false. For example, with the first step claimed, isFacebook false and
	/// blockIfNotFacebook true, the result is false even if the second step is complete. The third
	/// step counts only after the second is both completed and claimed.
	/// </summary>
	public bool ShouldBeClaimed(bool isFacebook = false, bool blockIfNotFacebook = false)
	{
		if (FirstStepCompleted)
		{
			if (!FirstStepHasClaimed)
			{
				return true;
			}
			else if (isFacebook || !blockIfNotFacebook)
			{
				if (SecondStepCompleted)
				{
					if (!SecondStepHasClaimed)
					{
						return true;
					}
					else if (ThirdStepCompleted && !ThirdStepHasClaimed)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Determines whether any unclaimed step was already unlocked to
	/// the user.
	/// </summary>
	/// <returns><c>true</c> if the current unclaimed step was seen or no step is awaiting; otherwise, <c>false</c>.</returns>
	public bool HasUserSeenCurrentStepUnlocked()
	{
		// The first step has no seen flag, so a family with nothing claimed counts as seen; a
		// family with all three claimed also returns true.
		if (!mHasFirstStepBeenClaimed)
		{
			return true;
		}
		else if (!mHasSecondStepBeenClaimed)
		{
			return mHasUserSeenSecondStep;
		}
		else if (!mHasThirdStepBeenClaimed)
		{
			return mHasUserSeenThirdStep;
		}

		return true;
	}

	public bool SecondStepSeenByUser
	{
		get
		{
			return mHasUserSeenSecondStep;
		}
		set
		{
			mHasUserSeenSecondStep = value;
		}
	}

	public bool ThirdStepSeenByUser
	{
		get
		{
			return mHasUserSeenThirdStep;
		}
		set
		{
			mHasUserSeenThirdStep = value;
		}
	}
#endregion
}
