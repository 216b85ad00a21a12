/*
 * Remote toggles: the conversion card is enabled by any nonzero value, and HasPromotion reports
 * whether the promoted market names the Cash or Energy resource.
 */
using UnityEngine;

public sealed class ToggleConfig : SwrveConfig 
{
	[Range(0,1)]
	[SerializeField]
	[SwrveResourceAttribute("IsConversionCardEnable")]
	int mIsConversionCardEnable;

	[SwrveResourceAttribute("TargetMarketInPromotion")]
	[SerializeField]
	string mTargetMarketInPromotion;

	[SerializeField]
	[SwrveResourceAttribute("DynamicConversionFlowName")]
	string mDynamicConversionFlowName = "DynamicConversion";
	
	public bool IsConversionCardEnable => mIsConversionCardEnable != 0;
    public string TargetMarketInPromotion => mTargetMarketInPromotion;
	public string DynamicConversionFlowName => mDynamicConversionFlowName;

	/// <summary>
	/// Compared case-insensitively with the enum names, so "cash" or "ENERGY" match; any other
	/// value gives false.
	/// </summary>
	public static bool HasPromotion()
	{
		string lPromo = SwrveConfig.Get<ToggleConfig>().mTargetMarketInPromotion;
		return lPromo.Equals(ResourceType.Cash.ToString(), System.StringComparison.OrdinalIgnoreCase) ||
			   lPromo.Equals(ResourceType.Energy.ToString(), System.StringComparison.OrdinalIgnoreCase);
	}
}
