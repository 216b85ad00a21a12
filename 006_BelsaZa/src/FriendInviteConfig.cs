/*
 * Exposes Swrve-configured invite URLs as read-only properties. It also exposes two integer
 * settings as booleans, where any non-zero value means true.
 */
using UnityEngine;

public class FriendInviteConfig : SwrveConfig
{
    [SwrveResource("AppURL")]
    [SerializeField]
    private string mAppURL;

    [SwrveResource("ImgURL")]
    [SerializeField]
    private string mImgURL;

    [SwrveResource("UseAppInvite")]
    [SerializeField]
    private int mUseAppInvite;

    [SwrveResource("AnimHelperLoading")]
    [SerializeField]
    private int mAnimHelperLoading;

    [SwrveResource("OSShareURL")]
    [SerializeField]
    private string mOSShareURL;

    public string AppURL
    {
        get
        {
            return mAppURL;
        }
    }

    public string ImgURL
    {
        get
        {
            return mImgURL;
        }
    }

    public string OSShareURL
    {
        get
        {
            return mOSShareURL;
        }
    }

    /// <summary>
    /// Any non-zero value, including negative ones, enables it.
    /// </summary>
    public bool UseAppInvite
    {
        get
        {
            return (mUseAppInvite != 0);
        }
    }
    
    public bool AnimHelperLoading
    {
        get
        {
            return (mAnimHelperLoading != 0);
        }
    }
}
