/*
 * Turns remotely keyed case-wall settings into lookups by world-map position. Lengths, bypass cash
 * costs and tiers arrive as dot-separated number strings, which Init or SelfInit parse into int
 * arrays. Ten separate product ID fields are gathered into a ten-slot array. Every getter takes a
 * position counted from 1 and clamps it to its array: 1 or below reads the first entry, and past
 * the end reads the last. The getters need one of the two init methods to have run first, because
 * the arrays start null.
 */
using System;
using UnityEngine;

public class CaseUnlockConfig : SwrveConfig
{
	[SwrveResource("CaseWallLength")]
	[SerializeField] private string mCaseWallLength;

	[SwrveResource("CaseWallBypassCoinCost")] [SerializeField]
	private string mCaseWallBypassCoinCost;

	[SwrveResource("CaseWallBypassCashCost")] [SerializeField]
	private string mCaseWallBypassCashCost;

	[SwrveResource("CaseWallTier")]
	[SerializeField] private string mCaseWallTier;

	[SwrveResource("CaseWallProductID1")]
	[SerializeField] private string mCaseWallProductID1;
	[SwrveResource("CaseWallProductID2")]
	[SerializeField] private string mCaseWallProductID2;
	[SwrveResource("CaseWallProductID3")]
	[SerializeField] private string mCaseWallProductID3;
	[SwrveResource("CaseWallProductID4")]
	[SerializeField] private string mCaseWallProductID4;
	[SwrveResource("CaseWallProductID5")]
	[SerializeField] private string mCaseWallProductID5;
	[SwrveResource("CaseWallProductID6")]
	[SerializeField] private string mCaseWallProductID6;
	[SwrveResource("CaseWallProductID7")]
	[SerializeField] private string mCaseWallProductID7;
	[SwrveResource("CaseWallProductID8")]
	[SerializeField] private string mCaseWallProductID8;
	[SwrveResource("CaseWallProductID9")]
	[SerializeField] private string mCaseWallProductID9;
	[SwrveResource("CaseWallProductID10")]
	[SerializeField] private string mCaseWallProductID10;

	/// <summary>
	/// Filled by the Fill methods below; index 0 holds world-map position 1.
	/// </summary>
	private int[] CaseWallLengths;
	private int[] CaseWallBypassCost;
	private int[] CaseWallTiers;
	private string[] CaseWallProductIDs;

	/// <summary>
	/// Both init paths run the same four fills, so the arrays are rebuilt whichever one the base
	/// flow calls.
	/// </summary>
	public override void Init()
	{
		base.Init();

		FillCaseWallLengths();
		FillBypassCosts();
		FillTiers();
		FillProductIDs();
	}

	public override void SelfInit()
	{
		base.SelfInit();

		FillCaseWallLengths();
		FillBypassCosts();
		FillTiers();
		FillProductIDs();
	}

	private void FillCaseWallLengths()
	{
		// Example: "3.5.8" gives [3, 5, 8]. An empty string, or any non-numeric segment such as
		// the empty piece in "3..8", makes int.Parse throw a FormatException, so init fails.
		var wallSizes = mCaseWallLength.Split('.');
		CaseWallLengths = new int[wallSizes.Length];
		for (var i = 0; i < wallSizes.Length; i++)
		{
			CaseWallLengths[i] = int.Parse(wallSizes[i]);
		}
	}

	public int GetCaseWallLength(int worldmapPosition)
	{
		//worldmap starts at 1, 0 based array needs a -1
		worldmapPosition = Mathf.Max(worldmapPosition - 1, 0);
		// Positions 0 and 1 both map to index 0. With [3, 5, 8], position 5 falls past the end and
		// returns 8.
		if (worldmapPosition >= CaseWallLengths.Length)
		{
			return CaseWallLengths[CaseWallLengths.Length - 1];
		}
		return CaseWallLengths[worldmapPosition];
	}

	private void FillBypassCosts()
	{
		// Same dot-separated parsing as the lengths, applied to the cash cost string.
		var bypassCost = mCaseWallBypassCashCost.Split('.');
		CaseWallBypassCost = new int[bypassCost.Length];
		for (var i = 0; i < bypassCost.Length; i++)
		{
			CaseWallBypassCost[i] = int.Parse(bypassCost[i]);
		}
	}

	public int GetCaseWallByPassCashCost(int worldmapPosition)
	{
		//worldmap starts at 1, 0 based array needs a -1
		worldmapPosition = Mathf.Max(worldmapPosition - 1, 0);
		if (worldmapPosition >= CaseWallBypassCost.Length)
		{
			return CaseWallBypassCost[CaseWallBypassCost.Length - 1];
		}

		return CaseWallBypassCost[worldmapPosition];
	}

	private void FillTiers()
	{
		var tiers = mCaseWallTier.Split('.');
		CaseWallTiers = new int[tiers.Length];
		for (var i = 0; i < tiers.Length; i++)
		{
			CaseWallTiers[i] = int.Parse(tiers[i]);
		}
	}

	public int GetCaseWallTier(int worldmapPosition)
	{
		//worldmap starts at 1, 0 based array needs a -1
		worldmapPosition = Mathf.Max(worldmapPosition - 1, 0);
		if (worldmapPosition >= CaseWallTiers.Length)
		{
			return CaseWallTiers[CaseWallTiers.Length - 1];
		}

		return CaseWallTiers[worldmapPosition];
	}

	private void FillProductIDs()
	{
		// Always ten slots, filled in field order, so positions above 10 return the tenth ID.
		CaseWallProductIDs = new string[10];
		CaseWallProductIDs[0] = mCaseWallProductID1;
		CaseWallProductIDs[1] = mCaseWallProductID2;
		CaseWallProductIDs[2] = mCaseWallProductID3;
		CaseWallProductIDs[3] = mCaseWallProductID4;
		CaseWallProductIDs[4] = mCaseWallProductID5;
		CaseWallProductIDs[5] = mCaseWallProductID6;
		CaseWallProductIDs[6] = mCaseWallProductID7;
		CaseWallProductIDs[7] = mCaseWallProductID8;
		CaseWallProductIDs[8] = mCaseWallProductID9;
		CaseWallProductIDs[9] = mCaseWallProductID10;
	}

	public string GetCaseWallProductIDs(int worldmapPosition)
	{
		//worldmap starts at 1, 0 based array needs a -1
		worldmapPosition = Mathf.Max(worldmapPosition - 1, 0);
		if (worldmapPosition >= CaseWallProductIDs.Length)
		{
			return CaseWallProductIDs[CaseWallProductIDs.Length - 1];
		}
		return CaseWallProductIDs[worldmapPosition];
	}

	/// <summary>
	/// Returns the internal array itself, not a copy, so a caller writing into it changes what
	/// GetCaseWallProductIDs returns.
	/// </summary>
	public string[] GetAllCaseWallIds()
	{
		return CaseWallProductIDs;
	}
}
