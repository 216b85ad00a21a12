/*
 * Stores version strings and store links for forced updates, loaded from Swrve resources. Only
 * three are readable outside the class: the development version, the Android production version
 * and the Play Store link. The Facebook, Amazon and iTunes values are filled but not returned by
 * any getter here.
 */
using UnityEngine;

public class ForceUpdateConfig : SwrveConfig {

    [SerializeField]
    [SwrveResource("DeveloppementVersion")]
    private string mDeveloppementVersion;

    [SerializeField]
    [SwrveResource("ProductionVersion")]
    private string mProductionVersion;

    [SerializeField]
    [SwrveResource("ProductionVersionAndroid")]
    private string mProductionVersionAndroid;

    [SerializeField]
    [SwrveResource("ProductionVersionFacebook")]
    private string mProductionVersionFacebook;

    [SerializeField]
    [SwrveResource("ProductionVersionAmazon")]
    private string mProductionVersionAmazon;

    [SerializeField]
    [SwrveResource("PlaystoreLink")]
    private string mPlaystoreLink;

    [SerializeField]
    [SwrveResource("AmazonStoreLink")]
    private string mAmazonStoreLink;

    [SerializeField]
    [SwrveResource("ItunestoreLink")]
    private string mItuneStoreLink;
    
    public string GetDeveloppementVersion()
    {
        return mDeveloppementVersion;
    }

    /// <summary>
    /// Returns the Android value regardless of platform. mProductionVersion is not read.
    /// </summary>
    public string GetProductionVersion()
    {
        return mProductionVersionAndroid;
    }

    /// <summary>
    /// Always returns the Play Store link. The Amazon and iTunes links are not used here.
    /// </summary>
    public string GetStoreLink()
    {
        return mPlaystoreLink;
    }
}
