/*
 * Holds the economy and scoring tuning values, each field tied by SwrveResource to a named
 * resource key, and turns them into lookups for energy packs, boosters, stars, object counts, XP,
 * cash and time bonuses. Init and SelfInit each run the base setup and then Populate, which copies
 * the flat numbered fields into ordered lists and arrays. Every lookup below reads those
 * collections, so they are null and the lookups throw until one of the two has run. Star progress
 * sums per-star score increments into cumulative thresholds. Object counts come from the first
 * difficulty tier whose score threshold is above the current score, and the time bonus follows an
 * arctangent curve with a linear decay past an upper time limit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Taldavex.Logger;

[Serializable]
public class EconomyConfig : SwrveConfig
{
	#region Public Struct / Enum
    /// <summary>
    /// Selects which set of numbered EnergyPack fields GetPackData reads; None, and any value
    /// outside the listed ones, gets the zeroed default pack.
    /// </summary>
    public enum EnergyPackType
	{
		None,
		Small,
		Medium,
		Large
	}
	
	/// <summary>
	/// Value type built and returned by GetPackData, so each call hands back an independent copy
	/// that callers can change without touching the config.
	/// </summary>
	public struct EnergyPack
	{
		public string mName;
		public int mStarCost;
		public int mEnergyGain;

		public EnergyPackType mEnergyPackType;
	}
	
	/// <summary>
	/// Name and cost pair for one tactical booster; FillTacticalBoosters creates three of them in
	/// config order 1 to 3.
	/// </summary>
	public class TacticalBoosterData
	{
		public string Name;
		public int Cost;

		public TacticalBoosterData( string name, int cost )
		{
			Name = name;
			Cost = cost;
		}
	}
	#endregion
	
	/// <summary>
	/// One difficulty tier: mScore is the score the current score must stay below for this tier to
	/// be chosen, and difficultiesCount holds per-category object counts parsed from a
	/// dash-separated string.
	/// </summary>
	public class HoDifficulty
	{
		/// <summary>
		/// Parsing happens once here, so a malformed count string throws while Populate runs, not
		/// later when the tier is looked up.
		/// </summary>
		public HoDifficulty(int score, string objectCountString)
		{
			mScore = score;
			difficultiesCount = ObjectCountStringToIntArray(objectCountString);
		}

		/// <summary>
		/// Total objects for the tier, summed on every read; for the string "4-2-1" it returns 7.
		/// </summary>
		public int ObjectsCount
		{
			get
			{
				int res = 0;
				foreach (int difficultyCount in difficultiesCount)
				{
					res += difficultyCount;
				}
				return res;
			}
		}

		/// <summary>
		/// Turns a string such as "4-2-1" into {4, 2, 1}; the array length follows the number of
		/// dash-separated parts, so it is not fixed at three.
		/// </summary>
		private int[] ObjectCountStringToIntArray(string objectCount)
		{
		    if (string.IsNullOrEmpty(objectCount))
		    {
		        // Null or empty config strings fall back to six objects in the first category and
		        // none in the other two, so ObjectsCount is 6.
		        return new int[] {6, 0, 0};
		    }
			// Each part goes through int.Parse, so a non-numeric part or an empty one (as in
			// "3--2") raises FormatException.
			string[] tmpArray = objectCount.Split('-');
			int[] retVal = new int[tmpArray.Length];
			for (int i = 0; i < tmpArray.Length; i++)
			{
				retVal[i] = int.Parse(tmpArray[i]);
			}

			return retVal;
		}

		public int mScore;
		public int[] difficultiesCount;
	}
	
	private const int LastPool = 29;
	/// <summary>
	/// GetHoObjectCount returns this when the current score is at or above every tier threshold.
	/// </summary>
	private const int MaxObjectCount = 12;
	
	// old score related parameters
	[SerializeField, SwrveResource("HoObjectCount0")]
	[Obsolete("HoObjectCountX is deprecated, use HoObjectCountXBase instead", true)]
	private string mHoObjectCount0 = null;

	[SerializeField, SwrveResource("HoObjectCount1")]
	[Obsolete("HoObjectCountX is deprecated, use HoObjectCountXBase instead", true)]
	private string mHoObjectCount1 = null;

	[SerializeField, SwrveResource("HoObjectCount2")]
	[Obsolete("HoObjectCountX is deprecated, use HoObjectCountXBase instead", true)]
	private string mHoObjectCount2 = null;

	[SerializeField, SwrveResource("HoObjectCount3")]
	[Obsolete("HoObjectCountX is deprecated, use HoObjectCountXBase instead", true)]
	private string mHoObjectCount3 = null;

	[SerializeField, SwrveResource("HoObjectCount4")]
	[Obsolete("HoObjectCountX is deprecated, use HoObjectCountXBase instead", true)]
	private string mHoObjectCount4 = null;

	[SerializeField, SwrveResource("HoObjectCount5")]
	[Obsolete("HoObjectCountX is deprecated, use HoObjectCountXBase instead", true)]
	private string mHoObjectCount5 = null;

	[SerializeField, SwrveResource("HoObjectCount6")]
	[Obsolete("HoObjectCountX is deprecated, use HoObjectCountXBase instead", true)]
	private string mHoObjectCount6 = null;
	
	/// <summary>
	/// Dash-separated object count strings, paired by index with mHoDifficulty0 to mHoDifficulty6
	/// in FillHoDifficulties to build the regular tiers.
	/// </summary>
	[SerializeField, SwrveResource("HoObjectCount0Base")]
	private string mHoObjectCount0Base = null;
	[SerializeField, SwrveResource("HoObjectCount1Base")]
	private string mHoObjectCount1Base = null;
	[SerializeField, SwrveResource("HoObjectCount2Base")]
	private string mHoObjectCount2Base = null;
	[SerializeField, SwrveResource("HoObjectCount3Base")]
	private string mHoObjectCount3Base = null;
	[SerializeField, SwrveResource("HoObjectCount4Base")]
	private string mHoObjectCount4Base = null;
	[SerializeField, SwrveResource("HoObjectCount5Base")]
	private string mHoObjectCount5Base = null;
	[SerializeField, SwrveResource("HoObjectCount6Base")]
	private string mHoObjectCount6Base = null;
	
	/// <summary>
	/// Same format as the Base strings, paired with the FTUE2 difficulty scores to build the second
	/// tier list.
	/// </summary>
	[SerializeField, SwrveResource("HoObjectCount0FTUE2")]
	private string mHoObjectCount0FTUE2 = null;
	[SerializeField, SwrveResource("HoObjectCount1FTUE2")]
	private string mHoObjectCount1FTUE2 = null;
	[SerializeField, SwrveResource("HoObjectCount2FTUE2")]
	private string mHoObjectCount2FTUE2 = null;
	[SerializeField, SwrveResource("HoObjectCount3FTUE2")]
	private string mHoObjectCount3FTUE2 = null;
	[SerializeField, SwrveResource("HoObjectCount4FTUE2")]
	private string mHoObjectCount4FTUE2 = null;
	[SerializeField, SwrveResource("HoObjectCount5FTUE2")]
	private string mHoObjectCount5FTUE2 = null;
	[SerializeField, SwrveResource("HoObjectCount6FTUE2")]
	private string mHoObjectCount6FTUE2 = null;
	
	/// <summary>
	/// Copied in this order into mHoStarLimits, which GetHoStarLimits hands out; nothing else in
	/// this class reads them.
	/// </summary>
	[SerializeField, SwrveResource("HoLimitStar0")]
	private int mHoLimitStar0 = 0;
	[SerializeField, SwrveResource("HoLimitStar1")]
	private int mHoLimitStar1 = 0;
	[SerializeField, SwrveResource("HoLimitStar2")]
	private int mHoLimitStar2 = 0;
	[SerializeField, SwrveResource("HoLimitStar3")]
	private int mHoLimitStar3 = 0;
	[SerializeField, SwrveResource("HoLimitStar4")]
	private int mHoLimitStar4 = 0;
	
	/// <summary>
	/// Tier score thresholds searched in this order by a first-match loop, so they need to rise
	/// from 0 to 6 for the later tiers to be reachable.
	/// </summary>
	[SerializeField, SwrveResource("HoDifficulty0")]
	private int mHoDifficulty0 = 0;
	[SerializeField, SwrveResource("HoDifficulty1")]
	private int mHoDifficulty1 = 0;
	[SerializeField, SwrveResource("HoDifficulty2")]
	private int mHoDifficulty2 = 0;
	[SerializeField, SwrveResource("HoDifficulty3")]
	private int mHoDifficulty3 = 0;
	[SerializeField, SwrveResource("HoDifficulty4")]
	private int mHoDifficulty4 = 0;
	[SerializeField, SwrveResource("HoDifficulty5")]
	private int mHoDifficulty5 = 0;
	[SerializeField, SwrveResource("HoDifficulty6")]
	private int mHoDifficulty6 = 0;
	
	[SerializeField, SwrveResource("HoDifficulty0FTUE2")]
	private int mHoDifficulty0FTUE2 = 0;
	[SerializeField, SwrveResource("HoDifficulty1FTUE2")]
	private int mHoDifficulty1FTUE2 = 0;
	[SerializeField, SwrveResource("HoDifficulty2FTUE2")]
	private int mHoDifficulty2FTUE2 = 0;
	[SerializeField, SwrveResource("HoDifficulty3FTUE2")]
	private int mHoDifficulty3FTUE2 = 0;
	[SerializeField, SwrveResource("HoDifficulty4FTUE2")]
	private int mHoDifficulty4FTUE2 = 0;
	[SerializeField, SwrveResource("HoDifficulty5FTUE2")]
	private int mHoDifficulty5FTUE2 = 0;
	[SerializeField, SwrveResource("HoDifficulty6FTUE2")]
	private int mHoDifficulty6FTUE2 = 0;
	
	[SerializeField, SwrveResource("HoPool_1")]
	private int mHoPool1 = 0;
	[SerializeField, SwrveResource("HoPool_2")]
	private int mHoPool2 = 0;
	[SerializeField, SwrveResource("HoPool_3")]
	private int mHoPool3 = 0;
	[SerializeField, SwrveResource("HoPool_4")]
	private int mHoPool4 = 0;
	[SerializeField, SwrveResource("HoPool_5")]
	private int mHoPool5 = 0;
	[SerializeField, SwrveResource("HoPool_6")]
	private int mHoPool6 = 0;
	[SerializeField, SwrveResource("HoPool_7")]
	private int mHoPool7 = 0;
	[SerializeField, SwrveResource("HoPool_8")]
	private int mHoPool8 = 0;
	[SerializeField, SwrveResource("HoPool_9")]
	private int mHoPool9 = 0;
	[SerializeField, SwrveResource("HoPool_10")]
	private int mHoPool10 = 0;
	[SerializeField, SwrveResource("HoPool_11")]
	private int mHoPool11 = 0;
	[SerializeField, SwrveResource("HoPool_12")]
	private int mHoPool12 = 0;
	[SerializeField, SwrveResource("HoPool_13")]
	private int mHoPool13 = 0;
	[SerializeField, SwrveResource("HoPool_14")]
	private int mHoPool14 = 0;
	[SerializeField, SwrveResource("HoPool_15")]
	private int mHoPool15 = 0;
	[SerializeField, SwrveResource("HoPool_16")]
	private int mHoPool16 = 0;
	[SerializeField, SwrveResource("HoPool_17")]
	private int mHoPool17 = 0;
	[SerializeField, SwrveResource("HoPool_18")]
	private int mHoPool18 = 0;
	[SerializeField, SwrveResource("HoPool_19")]
	private int mHoPool19 = 0;
	[SerializeField, SwrveResource("HoPool_20")]
	private int mHoPool20 = 0;
	[SerializeField, SwrveResource("HoPool_21")]
	private int mHoPool21 = 0;
	[SerializeField, SwrveResource("HoPool_22")]
	private int mHoPool22 = 0;
	[SerializeField, SwrveResource("HoPool_23")]
	private int mHoPool23 = 0;
	[SerializeField, SwrveResource("HoPool_24")]
	private int mHoPool24 = 0;
	[SerializeField, SwrveResource("HoPool_25")]
	private int mHoPool25 = 0;
	[SerializeField, SwrveResource("HoPool_26")]
	private int mHoPool26 = 0;
	[SerializeField, SwrveResource("HoPool_27")]
	private int mHoPool27 = 0;
	[SerializeField, SwrveResource("HoPool_28")]
	private int mHoPool28 = 0;
	[SerializeField, SwrveResource("HoPool_29")]
	private int mHoPool29 = 0;
	[SerializeField, SwrveResource("HoPool_30")]
	private int mHoPool30 = 0;
	
	/// <summary>
	/// Score needed for each successive star as an increment, not a running total; GetHoStarImpl
	/// and GetHoScoreNeededForNextStarImpl add them up.
	/// </summary>
	[SerializeField, SwrveResource("HoStar_1")]
	private int mHoStar1 = 0;
	[SerializeField, SwrveResource("HoStar_2")]
	private int mHoStar2 = 0;
	[SerializeField, SwrveResource("HoStar_3")]
	private int mHoStar3 = 0;
	[SerializeField, SwrveResource("HoStar_4")]
	private int mHoStar4 = 0;
	[SerializeField, SwrveResource("HoStar_5")]
	private int mHoStar5 = 0;
	
	/// <summary>
	/// Increment lists with the same meaning as HoStar, used by the FTUE2, time attack and time
	/// attack FTUE2 star lookups.
	/// </summary>
	[SerializeField, SwrveResource("HoScoreFTUE2_1")]
	int mHoScoreFTUE2_1 = 0;
	[SerializeField, SwrveResource("HoScoreFTUE2_2")]
	int mHoScoreFTUE2_2 = 0;
	[SerializeField, SwrveResource("HoScoreFTUE2_3")]
	int mHoScoreFTUE2_3 = 0;
	[SerializeField, SwrveResource("HoScoreFTUE2_4")]
	int mHoScoreFTUE2_4 = 0;
	[SerializeField, SwrveResource("HoScoreFTUE2_5")]
	int mHoScoreFTUE2_5 = 0;
	
	[SerializeField, SwrveResource("HoScoreTimeAttack_1")]
	int mHoScoreTimeAttack_1 = 0;
	[SerializeField, SwrveResource("HoScoreTimeAttack_2")]
	int mHoScoreTimeAttack_2 = 0;
	[SerializeField, SwrveResource("HoScoreTimeAttack_3")]
	int mHoScoreTimeAttack_3 = 0;
	[SerializeField, SwrveResource("HoScoreTimeAttack_4")]
	int mHoScoreTimeAttack_4 = 0;
	[SerializeField, SwrveResource("HoScoreTimeAttack_5")]
	int mHoScoreTimeAttack_5 = 0;
	
	[SerializeField, SwrveResource("HoScoreTimeAttackFTUE2_1")]
	int mHoScoreTimeAttackFTUE2_1 = 0;
	[SerializeField, SwrveResource("HoScoreTimeAttackFTUE2_2")]
	int mHoScoreTimeAttackFTUE2_2 = 0;
	[SerializeField, SwrveResource("HoScoreTimeAttackFTUE2_3")]
	int mHoScoreTimeAttackFTUE2_3 = 0;
	[SerializeField, SwrveResource("HoScoreTimeAttackFTUE2_4")]
	int mHoScoreTimeAttackFTUE2_4 = 0;
	[SerializeField, SwrveResource("HoScoreTimeAttackFTUE2_5")]
	int mHoScoreTimeAttackFTUE2_5 = 0;
	
	[SerializeField, SwrveResource("HoExoticUnlockCost_1")]
	private int mHoExoticUnlockCost_1 = 0;
	[SerializeField, SwrveResource("HoExoticUnlockCost_2")]
	private int mHoExoticUnlockCost_2 = 0;
	[SerializeField, SwrveResource("HoExoticUnlockCost_3")]
	private int mHoExoticUnlockCost_3 = 0;
	
	/// <summary>
	/// Raw value; the public getter passes it through HappyHoursConfig before returning it.
	/// </summary>
	[SerializeField, SwrveResource("HoEnergyCost")]
	private int mHoEnergyCost = 0;
	
	[SerializeField, SwrveResource("HoMasterEnergyCost")]
	private int mHoMasterEnergyCost = 0;

	[SerializeField, SwrveResource("EnergyGeneratorAmountByLoop")]
	int mEnergyGeneratorAmountByLoop = 0;
	
	[SerializeField, SwrveResource("EnergyGeneratorLoopLenght")]
	int mEnergyGeneratorLoopLenght = 0;
	
	[SerializeField, SwrveResource("GeneratedEnergyCap")]
	int mGeneratedEnergyCap = 0;
	
	[SerializeField, SwrveResource("SocialGains")]
	int mSocialGains = 0; // Social coins gained from Social activation
	
	[SerializeField, SwrveResource("MGSessionMaxGain")]
	int mMGSessionMaxGain = 0; // Mini games  gains 
	
	[SerializeField, SwrveResource("StartingXP")]
	int mStartingXP = 0;
	
	[SerializeField, SwrveResource("StartingEnergy")]
	int mStartingEnergy = 0;
	
	[SerializeField, SwrveResource("StartingCash")]
	int mStartingCash = 0;
	
	[SerializeField, SwrveResource("StartingSocialCoins")]
	int mStartingSocialCoins = 0;
	
	[SerializeField, SwrveResource("StartingStar")]
	private int mStartingStar = 0;
	
	/// <summary>
	/// Starts at 150 instead of 0, so this is the value seen until something assigns the field.
	/// </summary>
	[SerializeField, SwrveResource("TodoRubyCost")]
	private int mTodoRubyCost = 150;

	/// <summary>
	/// Score for a given number of collected objects; FillHoObjectCollectedScore stores _1 at index
	/// 0, so index n holds the score for n collected.
	/// </summary>
	[SerializeField, SwrveResource("HoObjectCollectedScore_1")]
	private int mHoObjectCollectedScore_1 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_2")]
	private int mHoObjectCollectedScore_2 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_3")]
	private int mHoObjectCollectedScore_3 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_4")]
	private int mHoObjectCollectedScore_4 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_5")]
	private int mHoObjectCollectedScore_5 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_6")]
	private int mHoObjectCollectedScore_6 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_7")]
	private int mHoObjectCollectedScore_7 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_8")]
	private int mHoObjectCollectedScore_8 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_9")]
	private int mHoObjectCollectedScore_9 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_10")]
	private int mHoObjectCollectedScore_10 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_11")]
	private int mHoObjectCollectedScore_11 = 0;
	[SerializeField, SwrveResource("HoObjectCollectedScore_12")]
	private int mHoObjectCollectedScore_12 = 0;

	/// <summary>
	/// Six bonuses matched by GetMultiplierBonus, in order, to the X1, X2, X5, X10, X50 and X100
	/// multiplier indices.
	/// </summary>
	[SerializeField, SwrveResource("HoScoreFromMultiplier_1")]
	private int mHoScoreFromMultiplier_1 = 0;
	[SerializeField, SwrveResource("HoScoreFromMultiplier_2")]
	private int mHoScoreFromMultiplier_2 = 0;
	[SerializeField, SwrveResource("HoScoreFromMultiplier_3")]
	private int mHoScoreFromMultiplier_3 = 0;
	[SerializeField, SwrveResource("HoScoreFromMultiplier_4")]
	private int mHoScoreFromMultiplier_4 = 0;
	[SerializeField, SwrveResource("HoScoreFromMultiplier_5")]
	private int mHoScoreFromMultiplier_5 = 0;
	[SerializeField, SwrveResource("HoScoreFromMultiplier_6")]
	private int mHoScoreFromMultiplier_6 = 0;

	/// <summary>
	/// Same six-slot layout as the plain multiplier bonuses, read by GetMultiplierBoostedBonus.
	/// </summary>
	[SerializeField, SwrveResource("HoScoreFromBoostedMultiplier_1")]
	private int mHoScoreFromBoostedMultiplier_1 = 0;
	[SerializeField, SwrveResource("HoScoreFromBoostedMultiplier_2")]
	private int mHoScoreFromBoostedMultiplier_2 = 0;
	[SerializeField, SwrveResource("HoScoreFromBoostedMultiplier_3")]
	private int mHoScoreFromBoostedMultiplier_3 = 0;
	[SerializeField, SwrveResource("HoScoreFromBoostedMultiplier_4")]
	private int mHoScoreFromBoostedMultiplier_4 = 0;
	[SerializeField, SwrveResource("HoScoreFromBoostedMultiplier_5")]
	private int mHoScoreFromBoostedMultiplier_5 = 0;
	[SerializeField, SwrveResource("HoScoreFromBoostedMultiplier_6")]
	private int mHoScoreFromBoostedMultiplier_6 = 0;

	[SerializeField, SwrveResource("MultiplierTacticalBoosterLenght")]
	float mMultiplierTacticalBoosterLenght = 0f;

	[SerializeField, SwrveResource("MultiplierTacticalBoosterWarningLenght")]
	float mMultiplierTacticalBoosterWarningLenght = 0f;

	[SerializeField, SwrveResource("HelperTbInactivityTreshold")]
	int mHelperTacticalBoosterInactivityTreshold = 0;

	[SerializeField, SwrveResource("TimeTbInactivityTreshold")]
	float mTimeTbInactivityTreshold = 0f;

	[SerializeField, SwrveResource("HoScoreByHintLeft")]
	private int mHoScoreByHintLeft = 0;
		
	[SerializeField, SwrveResource("TacticalBoosterMaxShake")]
	int mTacticalBoosterMaxShake = 0;
	
	[SerializeField, SwrveResource("TacticalBoosterShakeDelay")]
	float mTacticalBoosterShakeDelay = 0f;
	
	/// <summary>
	/// Parameters of the arctangent time bonus curve in CalculateDefaultTimeBonus and of the linear
	/// decay and rounding in GetHoTimeBonusScore.
	/// </summary>
	[SerializeField, SwrveResource("HoTimeBonusAmplitude")]
	float mHoTimeBonusAmplitude = 0f;

	[SerializeField, SwrveResource("HoTimeBonusPente")]
	float mHoTimeBonusPente = 0f;

	[SerializeField, SwrveResource("HoTimeBonusMedTime")]
	float mHoTimeBonusMedTime = 0f;

	[SerializeField, SwrveResource("HoTimeBonusMedScore")]
	float mHoTimeBonusMedScore = 0f;

	[SerializeField, SwrveResource("HoTimeBonusUpperLimit")]
	float mHoTimeBonusUpperLimit = 0f;

	[SerializeField, SwrveResource("HoTimeBonusDecay")]
	float mHoTimeBonusDecay = 0f;

	[SerializeField, SwrveResource("HoTimeBonusPrecision")]
	float mHoTimeBonusPrecision = 0f;

	[SerializeField, SwrveResource("HoTimeBonusDecayInterval")]
	float mHoTimeBonusDecayInterval = 0f;
	
	[SerializeField, SwrveResource("TimeAttackObjectScore")]
	private int mTimeAttackObjectScore = 0;
	[SerializeField, SwrveResource("TimeAttackMultiplierScore")]
	private int mTimeAttackMultiplierScore = 0;
	
	/// <summary>
	/// Per-star-count target scores and XP gains, gathered into index-aligned lists by FillXPScores
	/// and read by GetHoXpGained.
	/// </summary>
	[SerializeField, SwrveResource("Star1AverageScore")]
	private int mStar1AverageScore = 0;
	[SerializeField, SwrveResource("Star2AverageScore")]
	private int mStar2AverageScore = 0;
	[SerializeField, SwrveResource("Star3AverageScore")]
	private int mStar3AverageScore = 0;
	[SerializeField, SwrveResource("Star4AverageScore")]
	private int mStar4AverageScore = 0;
	[SerializeField, SwrveResource("Star5AverageScore")]
	private int mStar5AverageScore = 0;
	[SerializeField, SwrveResource("Star1OverAverageXpGain")]
	private int mStar1OverAverageXpGain = 0;
	[SerializeField, SwrveResource("Star2OverAverageXpGain")]
	private int mStar2OverAverageXpGain = 0;
	[SerializeField, SwrveResource("Star3OverAverageXpGain")]
	private int mStar3OverAverageXpGain = 0;
	[SerializeField, SwrveResource("Star4OverAverageXpGain")]
	private int mStar4OverAverageXpGain = 0;
	[SerializeField, SwrveResource("Star5OverAverageXpGain")]
	private int mStar5OverAverageXpGain = 0;
	[SerializeField, SwrveResource("Star1UnderAverageXpGain")]
	private int mStar1UnderAverageXpGain = 0;
	[SerializeField, SwrveResource("Star2UnderAverageXpGain")]
	private int mStar2UnderAverageXpGain = 0;
	[SerializeField, SwrveResource("Star3UnderAverageXpGain")]
	private int mStar3UnderAverageXpGain = 0;
	[SerializeField, SwrveResource("Star4UnderAverageXpGain")]
	private int mStar4UnderAverageXpGain = 0;
	[SerializeField, SwrveResource("Star5UnderAverageXpGain")]
	private int mStar5UnderAverageXpGain = 0;
	[SerializeField, SwrveResource("StarEarnedXpGain")]
	private int mStarEarnedXpGain = 0;
	
	/// <summary>
	/// Divisor for GetCashFromScore; zero makes that method log a warning and return 0.
	/// </summary>
	[SerializeField, SwrveResource("RatioScoreCash")]
	private int mRatioScoreCash = 0;


	[SerializeField, SwrveResource("EnergyPack1Gain")]
	private int mEnergyPack1Gain = 0;
	[SerializeField, SwrveResource("EnergyPack2Gain")]
	private int mEnergyPack2Gain = 0;
	[SerializeField, SwrveResource("EnergyPack3Gain")]
	private int mEnergyPack3Gain = 0;

	[SerializeField, SwrveResource("EnergyPack1Cost")]
	private int mEnergyPack1Cost = 0;
	[SerializeField, SwrveResource("EnergyPack2Cost")]
	private int mEnergyPack2Cost = 0;
	[SerializeField, SwrveResource("EnergyPack3Cost")]
	private int mEnergyPack3Cost = 0;

	[SerializeField, SwrveResource("EnergyPack1Name")]
	private string mEnergyPack1Name = null;
	[SerializeField, SwrveResource("EnergyPack2Name")]
	private string mEnergyPack2Name = null;
	[SerializeField, SwrveResource("EnergyPack3Name")]
	private string mEnergyPack3Name = null;

	[SerializeField, SwrveResource("HelperCooldownLength")]
	private float mHelperCooldownLenght = 0f;
	[SerializeField, SwrveResource("BeatTargetSocialCoinReward")]
	private int mBeatTargetSocialCoinReward = 0;

	[SerializeField, SwrveResource("MinigameEnergyMaxReward")]
	private int mMinigameEnergyMaxReward = 0;

	//TUTORIAL ECONOMY/LEVEL
	[SerializeField, SwrveResource("TutorialSocialCoinGift")]
	private int mTutorialSocialCoinGift = 0;
	[SerializeField, SwrveResource("TutorialCashGift")]
	private int mTutorialCashGift = 0;
	[SerializeField, SwrveResource("TutorialTimeWallCost")]
	private int mTutorialTimeWallCost = 0;
	[SerializeField, SwrveResource("TutorialTimewallCoinsGift")]
	private int mTutorialTimewallCoinsGift = 0;

	//STRATEGIC BOOSTERS
	[SerializeField, SwrveResource("StrategicBooster1")]
	private int mStrategicBooster1 = 0;
	[SerializeField, SwrveResource("StrategicBooster2")]
	private int mStrategicBooster2 = 0;
	[SerializeField, SwrveResource("StrategicBooster3")]
	private int mStrategicBooster3 = 0;
	[SerializeField, SwrveResource("StrategicBooster4")]
	private int mStrategicBooster4 = 0;

	/// <summary>
	/// Cost and name triples combined by index into TacticalBoosterData by FillTacticalBoosters.
	/// </summary>
	[SerializeField, SwrveResource("TacticBooster1Cost")]
	private int mTacticBooster1Cost = 0;
	[SerializeField, SwrveResource("TacticBooster2Cost")]
	private int mTacticBooster2Cost = 0;
	[SerializeField, SwrveResource("TacticBooster3Cost")]
	private int mTacticBooster3Cost = 0;

	[SerializeField, SwrveResource("TacticBooster1Name")]
	private string mTacticBooster1Name = null;
	[SerializeField, SwrveResource("TacticBooster2Name")]
	private string mTacticBooster2Name = null;
	[SerializeField, SwrveResource("TacticBooster3Name")]
	private string mTacticBooster3Name = null;

	/// <summary>
	/// Stored positive; the public getter returns it negated.
	/// </summary>
	[SerializeField, SwrveResource("TacticTimeBoosterToRemove")]
	private int mTacticTimeBoosterToRemove = 0;
	[SerializeField, SwrveResource("TacticTimeBoosterToAdd")]
	private int mTacticTimeBoosterToAdd = 0;

	[SerializeField, SwrveResource("TutorialMarketInventoryLowestVisible")]
	private int mTutorialMarketInventoryLowestVisible = 0;

	/// <summary>
	/// Derived collections built by Populate from the serialized fields above; each Fill method
	/// replaces its collection with a new one.
	/// </summary>
	List<HoDifficulty> mHoDifficulties;
	List<HoDifficulty> mHoDifficultiesFTUE2;
	
	List<int> mHoStarLimits;
	
	Dictionary<int, int> mHoObjectCount;
	/// <summary>
	/// Read by GetHoObjectCollectedScore, which clamps any count past the end to the last entry.
	/// </summary>
	int[] mHoObjectCollectedBonus;

	/// <summary>
	/// Source for GetTacticalBoosterData, which returns a new array each call.
	/// </summary>
	List<TacticalBoosterData> mTacticalBoosters;
	

	#region Public Getters / Setters

	public int HoExoticUnlockCost_1 { get { return mHoExoticUnlockCost_1; } }
	public int HoExoticUnlockCost_2 { get { return mHoExoticUnlockCost_2; } }
	public int HoExoticUnlockCost_3 { get { return mHoExoticUnlockCost_3; } }
	
	/// <summary>
	/// Recomputed through HappyHoursConfig on every read and never cached, so callers must read it
	/// again rather than keep an earlier result.
	/// </summary>
	public int HoEnergyCost { get { return SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(mHoEnergyCost, ResourceType.Energy, true, false); } }
	public int HoMasterEnergyCost { get { return mHoMasterEnergyCost; } }
	
	public int EnergyGeneratorAmountByLoop { get { return mEnergyGeneratorAmountByLoop; } }
	/// <summary>
	/// Also routed through HappyHoursConfig on every read, with a different flag combination than
	/// HoEnergyCost.
	/// </summary>
	public int EnergyGeneratorLoopLenght { get { return SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(mEnergyGeneratorLoopLenght, ResourceType.Energy, false, false); } }
	
	public int GeneratedEnergyCap { get { return mGeneratedEnergyCap; } }
	
	public int SocialGains { get { return mSocialGains; } }
	
	public int MGSessionMaxGain { get { return mMGSessionMaxGain; } }
	
	public int StartingXP { get { return mStartingXP; } }
	public int StartingEnergy { get { return mStartingEnergy; } }
	public int StartingCash { get { return mStartingCash; } }
	public int StartingSocialCoins { get { return mStartingSocialCoins; } }
	public int StartingStar { get { return mStartingStar; } }
	
	public int TodoRubyCost { get { return mTodoRubyCost; } }

	public int HoScoreByHintLeft { get { return mHoScoreByHintLeft; } }

	public int HoScoreFromMultiplier_1 { get { return mHoScoreFromMultiplier_1; } }
	public int HoScoreFromMultiplier_2 { get { return mHoScoreFromMultiplier_2; } }
	public int HoScoreFromMultiplier_3 { get { return mHoScoreFromMultiplier_3; } }
	public int HoScoreFromMultiplier_4 { get { return mHoScoreFromMultiplier_4; } }
	public int HoScoreFromMultiplier_5 { get { return mHoScoreFromMultiplier_5; } }
	public int HoScoreFromMultiplier_6 { get { return mHoScoreFromMultiplier_6; } }

	public int EnergyPack1Gain { get { return mEnergyPack1Gain; } }
	public int EnergyPack2Gain { get { return mEnergyPack2Gain; } }
	public int EnergyPack3Gain { get { return mEnergyPack3Gain; } }

	public int EnergyPack1Cost { get { return mEnergyPack1Cost; } }
	public int EnergyPack2Cost { get { return mEnergyPack2Cost; } }
	public int EnergyPack3Cost { get { return mEnergyPack3Cost; } }

	public string EnergyPack1Name { get { return mEnergyPack1Name; } }
	public string EnergyPack2Name { get { return mEnergyPack2Name; } }
	public string EnergyPack3Name { get { return mEnergyPack3Name; } }

	public float HelperCooldownLenght { get { return mHelperCooldownLenght; } }
	
	public int BeatTargetSocialCoinReward { get { return mBeatTargetSocialCoinReward; } }

	public int MinigameEnergyMaxReward { get { return mMinigameEnergyMaxReward; } }
	public int TutorialSocialCoinGift { get { return mTutorialSocialCoinGift; } }
	public int TutorialCashGift { get { return mTutorialCashGift; } }
	public int TutorialTimeWallCost { get { return mTutorialTimeWallCost; } }
	public int TutorialTimewallCoinsGift { get { return mTutorialTimewallCoinsGift; } }

	public int TimeAttackObjectScore { get { return mTimeAttackObjectScore; } }
	public int TimeAttackMultiplierScore { get { return mTimeAttackMultiplierScore; } }

	public int StrategicBooster1 { get { return mStrategicBooster1; } }
	public int StrategicBooster2 { get { return mStrategicBooster2; } }
	public int StrategicBooster3 { get { return mStrategicBooster3; } }
	public int StrategicBooster4 { get { return mStrategicBooster4; } }
	
	/// <summary>
	/// Negates the stored value, so a configured 5 is reported as -5.
	/// </summary>
	public int TacticTimeBoosterToRemove { get { return -mTacticTimeBoosterToRemove; } }
	public int TacticTimeBoosterToAdd { get { return mTacticTimeBoosterToAdd; } }

	public float MultiplierTacticalBoosterLenght { get { return mMultiplierTacticalBoosterLenght; } }
	public float MultiplierTacticalBoosterWarningLenght { get { return mMultiplierTacticalBoosterWarningLenght; } }

	public int HelperTacticalBoosterInactivityTreshold { get { return mHelperTacticalBoosterInactivityTreshold; } }

	public float TimeTbInactivityTreshold { get { return mTimeTbInactivityTreshold; } }

	public int TacticalBoosterMaxShake { get { return mTacticalBoosterMaxShake; } }
	public float TacticalBoosterShakeDelay { get { return mTacticalBoosterShakeDelay; } }

	public int TutorialMarketInventoryLowestVisible { get { return mTutorialMarketInventoryLowestVisible; } }
	#endregion

	#region Public Interface

	/// <summary>
	/// The base setup runs first, then Populate rebuilds every derived collection from the current
	/// field values.
	/// </summary>
	public override void Init()
	{
		base.Init();
		Populate();
	}

	/// <summary>
	/// Every branch assigns all four fields, which the compiler requires before the uninitialized
	/// local struct can be returned.
	/// </summary>
	public EnergyPack GetPackData( EnergyPackType nPack )
	{
		EnergyPack retPack;
		retPack.mEnergyPackType = nPack;

		switch( nPack )
		{
			case EnergyPackType.Small :
				retPack.mName = EnergyPack1Name;
				retPack.mStarCost = EnergyPack1Cost;
				retPack.mEnergyGain = EnergyPack1Gain;
				break;
			case EnergyPackType.Medium :
				retPack.mName = EnergyPack2Name;
				retPack.mStarCost = EnergyPack2Cost;
				retPack.mEnergyGain = EnergyPack2Gain;
				break;
			case EnergyPackType.Large :
				retPack.mName = EnergyPack3Name;
				retPack.mStarCost = EnergyPack3Cost;
				retPack.mEnergyGain = EnergyPack3Gain;
				break;
			// Covers None and any out-of-range enum value with a pack that costs and gives
			// nothing.
			default :
				retPack.mName = @"default";
				retPack.mStarCost = 0;
				retPack.mEnergyGain = 0;
				break;
		}

		return retPack;
	}
	
	/// <summary>
	/// Same order as Init; running both just rebuilds the collections a second time.
	/// </summary>
	public override void SelfInit()
	{
		base.SelfInit();
		Populate();
	}

	/// <summary>
	/// The Fill calls do not depend on one another, so their order does not matter, and rerunning
	/// gives no duplicates; references handed out earlier, such as the list from GetHoStarLimits,
	/// keep pointing at the replaced collections.
	/// </summary>
	void Populate()
	{
		FillHoStars();
		FillHoScoreFTUE2();
		FillHoScoreTimeAttack();
		FillHoScoreTimeAttackFTUE2();
		FillHoObjectCollectedScore();
		FillXPScores();
		FillHoDifficulties();
		FillHoLimits();
		FillTacticalBoosters();
	}

	void FillTacticalBoosters()
	{
		mTacticalBoosters = new List<TacticalBoosterData>();
		mTacticalBoosters.Add( new TacticalBoosterData( mTacticBooster1Name, mTacticBooster1Cost ) );
		mTacticalBoosters.Add( new TacticalBoosterData( mTacticBooster2Name, mTacticBooster2Cost ) );
		mTacticalBoosters.Add( new TacticalBoosterData( mTacticBooster3Name, mTacticBooster3Cost ) );
	}

	/// <summary>
	/// List order is search order for the first-match lookups, so tier 0 is checked first; both
	/// lists always end up with seven tiers.
	/// </summary>
	void FillHoDifficulties()
	{
		mHoDifficulties = new List<HoDifficulty>();
		mHoDifficulties.Add(new HoDifficulty(mHoDifficulty0, mHoObjectCount0Base));
		mHoDifficulties.Add(new HoDifficulty(mHoDifficulty1, mHoObjectCount1Base));
		mHoDifficulties.Add(new HoDifficulty(mHoDifficulty2, mHoObjectCount2Base));
		mHoDifficulties.Add(new HoDifficulty(mHoDifficulty3, mHoObjectCount3Base));
		mHoDifficulties.Add(new HoDifficulty(mHoDifficulty4, mHoObjectCount4Base));
		mHoDifficulties.Add(new HoDifficulty(mHoDifficulty5, mHoObjectCount5Base));
		mHoDifficulties.Add(new HoDifficulty(mHoDifficulty6, mHoObjectCount6Base));
		
		mHoDifficultiesFTUE2 = new List<HoDifficulty>();
		mHoDifficultiesFTUE2.Add(new HoDifficulty(mHoDifficulty0FTUE2, mHoObjectCount0FTUE2));
		mHoDifficultiesFTUE2.Add(new HoDifficulty(mHoDifficulty1FTUE2, mHoObjectCount1FTUE2));
		mHoDifficultiesFTUE2.Add(new HoDifficulty(mHoDifficulty2FTUE2, mHoObjectCount2FTUE2));
		mHoDifficultiesFTUE2.Add(new HoDifficulty(mHoDifficulty3FTUE2, mHoObjectCount3FTUE2));
		mHoDifficultiesFTUE2.Add(new HoDifficulty(mHoDifficulty4FTUE2, mHoObjectCount4FTUE2));
		mHoDifficultiesFTUE2.Add(new HoDifficulty(mHoDifficulty5FTUE2, mHoObjectCount5FTUE2));
		mHoDifficultiesFTUE2.Add(new HoDifficulty(mHoDifficulty6FTUE2, mHoObjectCount6FTUE2));
	}

	void FillHoLimits()
	{
		mHoStarLimits = new List<int>();
		mHoStarLimits.Add(mHoLimitStar0);
		mHoStarLimits.Add(mHoLimitStar1);
		mHoStarLimits.Add(mHoLimitStar2);
		mHoStarLimits.Add(mHoLimitStar3);
		mHoStarLimits.Add(mHoLimitStar4);
	}

	/// <summary>
	/// Fixed at twelve entries, matching MaxObjectCount, with the score for n collected objects at
	/// index n.
	/// </summary>
	void FillHoObjectCollectedScore()
	{
		mHoObjectCollectedBonus = new int[]
		{
			mHoObjectCollectedScore_1, mHoObjectCollectedScore_2, mHoObjectCollectedScore_3, mHoObjectCollectedScore_4, mHoObjectCollectedScore_5,
			mHoObjectCollectedScore_6, mHoObjectCollectedScore_7, mHoObjectCollectedScore_8, mHoObjectCollectedScore_9, mHoObjectCollectedScore_10,
			mHoObjectCollectedScore_11, mHoObjectCollectedScore_12
		};
	}
	
	List<int> mHoStars;
	/// <summary>
	/// Five per-star increments, so star lookups on this list return values from 0 up to 5.
	/// </summary>
	void FillHoStars()
	{
		mHoStars = new List<int>();
		mHoStars.Add(mHoStar1);
		mHoStars.Add(mHoStar2);
		mHoStars.Add(mHoStar3);
		mHoStars.Add(mHoStar4);
		mHoStars.Add(mHoStar5);
	}
	
	List<int> mHoScoreFTUE2;
	void FillHoScoreFTUE2()
	{
		mHoScoreFTUE2 = new List<int>();
		mHoScoreFTUE2.Add(mHoScoreFTUE2_1);
		mHoScoreFTUE2.Add(mHoScoreFTUE2_2);
		mHoScoreFTUE2.Add(mHoScoreFTUE2_3);
		mHoScoreFTUE2.Add(mHoScoreFTUE2_4);
		mHoScoreFTUE2.Add(mHoScoreFTUE2_5);
	}
	
	List<int> mHoScoreTimeAttack;
	void FillHoScoreTimeAttack()
	{
		mHoScoreTimeAttack = new List<int>();
		mHoScoreTimeAttack.Add(mHoScoreTimeAttack_1);
		mHoScoreTimeAttack.Add(mHoScoreTimeAttack_2);
		mHoScoreTimeAttack.Add(mHoScoreTimeAttack_3);
		mHoScoreTimeAttack.Add(mHoScoreTimeAttack_4);
		mHoScoreTimeAttack.Add(mHoScoreTimeAttack_5);
	}
	
	List<int> mHoScoreTimeAttackFTUE2;
	void FillHoScoreTimeAttackFTUE2()
	{
		mHoScoreTimeAttackFTUE2 = new List<int>();
		mHoScoreTimeAttackFTUE2.Add(mHoScoreTimeAttackFTUE2_1);
		mHoScoreTimeAttackFTUE2.Add(mHoScoreTimeAttackFTUE2_2);
		mHoScoreTimeAttackFTUE2.Add(mHoScoreTimeAttackFTUE2_3);
		mHoScoreTimeAttackFTUE2.Add(mHoScoreTimeAttackFTUE2_4);
		mHoScoreTimeAttackFTUE2.Add(mHoScoreTimeAttackFTUE2_5);
	}
	
	List<int> mHoStarAverageScore;
	List<int> mHoXPUnderAverageScore;
	List<int> mHoXPOverAverageScore;
	/// <summary>
	/// All three lists are indexed by the star count already earned, 0 to 4; a fifth star is
	/// handled separately in GetHoXpGained.
	/// </summary>
	void FillXPScores()
	{
		mHoStarAverageScore = new List<int>();
		mHoStarAverageScore.Add(mStar1AverageScore);
		mHoStarAverageScore.Add(mStar2AverageScore);
		mHoStarAverageScore.Add(mStar3AverageScore);
		mHoStarAverageScore.Add(mStar4AverageScore);
		mHoStarAverageScore.Add(mStar5AverageScore);

		mHoXPOverAverageScore = new List<int>();
		mHoXPOverAverageScore.Add(mStar1OverAverageXpGain);
		mHoXPOverAverageScore.Add(mStar2OverAverageXpGain);
		mHoXPOverAverageScore.Add(mStar3OverAverageXpGain);
		mHoXPOverAverageScore.Add(mStar4OverAverageXpGain);
		mHoXPOverAverageScore.Add(mStar5OverAverageXpGain);

		mHoXPUnderAverageScore = new List<int>();
		mHoXPUnderAverageScore.Add(mStar1UnderAverageXpGain);
		mHoXPUnderAverageScore.Add(mStar2UnderAverageXpGain);
		mHoXPUnderAverageScore.Add(mStar3UnderAverageXpGain);
		mHoXPUnderAverageScore.Add(mStar4UnderAverageXpGain);
		mHoXPUnderAverageScore.Add(mStar5UnderAverageXpGain);
	}

	/// <summary>
	/// The argument is a MULTIPLIER_INDEX value as an int, not the multiplier factor itself; X5
	/// maps to the third field, and any unmatched value gives 0.
	/// </summary>
	public int GetMultiplierBonus(int multiplier)
	{
		switch (multiplier)
		{
			case (int)GameManager.MULTIPLIER_INDEX.X1:
				return mHoScoreFromMultiplier_1;
			case (int)GameManager.MULTIPLIER_INDEX.X2:
				return mHoScoreFromMultiplier_2;
			case (int)GameManager.MULTIPLIER_INDEX.X5:
				return mHoScoreFromMultiplier_3;
			case (int)GameManager.MULTIPLIER_INDEX.X10:
				return mHoScoreFromMultiplier_4;
			case (int)GameManager.MULTIPLIER_INDEX.X50:
				return mHoScoreFromMultiplier_5;
			case (int)GameManager.MULTIPLIER_INDEX.X100:
				return mHoScoreFromMultiplier_6;
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// Same index mapping as GetMultiplierBonus, reading the boosted fields.
	/// </summary>
	public int GetMultiplierBoostedBonus(int multiplier)
	{
		switch (multiplier)
		{
			case (int)GameManager.MULTIPLIER_INDEX.X1:
				return mHoScoreFromBoostedMultiplier_1;
			case (int)GameManager.MULTIPLIER_INDEX.X2:
				return mHoScoreFromBoostedMultiplier_2;
			case (int)GameManager.MULTIPLIER_INDEX.X5:
				return mHoScoreFromBoostedMultiplier_3;
			case (int)GameManager.MULTIPLIER_INDEX.X10:
				return mHoScoreFromBoostedMultiplier_4;
			case (int)GameManager.MULTIPLIER_INDEX.X50:
				return mHoScoreFromBoostedMultiplier_5;
			case (int)GameManager.MULTIPLIER_INDEX.X100:
				return mHoScoreFromBoostedMultiplier_6;
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// Counts past the array end are clamped, so 15 collected returns the _12 value and 3 returns
	/// the _4 value; a negative count throws IndexOutOfRangeException.
	/// </summary>
	public int GetHoObjectCollectedScore(int objectCollected)
	{
		if (objectCollected >= mHoObjectCollectedBonus.Length)
			return mHoObjectCollectedBonus[mHoObjectCollectedBonus.Length - 1];
		return mHoObjectCollectedBonus[objectCollected];
	}
	
	/// <summary>
	/// Indices above the last tier are clamped to it, so 10 gives tier 6, while a negative index
	/// still throws.
	/// </summary>
	public HoDifficulty GetCheatHoDifficulty(int difficulty, bool isFtue2)
	{
		var usedList = GetListToUse(isFtue2);
		return usedList[Mathf.Min(difficulty, usedList.Count - 1)];
	}

	/// <summary>
	/// Returns the first tier whose threshold is above the score; past every threshold it falls
	/// back to the last tier, unlike GetHoObjectCount, which then returns MaxObjectCount.
	/// </summary>
	public HoDifficulty GetObjectsCountForEachDifficulties(int currentScore, bool isFtue2)
	{
		var usedList = GetListToUse(isFtue2);
		foreach(HoDifficulty difficulty in usedList)
		{
			if (currentScore < difficulty.mScore)
			{
				return difficulty;
			}
		}

		return usedList[usedList.Count - 1];
	}

	/// <summary>
	/// With thresholds 100, 300 and so on, a score of 150 skips tier 0 and returns tier 1's
	/// ObjectsCount; a score of 100 also skips tier 0 because the comparison is strict.
	/// </summary>
	public int GetHoObjectCount(int currentScore, bool isFtue2)
	{
		var usedList = GetListToUse(isFtue2);
		foreach(HoDifficulty difficulty in usedList)
		{
			if (currentScore < difficulty.mScore)
			{
				return difficulty.ObjectsCount;
			}
		}
		
		return MaxObjectCount;
	}
	
	/// <summary>
	/// Every difficulty lookup goes through here, so the FTUE2 flag selects the whole tier list.
	/// </summary>
	private List<HoDifficulty> GetListToUse(bool isFtue2)
	{
		if (isFtue2)
		{
			return mHoDifficultiesFTUE2;
		}
		return mHoDifficulties;
	}

	/// <summary>
	/// Walks the running total of increments until it reaches the score, then adds the fraction of
	/// the next increment covered. With [100,200,300,400,500] and 250, the loop stops at index 1
	/// with total 300, backs off to 100, and returns 1 + 150/200 = 1.75. A score of exactly 300
	/// gives 2.0, anything above 1500 gives 5.0, and a negative score gives a negative result, for
	/// example -50 gives -0.5.
	/// </summary>
	private float GetHoStarImpl(int currentScore, List<int> scoreList)
	{
		int index = 0;
		float retVal = 0;
		float tmp = scoreList[0];
		// The second condition stops the loop once every increment has been added, and the inner
		// check keeps the index from reading past the end on that final step.
		while(currentScore > tmp && index < scoreList.Count)
		{
			index++;
			if (index < scoreList.Count)
				tmp += scoreList[index];
		}
		
		// When the score exceeds the full total, index equals Count and the whole-star count is
		// returned with no fraction.
		if (index < scoreList.Count)
		{
			tmp -= scoreList[index];
			currentScore -= (int)tmp;
			retVal = (float)currentScore / (float)(scoreList[index]);
		}
		return index + retVal;
	}
	
	/// <summary>
	/// The four public star getters differ only in which five-entry increment list they pass.
	/// </summary>
	public float GetHoStar(int currentScore)
	{
		return GetHoStarImpl(currentScore, mHoStars);
	}
	
	public float GetHoStarFTUE2(int currentScore)
	{
		return GetHoStarImpl(currentScore, mHoScoreFTUE2);
	}
	
	public float GetHoStarTimeAttack(int currentScore)
	{
		return GetHoStarImpl(currentScore, mHoScoreTimeAttack);
	}
	
	public float GetHoStarTimeAttackFTUE2(int currentScore)
	{
		return GetHoStarImpl(currentScore, mHoScoreTimeAttackFTUE2);
	}

	/// <summary>
	/// Adds increments until the running total passes the score and returns the gap. With
	/// [100,200,300,400,500], a score of 250 gives 300 - 250 = 50, and a score of exactly 300 gives
	/// 600 - 300 = 300, matching the 2.0 stars GetHoStarImpl reports for it. Scores at or above
	/// 1500 return 0.
	/// </summary>
	private int GetHoScoreNeededForNextStarImpl(int currentScore, List<int> scoreList)
	{
		int value = 0;

		foreach (int scoreRequiredForNextStar in scoreList)
		{
			value += scoreRequiredForNextStar;

			if (currentScore < value)
				break;
		}

		// Without the break the sum reaches the full total, so a score at or above it gets 0
		// instead of a negative gap.
		return value < currentScore ? 0 : value - currentScore;
	}

	public int GetHoScoreNeededForNextStar(int currentScore)
	{
		return GetHoScoreNeededForNextStarImpl(currentScore, mHoStars);
	}
	
	public int GetHoScoreNeededForNextStarFTUE2(int currentScore)
	{
		return GetHoScoreNeededForNextStarImpl(currentScore, mHoScoreFTUE2);
	}
	
	public int GetHoScoreNeededForNextStarTimeAtack(int currentScore)
	{
		return GetHoScoreNeededForNextStarImpl(currentScore, mHoScoreTimeAttack);
	}
	
	public int GetHoScoreNeededForNextStarTimeAtackFTUE2(int currentScore)
	{
		return GetHoScoreNeededForNextStarImpl(currentScore, mHoScoreTimeAttackFTUE2);
	}

	/// <summary>
	/// Above the upper limit the bonus is the curve value at the limit minus whole decay steps, and
	/// the result is then floored to a multiple of the precision. With limit 120, interval 10,
	/// decay 50 and precision 50, a time of 145 gives 2 steps, a 100 reduction and, if the curve
	/// gives 704 at 120, 604, which rounds down to 600. There is no lower clamp, so long times can
	/// yield negative scores.
	/// </summary>
	public int GetHoTimeBonusScore(float timeElapsed)
	{
		int score = 0;
		if(timeElapsed > mHoTimeBonusUpperLimit)
		{
			float exceededTime = timeElapsed - mHoTimeBonusUpperLimit;
			int decayAmount = (int)(exceededTime / mHoTimeBonusDecayInterval);
			int defaultTimeBonus = CalculateDefaultTimeBonus(mHoTimeBonusUpperLimit);
			int totalDecay = (int)(decayAmount*mHoTimeBonusDecay);
			score = defaultTimeBonus - totalDecay;
		}
		else
		{
			score = CalculateDefaultTimeBonus(timeElapsed);
		}

		// score is an int, but dividing by the float precision keeps the fraction, so Floor rounds
		// down to a precision step; for example, 604 with precision 50 becomes 600.
		return (int)(Mathf.Floor(score/mHoTimeBonusPrecision)*mHoTimeBonusPrecision);
	}

	/// <summary>
	/// Computes MedScore - (2*Amplitude/PI) * atan((t - MedTime) / Pente). This equals MedScore at
	/// MedTime and moves toward MedScore - Amplitude for long times. With Amplitude 1000, MedTime
	/// 60, Pente 20 and MedScore 1500, t = 80 gives atan(1) = PI/4 and a result of 1000.
	/// </summary>
	int CalculateDefaultTimeBonus(float timeElapsed)
	{
		float A = -(mHoTimeBonusAmplitude*2/Mathf.PI);
		float intVal = Mathf.Atan((timeElapsed-mHoTimeBonusMedTime)/mHoTimeBonusPente);
		float retVal = (A*intVal) + mHoTimeBonusMedScore;
		return (int)retVal;
	}

	/// <summary>
	/// starCount must be 0 to 5; 5 returns the fixed gain, and any other value outside 0 to 4
	/// throws ArgumentOutOfRangeException from the lists. A score equal to the target counts as
	/// over the average because the comparison is strict.
	/// </summary>
	public int GetHoXpGained(int currentScore, int starCount)
	{
		// If we earned 5 stars, we collect a fixed amount of XP
		if (starCount == 5)
			return mStarEarnedXpGain;
		// If our score is under the target score
		else if (currentScore < mHoStarAverageScore[starCount])
			return mHoXPUnderAverageScore[starCount];
		// Else our score is over the target score
		else
			return mHoXPOverAverageScore[starCount];
	}
	
	/// <summary>
	/// Any score below the ratio, including zero and negative scores, still pays 1. Otherwise
	/// integer division truncates, so with ratio 100, scores 100 to 199 pay 1 and 250 pays 2.
	/// </summary>
	public int GetCashFromScore(int currentScore)
	{
		if (mRatioScoreCash == 0)
		{
			Debug.LogWarning("RatioScoreCash should not be equal to 0. Please change the value to something other than 0.");
			return 0;
		}
		if (currentScore < mRatioScoreCash)
			return 1;
		return currentScore / mRatioScoreCash;
	}

	/// <summary>
	/// The four listed booster types map to the four StrategicBooster fields; any other type logs a
	/// warning and reuses the first value.
	/// </summary>
	public int StrategicBoosterValue(BoosterType type)
	{
		switch (type)
		{
		case BoosterType.BulletTime:
			return StrategicBooster1;
		case BoosterType.DoubleHint:
			return StrategicBooster2;
		case BoosterType.x6Combo:
			return StrategicBooster3;
		case BoosterType.RandomTactic:
			return StrategicBooster4;
		default:
			TaldavexSingleton.Context.Logger.Warn("Strategic booster " + type.ToString() + "'s value is currently hardcoded. Using StrategicBooster1 value instead.");
			return mStrategicBooster1;
		}
	}

	/// <summary>
	/// The array is new on each call, but its elements are the same TacticalBoosterData objects
	/// held here, so changing one changes the config.
	/// </summary>
	public TacticalBoosterData[] GetTacticalBoosterData()
	{
		return mTacticalBoosters.ToArray();
	}

	/// <summary>
	/// Returns the stored list itself, so changes a caller makes to it appear in this config until
	/// the next Populate replaces it.
	/// </summary>
	public List<int> GetHoStarLimits()
	{
		return mHoStarLimits;
	}

	#endregion
}
