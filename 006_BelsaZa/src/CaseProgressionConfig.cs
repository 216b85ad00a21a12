/*
 * Exposes five integer reward amounts as read-only properties: cash and XP for in-progress gains,
 * cash and XP at chapter end, and social coins for sharing. Each backing field carries a
 * SwrveResource key and is serialized by Unity.
 */
using UnityEngine;

public class CaseProgressionConfig : SwrveConfig
{
	[SwrveResource("CpGain_InProgress_Cash")]
	[SerializeField] private int mInProgressCash;

	[SwrveResource("CpGain_InProgress_Xp")]
	[SerializeField] private int mInProgressXp;

	[SwrveResource("CpGain_EndChapter_Cash")]
	[SerializeField] private int mEndChapterCash;

	[SwrveResource("CpGain_EndChapter_Xp")]
	[SerializeField] private int mEndChapterXp;

	[SwrveResource("CpGain_Share_SocialCoins")]
	[SerializeField] private int mShareSocialCoins;

	public int InProgressCash
	{
		get { return mInProgressCash; }
	}

	public int InProgressXp
	{
		get { return mInProgressXp; }
	}

	public int EndChapterCash
	{
		get { return mEndChapterCash; }
	}

	public int EndChapterXp
	{
		get { return mEndChapterXp; }
	}

	public int ShareSocialCoins
	{
		get { return mShareSocialCoins; }
	}
}
