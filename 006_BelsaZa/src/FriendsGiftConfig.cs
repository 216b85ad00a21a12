/*
 * Exposes two Swrve-configured gift frequencies, given in hours per their tooltips, as read-only
 * integers. No unit conversion happens here.
 */
using UnityEngine;

public class FriendsGiftConfig : SwrveConfig 
{
    [SerializeField]
    [SwrveResource("FriendsGiftPopupFrequency")]
    [Tooltip("Value of period given in hours")]
    private int mGiftPopupFrequency;

    [SerializeField]
    [SwrveResource("FriendsSendGiftFrequency")]
    [Tooltip("Value of period given in hours")]
    private int mSendGiftFrequency;

    public int PopupFrequency
    {
        get
        {
            return mGiftPopupFrequency;
        }
    }

    public int SendFrequency
    {
        get
        {
            return mSendGiftFrequency;
        }
    }
}
