/*
 * Exposes six values, each read under its SwrveResource key. Four are node-name strings: a first
 * node plus start nodes for minnow, dolphin and whale buyers. Two are floats: a package cost
 * cutoff and a minnow warp day count.
 */
using UnityEngine;

public sealed class DynamicConversionSystemConfig : SwrveConfig
{
    /// <summary>
    /// Plain strings; nothing here checks that they are set or that they name an existing node.
    /// </summary>
    [SwrveResource("FirstDCSNodeName")]
    [SerializeField]
    private string mFirstDCSNodeName;

    [SwrveResource("MinnowBuyerStartNodeName")]
    [SerializeField]
    private string mMinnowBuyerStartNodeName;

    [SwrveResource("DolphinBuyerStartNodeName")]
    [SerializeField]
    private string mDolphinBuyerStartNodeName;

    [SwrveResource("WhaleBuyerStartNodeName")]
    [SerializeField]
    private string mWhaleBuyerStartNodeName;

	[SwrveResource("PackageCostCutoff")]
	[SerializeField]
	private float mPackageCostCutoff;

	[SwrveResource("MinnowWarpDaysPlayed")]
	[SerializeField]
	private float mMinnowWarpDaysPlayed;

	public string FirstDCSNodeName
	{
		get { return mFirstDCSNodeName; }
	}

	public string MinnowBuyerStartNodeName
	{
		get { return mMinnowBuyerStartNodeName; }
	}

	public string DolphinBuyerStartNodeName
	{
		get { return mDolphinBuyerStartNodeName; }
	}

	public string WhaleBuyerStartNodeName
	{
		get { return mWhaleBuyerStartNodeName; }
	}

	public float PackageCostCutoff
	{
		get { return mPackageCostCutoff; }
	}

	public float MinnowWarpDaysPlayed
	{
		get { return mMinnowWarpDaysPlayed; }
	}
}
