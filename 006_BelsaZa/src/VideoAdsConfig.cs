using System.Timers;
using UnityEngine;
using UnityEngine.Advertisements;


/// <summary>
/// Global configuration that holds all video ads settings
/// </summary>
public class VideoAdsConfig : SwrveConfig
{
    /// <summary>
    /// The number of days that need to pass before eligibility for video ads
    /// </summary>
    [SerializeField]
    [SwrveResource("DaysToStart")]
    private int mDaysToStart;

    /// <summary>
    /// The full energy to show the market video
    /// </summary>
    [SerializeField]
    [SwrveResource("MarketEnergyFullEnergy")]
    private int mMarketEnergyFullEnergy;

    /// <summary>
    /// The lowest visibility point
    /// </summary>
    [SerializeField]
    [SwrveResource("MarketEnergyLowestVisible")]
    private int mMarketEnergyLowestVisible;

    /// <summary>
    /// How many times can the market video appear
    /// </summary>
    [SerializeField]
    [SwrveResource("MarketEnergyQuantity")]
    private int mMarketEnergyQuantity;

    /// <summary>
    /// The reduced energy for the market video
    /// </summary>
    [SerializeField]
    [SwrveResource("MarketEnergyReducedEnergy")]
    private int mMarketEnergyReducedEnergy;

    /// <summary>
    /// How many times can the scorescreen protection video appear
    /// </summary>
    [SerializeField]
    [SwrveResource("ScorescreenQuantity")]
    private int mScorescreenQuantity;

    /// <summary>
    /// Score percentage to reach star 1 to show the scorescreen protection video
    /// </summary>
    [SerializeField]
    [SwrveResource("ScorescreenToStar1")]
    private int mScorescreenToStar1;

    /// <summary>
    /// Score percentage to reach star 2 to show the scorescreen protection video
    /// </summary>
    [SerializeField]
    [SwrveResource("ScorescreenToStar2")]
    private int mScorescreenToStar2;

    /// <summary>
    /// Score percentage to reach star 3 to show the scorescreen protection video
    /// </summary>
    [SerializeField]
    [SwrveResource("ScorescreenToStar3")]
    private int mScorescreenToStar3;

    /// <summary>
    /// Score percentage to reach star 4 to show the scorescreen protection video
    /// </summary>
    [SerializeField]
    [SwrveResource("ScorescreenToStar4")]
    private int mScorescreenToStar4;

    /// <summary>
    /// Score percentage to reach star 5 to show the scorescreen protection video
    /// </summary>
    [SerializeField]
    [SwrveResource("ScorescreenToStar5")]
    private int mScorescreenToStar5;

    /// <summary>
    /// How many session must pass before we start showing video ads
    /// </summary>
    [SerializeField]
    [SwrveResource("SessionToStart")]
    private int mSessionToStart;

    /// <summary>
    /// The full current to show the worldmap video
    /// </summary>
    [SerializeField]
    [SwrveResource("WorldmapFullCash")]
    private int mWorldmapFullCash;

    /// <summary>
    /// How many times can the worldmap video appear
    /// </summary>
    [SerializeField]
    [SwrveResource("WorldmapQuantity")]
    private int mWorldmapQuantity;

    /// <summary>
    /// The reduced current for the worldmap video
    /// </summary>
    [SerializeField]
    [SwrveResource("WorldmapReducedCash")]
    private int mWorldmapReducedCash;

    /// <summary>
    /// How many times can the timewall video appear
    /// </summary>
    [SerializeField]
    [SwrveResource("TimewallQuantity")]
    private int mTimewallQuantity;

    /// <summary>
    /// Player is payer, now hide or show the ads
    /// </summary>
    [SerializeField]
    [SwrveResource("HideForPayers")]
    private int mHideForPayers;

    /// <summary>
    /// The lowest visibility point during the tutorial on the market
    /// </summary>
    [SerializeField]
    [SwrveResource("TutorialMarketEnergyLowestVisible")]
    private int mTutorialMarketEnergyLowestVisible;

    /// <summary>
    /// The number of days tha need to pass before eligibility for video ads
    /// </summary>
    public int DaysToStart
    {
        // Ads stay off until this many days have passed; 0, the field default, puts no delay on
        // eligibility.
        get
        {
            return mDaysToStart;
        }
    }

    /// <summary>
    /// The full energy to show the market video
    /// </summary>
    public int MarketEnergyFullEnergy
    {
        get
        {
            return mMarketEnergyFullEnergy;
        }
    }

    /// <summary>
    /// The lowest visibility point
    /// </summary>
    public int MarketEnergyLowestVisible
    {
        get
        {
            return mMarketEnergyLowestVisible;
        }
    }

    /// <summary>
    /// How many times can the market video appear
    /// </summary>
    public int MarketEnergyQuantity
    {
        // This is the cap on how many times the market video may appear; with no remote value it
        // stays at the int default of 0.
        get
        {
            return mMarketEnergyQuantity;
        }
    }

    /// <summary>
    /// The reduced energy for the market video
    /// </summary>
    public int MarketEnergyReducedEnergy
    {
        get
        {
            return mMarketEnergyReducedEnergy;
        }
    }

    /// <summary>
    /// How many times can the scorescreen protection video appear
    /// </summary>
    public int ScorescreenQuantity
    {
        // This is the cap on how many times the scorescreen protection video may appear; with no
        // remote value it stays at the int default of 0.
        get
        {
            return mScorescreenQuantity;
        }
    }

    /// <summary>
    /// Score percentage to reach star 1 to show the scorescreen protection video
    /// </summary>
    public int ScorescreenToStar1
    {
        // The five star thresholds are independent values; nothing here enforces that they rise
        // from star 1 to star 5.
        get
        {
            return mScorescreenToStar1;
        }
    }

    /// <summary>
    /// Score percentage to reach star 2 to show the scorescreen protection video
    /// </summary>
    public int ScorescreenToStar2
    {
        get
        {
            return mScorescreenToStar2;
        }
    }

    /// <summary>
    /// Score percentage to reach star 3 to show the scorescreen protection video
    /// </summary>
    public int ScorescreenToStar3
    {
        get
        {
            return mScorescreenToStar3;
        }
    }

    /// <summary>
    /// Score percentage to reach star 4 to show the scorescreen protection video
    /// </summary>
    public int ScorescreenToStar4
    {
        get
        {
            return mScorescreenToStar4;
        }
    }

    /// <summary>
    /// Score percentage to reach star 5 to show the scorescreen protection video
    /// </summary>
    public int ScorescreenToStar5
    {
        get
        {
            return mScorescreenToStar5;
        }
    }

    /// <summary>
    /// How many session must pass before we start showing video ads
    /// </summary>
    public int SessionToStart
    {
        // Ads stay off until this many sessions have passed; 0, the field default, puts no delay
        // on eligibility.
        get
        {
            return mSessionToStart;
        }
    }

    /// <summary>
    /// The full current to show the worldmap video
    /// </summary>
    public int WorldmapFullCash
    {
        get
        {
            return mWorldmapFullCash;
        }
    }

    /// <summary>
    /// How many times can the worldmap video appear
    /// </summary>
    public int WorldmapQuantity
    {
        // This is the cap on how many times the worldmap video may appear; with no remote value it
        // stays at the int default of 0.
        get
        {
            return mWorldmapQuantity;
        }
    }

    /// <summary>
    /// The reduced current for the worldmap video
    /// </summary>
    public int WorldmapReducedCash
    {
        get
        {
            return mWorldmapReducedCash;
        }
    }

    /// <summary>
    /// How many times can the timewall video appear
    /// </summary>
    public int TimewallQuantity
    {
        // This is the cap on how many times the timewall video may appear; with no remote value it
        // stays at the int default of 0.
        get
        {
            return mTimewallQuantity;
        }
    }
    /// <summary>
    /// Player is payer, now hide or show the ads
    /// </summary>
    public bool HideForPayers {
        get {
            // The remote value is an int flag: any non-zero value hides ads for payers, and 0
            // shows them.
            return (mHideForPayers != 0);
        }
    }

    /// <summary>
    /// The lowest visibility point during the tutorial on the market
    /// </summary>
    public int TutorialMarketEnergyLowestVisible
    {
        // This is read separately from MarketEnergyLowestVisible, so the tutorial and normal
        // market thresholds can differ.
        get
        {
            return mTutorialMarketEnergyLowestVisible;
        }
    }
}
