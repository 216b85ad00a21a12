/*
 * Holds social rewards, Facebook-connect rewards and time-wall bypass pricing read into serialized
 * fields. Six numbered sets of minute length, social-coin cost, real-money pack ID, pack tier and
 * video-ad bonus describe the bypass tiers, and Init and SelfInit turn them into dictionaries
 * keyed by minute length. Init also fetches HappyHoursConfig, which the cash and social-coin
 * properties use on every read, so those properties need Init, not only SelfInit, to have run.
 * GetTimeWallScBypassCost maps a remaining time to a tier's social-coin cost and falls back to
 * another listed tier when no length matches exactly.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialConfig : SwrveConfig
{
	#region Variables & Enum & Const


	/// <summary>
	/// Social-coin gains per social action; those exposed as properties are scaled by the
	/// HappyHoursConfig modifier when read.
	/// </summary>
	[SwrveResourceAttribute("ScGain_ShareHoClue")]
	[SerializeField]
	private int mScGain_ShareHoClue = 0;

	[SerializeField]
	[SwrveResourceAttribute("ScGain_ShareMgClue")]
	private int mScGain_ShareMgClue = 0;

	[SwrveResourceAttribute("ScGain_ShareCaseSolved")]
	[SerializeField]
	private int mScGain_ShareCaseSolved = 0;

	[SerializeField]
	[SwrveResourceAttribute("ScGain_ShareRanking")]
	private int mScGain_ShareRanking = 0;

	[SwrveResourceAttribute("ScGain_ShareTaunt")]
	[SerializeField]
	private int mScGain_ShareTaunt = 0;

	[SwrveResourceAttribute("ScGain_RespawnTaunt")]
	[SerializeField]
	private int mScGain_RespawnTaunt = 0;

	[SerializeField]
	[SwrveResourceAttribute("ScGain_ShareHoMastery")]
	private int mScGain_ShareHoMastery = 0;

	[SerializeField]
	[SwrveResourceAttribute("ScGain_ShareCaseProgress")]
	private int mScGain_ShareCaseProgress = 0;

	[SwrveResourceAttribute("ScGain_ShareHo")]
	[SerializeField]
	private int mScGain_ShareHo = 0;

	[SwrveResourceAttribute("ScGain_ShareCase")]
	[SerializeField]
	private int mScGain_ShareCase = 0;

	[SerializeField]
	[SwrveResourceAttribute("ScGain_FriendBeaten")]
	private int mScGain_FriendBeaten = 0;

	[SwrveResourceAttribute("ScGain_TargetBeaten")]
	[SerializeField]
	private int mScGain_TargetBeaten = 0;

	[SwrveResourceAttribute("ScGain_LevelUp")]
	[SerializeField]
	private int mScGain_LevelUp = 0;

	[SerializeField]
	[SwrveResourceAttribute("ScGain_InviteFriend")]
	private int mScGain_InviteFriend = 0;

	[SwrveResourceAttribute("ScGain_SendDailyGift")]
	[SerializeField]
	private int mScGain_SendDailyGift = 0;

	[SerializeField]
	[SwrveResourceAttribute("ScGain_SendHelperGift")]
	private int mScGain_SendHelperGift = 0;

	/// <summary>
	/// Cash gains, scaled with ResourceType.Cash when read through their properties.
	/// </summary>
	[SwrveResourceAttribute("CashGain_InviteFriend")]
	[SerializeField]
	private int mCashGain_InviteFriend = 0;

	[SwrveResourceAttribute("CashGain_SendHelperGift")]
	[SerializeField]
	private int mCashGain_SendHelperGift = 0;

	[SwrveResourceAttribute("CashGain_TargetBeaten")]
	[SerializeField]
	private int mCashGain_TargetBeaten = 0;

	[SerializeField]
	[SwrveResourceAttribute("ScCost_BoosterSocial")]
	private int mScCost_BoosterSocial;


	/// <summary>
	/// Tier lengths in minutes that become the keys of every bypass table; the six values must
	/// differ, because Dictionary.Add in the collection initializers throws on a duplicate key.
	/// </summary>
	[SwrveResourceAttribute("TwBypassMinuteLenght0")]
	[SerializeField]
	private int mTwBypassMinuteLenght0;
	[SerializeField]
	[SwrveResourceAttribute("TwBypassMinuteLenght1")]
	private int mTwBypassMinuteLenght1;
	[SerializeField]
	[SwrveResourceAttribute("TwBypassMinuteLenght2")]
	private int mTwBypassMinuteLenght2;
	[SerializeField]
	[SwrveResourceAttribute("TwBypassMinuteLenght3")]
	private int mTwBypassMinuteLenght3;
	[SerializeField]
	[SwrveResourceAttribute("TwBypassMinuteLenght4")]
	private int mTwBypassMinuteLenght4;
	[SwrveResourceAttribute("TwBypassMinuteLenght5")]
	[SerializeField]
	private int mTwBypassMinuteLenght5;
	/// <summary>
	/// Social-coin cost of the tier with the same index among the minute lengths.
	/// </summary>
	[SerializeField]
	[SwrveResourceAttribute("TwBypassSocialCoinCost0")]
	private int mTwBypassSocialCoinCost0;
	[SwrveResourceAttribute("TwBypassSocialCoinCost1")]
	[SerializeField]
	private int mTwBypassSocialCoinCost1;
	[SwrveResourceAttribute("TwBypassSocialCoinCost2")]
	[SerializeField]
	private int mTwBypassSocialCoinCost2;
	[SerializeField]
	[SwrveResourceAttribute("TwBypassSocialCoinCost3")]
	private int mTwBypassSocialCoinCost3;
	[SwrveResourceAttribute("TwBypassSocialCoinCost4")]
	[SerializeField]
	private int mTwBypassSocialCoinCost4;
	[SerializeField]
	[SwrveResourceAttribute("TwBypassSocialCoinCost5")]
	private int mTwBypassSocialCoinCost5;
	/// <summary>
	/// Tier values paired with the pack IDs of the same index in GetRealCashInfo.
	/// </summary>
	[SerializeField]
	[SwrveResourceAttribute("RealMoneyPackTier0")]

	private int RealMoneyPackTier0;
	[SerializeField]
	[SwrveResourceAttribute("RealMoneyPackTier1")]
	private int RealMoneyPackTier1;
	[SerializeField]
	[SwrveResourceAttribute("RealMoneyPackTier2")]
	private int RealMoneyPackTier2;
	[SerializeField]
	[SwrveResourceAttribute("RealMoneyPackTier3")]
	private int RealMoneyPackTier3;
	[SerializeField]
	[SwrveResourceAttribute("RealMoneyPackTier4")]
	private int RealMoneyPackTier4;
	[SwrveResourceAttribute("RealMoneyPackTier5")]
	[SerializeField]
	private int RealMoneyPackTier5;
	/// <summary>
	/// Real-money pack IDs per tier, used for price lookup, in the pack table and in
	/// GetRealCashInfo.
	/// </summary>
	[SerializeField]
	[SwrveResourceAttribute("TwBypassRealMoneyPack0")]
	private string TwBypassRealMoneyPack0;
	[SwrveResourceAttribute("TwBypassRealMoneyPack1")]
	[SerializeField]
	private string TwBypassRealMoneyPack1;
	[SerializeField]
	[SwrveResourceAttribute("TwBypassRealMoneyPack2")]
	private string TwBypassRealMoneyPack2;
	[SwrveResourceAttribute("TwBypassRealMoneyPack3")]
	[SerializeField]
	private string TwBypassRealMoneyPack3;
	[SwrveResourceAttribute("TwBypassRealMoneyPack4")]
	[SerializeField]
	private string TwBypassRealMoneyPack4;
	[SwrveResourceAttribute("TwBypassRealMoneyPack5")]
	[SerializeField]
	private string TwBypassRealMoneyPack5;

	/// <summary>
	/// Video-ad time bonus per tier, keyed by the same minute lengths in FillVideoAdTimeBonuses.
	/// </summary>
	[SwrveResourceAttribute("TwVideoAdTimeBonus0")]
	[SerializeField]
	private int mTwVideoAdTimeBonus0;

	[SerializeField]
	[SwrveResourceAttribute("TwVideoAdTimeBonus1")]
	private int mTwVideoAdTimeBonus1;

	[SwrveResourceAttribute("TwVideoAdTimeBonus2")]
	[SerializeField]
	private int mTwVideoAdTimeBonus2;

	[SerializeField]
	[SwrveResourceAttribute("TwVideoAdTimeBonus3")]
	private int mTwVideoAdTimeBonus3;

	[SwrveResourceAttribute("TwVideoAdTimeBonus4")]
	[SerializeField]
	private int mTwVideoAdTimeBonus4;

	[SerializeField]
	[SwrveResourceAttribute("TwVideoAdTimeBonus5")]
	private int mTwVideoAdTimeBonus5;

	[SerializeField]
	[SwrveResourceAttribute("FacebookConnectVIPGain")]
	private int mFacebookConnectVIPGain;

	[SerializeField]
	[SwrveResourceAttribute("FacebookConnectKitGain")]
	private int mFacebookConnectKitGain;

	[SerializeField]
	[SwrveResourceAttribute("FacebookConnectItemReward")]
	private string mFacebookConnectItemReward;

	[SwrveResourceAttribute("FacebookConnectCashGain")]
	[SerializeField]
	private int mFacebookConnectCashGain;
	#endregion


	#region Properties
	/// <summary>
	/// Each read applies the current HappyHoursConfig modifier for the given resource type, so the
	/// value can change while a modifier is active; mConfig is assigned only in Init.
	/// </summary>
	public int CashGain_InviteFriend { get { return mConfig.ApplyResourceModifier(mCashGain_InviteFriend, ResourceType.Cash); } }
	public int CashGain_SendHelperGift { get { return mConfig.ApplyResourceModifier(mCashGain_SendHelperGift, ResourceType.Cash); } }
	public int ScGain_ShareHoClue { get { return mConfig.ApplyResourceModifier(mScGain_ShareHoClue, ResourceType.SocialCoins); } }
	public int ScGain_ShareHo { get { return mConfig.ApplyResourceModifier(mScGain_ShareHo, ResourceType.SocialCoins); } }
	public int ScGain_ShareCase { get { return mConfig.ApplyResourceModifier(mScGain_ShareCase, ResourceType.SocialCoins); } }
	public int ScGain_ShareMgClue { get { return mConfig.ApplyResourceModifier(mScGain_ShareMgClue, ResourceType.SocialCoins); } }
	public int ScGain_LevelUp { get { return mConfig.ApplyResourceModifier(mScGain_LevelUp, ResourceType.SocialCoins); } }
	public int ScGain_ShareRanking { get { return mConfig.ApplyResourceModifier(mScGain_ShareRanking, ResourceType.SocialCoins); } }
	public int ScGain_FriendBeaten { get { return mConfig.ApplyResourceModifier(mScGain_FriendBeaten, ResourceType.SocialCoins); } }
	public int CashGain_TargetBeaten { get { return mConfig.ApplyResourceModifier(mCashGain_TargetBeaten, ResourceType.Cash); } }
	public int FacebookConnectCashGain { get { return mConfig.ApplyResourceModifier(mFacebookConnectCashGain, ResourceType.Cash); } }
	/// <summary>
	/// Returned as configured, without any modifier.
	/// </summary>
	public int FacebookConnectKitGain { get { return mFacebookConnectKitGain; } }
	public string FacebookConnectItemReward { get { return mFacebookConnectItemReward; } }

	#endregion

	/// <summary>
	/// Builds the tier tables, which depend only on this object's fields, then fetches
	/// HappyHoursConfig for the modifier-backed properties.
	/// </summary>
	public override void Init()
	{
		base.Init();
		FillBypassCosts();
		FillVideoAdTimeBonuses();
		mConfig = SwrveConfig.Get<HappyHoursConfig>();
	}

	/// <summary>
	/// Rebuilds the same tier tables as Init but does not fetch HappyHoursConfig, so mConfig keeps
	/// whatever it already held.
	/// </summary>
	public override void SelfInit()
	{
		base.SelfInit();
		FillBypassCosts();
		FillVideoAdTimeBonuses();
	}

	/// <summary>
	/// Both tables share the minute-length keys, so one tier's social-coin cost and real-money pack
	/// are found by the same length.
	/// </summary>
	private void FillBypassCosts()
	{
		mByPassSocialCoinCosts = new Dictionary<int, int>()
	{
		{mTwBypassMinuteLenght0, mTwBypassSocialCoinCost0},
		{mTwBypassMinuteLenght1, mTwBypassSocialCoinCost1},
		{mTwBypassMinuteLenght2, mTwBypassSocialCoinCost2},
		{mTwBypassMinuteLenght3, mTwBypassSocialCoinCost3},
		{mTwBypassMinuteLenght4, mTwBypassSocialCoinCost4},
		{mTwBypassMinuteLenght5, mTwBypassSocialCoinCost5}
	};

		mByPassRealMoneyPack = new Dictionary<int, string>()
		{
			{mTwBypassMinuteLenght0, TwBypassRealMoneyPack0},
			{mTwBypassMinuteLenght1, TwBypassRealMoneyPack1},
			{mTwBypassMinuteLenght2, TwBypassRealMoneyPack2},
			{mTwBypassMinuteLenght3, TwBypassRealMoneyPack3},
			{mTwBypassMinuteLenght4, TwBypassRealMoneyPack4},
			{mTwBypassMinuteLenght5, TwBypassRealMoneyPack5}
		};
	}

	private void FillVideoAdTimeBonuses()
	{
		mVideoAdTimeBonuses = new Dictionary<int, int>()
		{
			{mTwBypassMinuteLenght0, mTwVideoAdTimeBonus0},
			{mTwBypassMinuteLenght1, mTwVideoAdTimeBonus1},
			{mTwBypassMinuteLenght2, mTwVideoAdTimeBonus2},
			{mTwBypassMinuteLenght3, mTwVideoAdTimeBonus3},
			{mTwBypassMinuteLenght4, mTwVideoAdTimeBonus4},
			{mTwBypassMinuteLenght5, mTwVideoAdTimeBonus5}
		};
	}

	/// <summary>
	/// Looks up the price of each tier's pack through PriceTableManager.GetPrice, keyed by that
	/// tier's minute length.
	/// </summary>
	private void InitializePriceTable()
	{
		mByPassRealMoneyCosts = new Dictionary<int, float>()
		{
			{mTwBypassMinuteLenght0, PriceTableManager.GetPrice(TwBypassRealMoneyPack0)},
			{mTwBypassMinuteLenght1, PriceTableManager.GetPrice(TwBypassRealMoneyPack1)},
			{mTwBypassMinuteLenght2, PriceTableManager.GetPrice(TwBypassRealMoneyPack2)},
			{mTwBypassMinuteLenght3, PriceTableManager.GetPrice(TwBypassRealMoneyPack3)},
			{mTwBypassMinuteLenght4, PriceTableManager.GetPrice(TwBypassRealMoneyPack4)},
			{mTwBypassMinuteLenght5, PriceTableManager.GetPrice(TwBypassRealMoneyPack5)}
		};
	}

	/// <summary>
	/// Integer divisor applied to the incoming time before it is matched against the tier lengths.
	/// </summary>
	private const int MinuteInHours = 60;

	/// <summary>
	/// Divides timeLeft by 60 with truncation and returns the cost of the tier with that exact
	/// length. With keys enumerating as 30, 60, 120, input 5400 gives 90, which has no match, so
	/// 120 is used; input 9000 gives 150, above every key, so the last key is used.
	/// </summary>
	public int GetTimeWallScBypassCost(int timeLeft)
	{
		timeLeft = timeLeft / MinuteInHours;

		if (mByPassSocialCoinCosts.ContainsKey(timeLeft))
		{
			return mByPassSocialCoinCosts[timeLeft];
		}
		else
		{
			int keyToUse = GetCorrespondingKey(timeLeft, new List<int>(mByPassSocialCoinCosts.Keys));
			return mByPassSocialCoinCosts[keyToUse];
		}
	}

	/// <summary>
	/// Returns the first key, in list order, that is at least timeLeft, else the last key; this is
	/// the next longer tier only when the keys are listed ascending. An empty list throws on the
	/// final index.
	/// </summary>
	private int GetCorrespondingKey(int timeLeft, IList<int> keys)
	{
		foreach (int key in keys)
		{
			if (key >= timeLeft)
			{
				return key;
			}
		}

		return keys[keys.Count - 1];
	}

	/// <summary>
	/// Fetched in Init and read by every modifier-backed property.
	/// </summary>
	private HappyHoursConfig mConfig;
	/// <summary>
	/// Tier tables keyed by minute length, rebuilt by Init and SelfInit; the real-money cost table
	/// is filled only by InitializePriceTable.
	/// </summary>
	private Dictionary<int, int> mByPassSocialCoinCosts;
	private Dictionary<int, float> mByPassRealMoneyCosts;
	private Dictionary<int, string> mByPassRealMoneyPack;
	private Dictionary<int, int> mVideoAdTimeBonuses;


	/// <summary>
	/// Maps the pack IDs of tiers 1 to 5 to their tier values; tier 0 is left out, and two equal
	/// pack IDs would make Add throw.
	/// </summary>
	public Dictionary<string, int> GetRealCashInfo()
	{
		Dictionary<string, int> res = new Dictionary<string, int>();
		res.Add(TwBypassRealMoneyPack1, RealMoneyPackTier1);
		res.Add(TwBypassRealMoneyPack2, RealMoneyPackTier2);
		res.Add(TwBypassRealMoneyPack3, RealMoneyPackTier3);
		res.Add(TwBypassRealMoneyPack4, RealMoneyPackTier4);
		res.Add(TwBypassRealMoneyPack5, RealMoneyPackTier5);
		return res;
	}

	/// <summary>
	/// Pack IDs of tiers 1 to 5 in order, with tier 0 excluded.
	/// </summary>
	public List<string> GetAllTimeWallIds()
	{
		List<string> res = new List<string>();
		res.Add(TwBypassRealMoneyPack1);
		res.Add(TwBypassRealMoneyPack2);
		res.Add(TwBypassRealMoneyPack3);
		res.Add(TwBypassRealMoneyPack4);
		res.Add(TwBypassRealMoneyPack5);
		return res;
	}
}
