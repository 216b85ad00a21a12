/*
 * Holds four integer limits for mailbox ads, each read from its named config resource and returned
 * unchanged by a read-only property; nothing here checks or combines them.
 */
using UnityEngine;

public class MailboxAdsConfig : SwrveConfig
{

    #region members

    /// <summary>
    /// The fields are private and serialized, so only the config loader or the inspector sets them,
    /// and the properties below give read-only access.
    /// </summary>
    [SerializeField]
    [SwrveResource("MaxOffersPerDay")]
    int mMaxOffersPerDay;
    [SerializeField]
    [SwrveResource("MaxOffersInMailbox")]
    int mMaxOffersInMailbox;
    [SerializeField]
    [SwrveResource("MinutesBetweenAds")]
    int mMinutesBetweenAds;

    [SerializeField]
    [SwrveResource("DaysBeforePub")]
    int mDaysBeforePub;
    #endregion


    #region getters / setters

    public int MaxOffersPerDay
    {
        get { return mMaxOffersPerDay; }
    }

    public int MaxOffersInMailbox
    {
        get { return mMaxOffersInMailbox; }
    }

    public int MinutesBetweenAds
    {
        get { return mMinutesBetweenAds; }
    }

    public int DaysBeforePub
    {
        get { return mDaysBeforePub; }
    }

    #endregion
}
