using UnityEngine;

/// <summary>
/// Represents the current Mailbox Chartboost ad.
/// </summary>
public class AdNotif
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AdNotif"/> class from a CBInPlay.
    /// </summary>
    /// <param name="inPlayAd">In play ad.</param>
    public AdNotif(ChartboostSDK.CBInPlay inPlayAd)
    {
        mInPlayAd = inPlayAd;
        // Icon and name are read once here. Later changes on the CBInPlay do not reach AdImage or
        // AdTitle.
        AdImage = mInPlayAd.appIcon;
        AdTitle = mInPlayAd.appName;
    }

    /// <summary>
    /// Title-only ad: AdImage stays null and no CBInPlay is held.
    /// </summary>
    public AdNotif(string adName)
    {
        AdTitle = adName;
    }

    public Texture2D AdImage { get; private set; }
    public string AdTitle { get; private set; }
    private ChartboostSDK.CBInPlay mInPlayAd;

    public void Show()
    {
        mInPlayAd.show();
    }

    public void Click()
    {
        mInPlayAd.click();
    }
}
