/*
 * Holds level tuning read from remote configuration: each private serialized field carries the
 * resource key it is filled from, and a read-only property with the same name exposes it; nothing
 * in this class writes the fields, so their values come only from serialization or that loading.
 */
using UnityEngine;

/// <summary>
/// Experience needed per level: Level1 to Level10 as given (XpLevelManager reads them by property name), then the growth and fixed steps of the later bands; and the energy the level-up screen shows flying to the bar (LevelUpView).
/// </summary>
public class XpLevelConfig : SwrveConfig
{
	/// <summary>
	/// The SwrveResource key and the property name are both spelled Level1 to Level10, so a rename
	/// or a new level must change both together.
	/// </summary>
	[SerializeField, SwrveResource("Level1")]
	private int mLevel1;
	public int Level1 { get { return this.mLevel1; } }

	[SerializeField, SwrveResource("Level2")]
	private int mLevel2;
	public int Level2 { get { return this.mLevel2; } }

	[SerializeField, SwrveResource("Level3")]
	private int mLevel3;
	public int Level3 { get { return this.mLevel3; } }

	[SerializeField, SwrveResource("Level4")]
	private int mLevel4;
	public int Level4 { get { return this.mLevel4; } }

	[SerializeField, SwrveResource("Level5")]
	private int mLevel5;
	public int Level5 { get { return this.mLevel5; } }

	[SerializeField, SwrveResource("Level6")]
	private int mLevel6;
	public int Level6 { get { return this.mLevel6; } }

	[SerializeField, SwrveResource("Level7")]
	private int mLevel7;
	public int Level7 { get { return this.mLevel7; } }

	[SerializeField, SwrveResource("Level8")]
	private int mLevel8;
	public int Level8 { get { return this.mLevel8; } }

	[SerializeField, SwrveResource("Level9")]
	private int mLevel9;
	public int Level9 { get { return this.mLevel9; } }

	[SerializeField, SwrveResource("Level10")]
	private int mLevel10;
	public int Level10 { get { return this.mLevel10; } }

	/// <summary>
	/// Unlike its neighbours this is a float, so the growth factor between levels may be
	/// fractional.
	/// </summary>
	[SerializeField, SwrveResource("XpReqMultiplier")]
	private float mXpReqMultiplier;
	public float XpReqMultiplier { get { return this.mXpReqMultiplier; } }

	/// <summary>
	/// Each fixed-step key names its level band in the key itself; a key missing from the config
	/// leaves its int at 0.
	/// </summary>
	[SerializeField, SwrveResource("Lv60XpFixer")]
	private int mLv60XpFixer;
	public int Lv60XpFixer { get { return this.mLv60XpFixer; } }

	[SerializeField, SwrveResource("Lv61To150XpFixer")]
	private int mLv61To150XpFixer;
	public int Lv61To150XpFixer { get { return this.mLv61To150XpFixer; } }

	[SerializeField, SwrveResource("Lv151To350XpFixer")]
	private int mLv151To350XpFixer;
	public int Lv151To350XpFixer { get { return this.mLv151To350XpFixer; } }

	[SerializeField, SwrveResource("Lv351AndMoreXpFixer")]
	private int mLv351AndMoreXpFixer;
	public int Lv351AndMoreXpFixer { get { return this.mLv351AndMoreXpFixer; } }

	/// <summary>
	/// An amount of energy rather than an experience requirement.
	/// </summary>
	[SerializeField, SwrveResource("EnergyGainOnLevelUp")]
	private int mEnergyGainOnLevelUp;
	public int EnergyGainOnLevelUp { get { return this.mEnergyGainOnLevelUp; } }
}
