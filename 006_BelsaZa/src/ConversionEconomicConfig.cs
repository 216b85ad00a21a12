/*
 * Exposes two integer ratios, SocialCoinRatio and CashRatio, each under its SwrveResource key and
 * defaulting to 20.
 */
using UnityEngine;

public class ConversionEconomicConfig : SwrveConfig
{
	[SerializeField]
	[SwrveResource("SocialCoinRatio")]
	private int mSocialCoinRatio = 20;

    [SerializeField]
	[SwrveResource("CashRatio")]
	private int mCashRatio = 20;

	public int SocialCoinRatio
	{
		get { return this.mSocialCoinRatio; }
	}

	public int CashRatio
	{
		get { return this.mCashRatio; }
	}
}
