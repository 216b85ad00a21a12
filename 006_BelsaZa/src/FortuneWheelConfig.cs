/*
 * Parses dot-separated Swrve strings into a prize table and four wheel tables. Each table is built
 * on first request and then cached for the object's lifetime. Each wheel entry stores a cumulative
 * WinInterval, the sum of the weights before it, so entries mark consecutive ranges of the total
 * weight. The class also exposes spin product settings and the countdown to the next free
 * world-map spin, based on the user's last-use timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FortuneWheelConfig : SwrveConfig {
	[SwrveResource("Prizes")][SerializeField]
	private string mPrizes;

	[SwrveResource("MasteredHo_3")][SerializeField]
	private string mMasteredHo;

	[SwrveResource("MasteredHo_MegaReward_3")][SerializeField]
	private string mMasteredHoMegaReward;

	[SwrveResource("Worldmap_3")][SerializeField]
	private string mWorldmap;

	[SwrveResource("Worldmap_MegaReward_3")][SerializeField]
	private string mWorldmapMegaReward;

	[SwrveResource("WorldmapWheelDelayInHours")][SerializeField]
	private int mWorldmapWheelDelayInHours;

	[SwrveResource("ShowTimer")][SerializeField]
	private int mShowTimer;
	
	[SwrveResource("SecondSpinProductId")][SerializeField]
	private string mScorescreenSecondSpinProductId;
	
	[SwrveResource("Tier")][SerializeField]
	private int mScorescreenTier;
	
	[SwrveResource("WorldmapSecondSpinProductId")][SerializeField]
	private string mWorldmapSecondSpinProductId;
	
	[SwrveResource("WorldmapTier")][SerializeField]
	private int mWorldmapTier;

	[SwrveResource("WorldmapMegaWheelCashPrice")][SerializeField]
	private int mWorldmapMegaWheelCashPrice;
		
	/// <summary>
	/// Both tables are null until first requested. After that, later changes to the source strings
	/// are not reflected.
	/// </summary>
	private IDictionary<string, PrizeData> mPrizeTable;
	private IDictionary<string, IList<WheelEntry>> mWheelTable;

	public int WorldmapWheelDelayInHours { get { return mWorldmapWheelDelayInHours; } }
	/// <summary>
	/// Only exactly 1 counts as true; 2 or -1 give false.
	/// </summary>
	public bool ShowTimer { get { return (mShowTimer == 1); } }
	public string ScorescreenSecondSpinProductId { get { return mScorescreenSecondSpinProductId; } }
	public int ScorescreenTier { get { return mScorescreenTier; } }
	public string WorldmapSecondSpinProductId { get { return mWorldmapSecondSpinProductId; } }
	public int WorldmapMegaWheelCashPrice { get { return mWorldmapMegaWheelCashPrice; } }
	public int WorldmapTier { get { return mWorldmapTier; } }
	/// <summary>
	/// The remaining delay minus the time elapsed since the last spin. With a 24 h delay and 20 h
	/// elapsed it returns 14400. The value goes negative once the delay has passed. The cheat
	/// toggle replaces the delay with 30 seconds.
	/// </summary>
	public float WorldmapSecondsBeforeFreeSpin
	{
		get
		{
			DateTime lastUseTime = DexterUtils.CountdownTimer.GetDateTimeFromTimestamp(TaldavexSingleton.Context.CurrentUser.Get().WorldmapFortuneWheelLastUseTime.Get());
			
			TimeSpan elapsedTime = DexterUtils.CountdownTimer.GetCurrentTime() - lastUseTime;
			
			TimeSpan delay = TimeSpan.FromHours(WorldmapWheelDelayInHours) - elapsedTime;
			
			if(CheatMenu.ToggleVal("reduceWheelDelay"))
			{
				delay = TimeSpan.FromSeconds(30) - elapsedTime;
			}

			return(float)delay.TotalSeconds;
		}
	}

	public IDictionary<string, PrizeData> GetPrizeTable() {
		if (mPrizeTable == null) {
			GeneratePrizeTable();
		}
		return mPrizeTable;
	}

	public IList<WheelEntry> GetMasterHoWheelTable() {
		return GetWheel(MasterWheel, mMasteredHo);
	}

	public IList<WheelEntry> GetMasterHoMegaWheelTable() {
		return GetWheel(MasterMegaWheel, mMasteredHoMegaReward);
	}

	public IList<WheelEntry> GetWorldmapWheelTable() {
		return GetWheel(WorldmapWheel, mWorldmap);
	}

	public IList<WheelEntry> GetWorldmapMegaWheelTable() {
		return GetWheel(WorldmapMegaWheel, mWorldmapMegaReward);
	}

	/// <summary>
	/// These are the cache keys for mWheelTable and match the Swrve resource names of the wheel
	/// fields.
	/// </summary>
	private const string MasterWheel = "MasteredHo_3";
	private const string MasterMegaWheel = "MasteredHo_MegaReward_3";
	private const string WorldmapWheel = "Worldmap_3";
	private const string WorldmapMegaWheel = "Worldmap_MegaReward_3";

	/// <summary>
	/// One parsed prize row, keyed by prize name in the prize table.
	/// </summary>
	public class PrizeData {
		public int NormalQuantity;
		public int MegaQuantity;
		public bool IsGolden;
	}

	/// <summary>
	/// WinInterval is the lower bound of this entry's range. The range runs from WinInterval up to
	/// WinInterval + Weight.
	/// </summary>
	public class WheelEntry {
		public string Name;
		public int Weight;
		public int WinInterval;

		//Constructor
		public WheelEntry(string prize, int weight, int winInterval) {
			Name = prize;
			Weight = weight;
			WinInterval = winInterval;
		}
	}

	/// <summary>
	/// Reads the string in groups of four: name.normal.mega.golden. For example,
	/// "coins.100.500.0.gem.5.20.1" gives coins (100, 500, not golden) and gem (5, 20, golden). A
	/// length that is not a multiple of four throws IndexOutOfRangeException. Non-numeric fields
	/// throw FormatException, and a repeated name throws in Dictionary.Add.
	/// </summary>
	private void GeneratePrizeTable() {
		HappyHoursConfig happyHoursConfig = SwrveConfig.Get<HappyHoursConfig>();

		mPrizeTable = new Dictionary<string, PrizeData>();
		//Split the giant string into a list of smaller strings.
		string[] prizeData = mPrizes.Split('.');
		for (int i = 0; i < prizeData.Length; i+=4) {
			PrizeData pd = new PrizeData();
			string name = prizeData[i];
			pd.NormalQuantity = int.Parse(prizeData[i + 1]);
			pd.MegaQuantity = int.Parse(prizeData[i + 2]);
			pd.IsGolden =  (int.Parse(prizeData[i + 3]) != 0);
			mPrizeTable.Add(name, pd);
		}
	}

	/// <summary>
	/// The cache is keyed by name, so data is parsed only on the first call for that name.
	/// </summary>
	private IList<WheelEntry> GetWheel(string name, string data) {
		if (WheelIsMissing(name)) {
			GenerateWheelTable(name, data);
		}
		return mWheelTable[name];
	}

	/// <summary>
	/// Reads name.weight pairs and accumulates weights. For "coins.50.energy.30.gem.20", coins
	/// starts at 0, energy at 50 and gem at 80, for a total of 100. An odd number of parts throws
	/// IndexOutOfRangeException.
	/// </summary>
	private void GenerateWheelTable(string name, string data) {
		if (mWheelTable == null) {
			mWheelTable = new Dictionary<string, IList<WheelEntry>>();
		}
		IList<WheelEntry> theWheel = new List<WheelEntry>();
		//Parse
		string[] wheelData = data.Split('.');
		int win = 0;
		for (int i = 0; i < wheelData.Length; i += 2) {
			//First is prize
			//Second is weight
			string prize = wheelData[i];
			int weight = int.Parse(wheelData[i + 1]);
			theWheel.Add(new WheelEntry(prize, weight, win));
			win += weight;
		}
		mWheelTable.Add(name, theWheel);
	}

	private bool WheelIsMissing(string wheel) {
		return (mWheelTable == null) || (!mWheelTable.ContainsKey(wheel));
	}
}
