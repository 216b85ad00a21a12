/*
 * Fills one leaderboard row and starts its entry animation. Each Init overload shows either the
 * ranked or the unranked layout. It writes the name into the ellipsis text when one is assigned,
 * or else into that layout's own Text. It also starts an asynchronous picture load and, for ranked
 * rows, activates a medal object by rank. PlayTargetBeatenAnim shows the target-beaten effect and
 * reports how long it lasts.
 */
using System.Collections.Generic;
using CoreEngine.Loader;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardFriendCtrl : MonoBehaviour {
    private RectTransform _cachedRectTransform;

    public RectTransform rectTransform
    {
        get
        {
            if (_cachedRectTransform == null)
                _cachedRectTransform = GetComponent<RectTransform>();
            return _cachedRectTransform;
        }
    }

    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("Name")]
    protected TextOverflowEllipsis mName;

    [SerializeField]
    [HeavyDutyInspector.ComplexHeader("Ranked", HeavyDutyInspector.Style.Line, HeavyDutyInspector.Alignment.Center, HeavyDutyInspector.ColorEnum.White, HeavyDutyInspector.ColorEnum.Cyan)]
    protected GameObject mRankedRoot;
    [SerializeField]
    protected Text mRankedName;
    [SerializeField]
    protected Text mScore;
    public Text mRank;
    [SerializeField]
    protected Image mRankedProfilePic;
    [SerializeField]
    protected RawImage mRankedProfileRaw;
    [SerializeField]
    public GameObject mGold;
    [SerializeField]
    public GameObject mSilver;
    [SerializeField]
    public GameObject mBronze;
    [SerializeField]
    public GameObject mDefault;

    [SerializeField]
    [HeavyDutyInspector.ComplexHeader("Unranked", HeavyDutyInspector.Style.Line, HeavyDutyInspector.Alignment.Center, HeavyDutyInspector.ColorEnum.White, HeavyDutyInspector.ColorEnum.Cyan)]
    protected GameObject mUnrankedRoot;
    [SerializeField]
    protected Text mUnrankedName;
    [SerializeField]
    protected Image mUnrankedProfilePic;
    [SerializeField]
    protected RawImage mUnRankedProfileRaw;

    [SerializeField]
    protected FadeAndMove entryAnimation;

    [SerializeField]
    protected Scale targetBeatenBackground;
    [SerializeField]
    protected FadeAndMove targetBeatenForeground;

    [SerializeField] private SubPopupFade mSubPopupFade;
    
    /// <summary>
    /// Exposes the graphics that mSubPopupFade fades, for callers that fade the whole row.
    /// </summary>
    public List<Graphic> GetGraphicsForFade()
    {
        return mSubPopupFade.TargetGraphics;        
    }

    /// <summary>
    /// A negative visual position skips the animation. forceReset makes FadeAndMove reapply its
    /// offset and transparency before tweening. Each row waits 0.1 more than the one above it:
    /// position 0 starts after 0.4 and position 3 after 0.7, before speedMultiplier scaling.
    /// Setting enabled triggers OnEnable only if the component was disabled.
    /// </summary>
    public void LaunchEntryAnimation(int visualPosition)
    {
        if (visualPosition > -1)
        {
            entryAnimation.forceReset = true;
            entryAnimation.delay = 0.4f + visualPosition * 0.1f;
            entryAnimation.enabled = true;
        }
    }

    public void Init(string name, int visualPosition, CoreEngine.Social.UserDetail friendDetail = null)
    {
        mRankedRoot.SetActive(false);
        mUnrankedRoot.SetActive(true);

        // Nothing is loaded when friendDetail is null, which leaves whatever picture the prefab
        // shows.
        SetPicture(friendDetail, false);

        if (mName != null)
            mName.SetText(name);
        else
            mUnrankedName.text = name;

        LaunchEntryAnimation(visualPosition);
    }

    /// <summary>
    /// Builds a ranked row from raw values. Rank here is 1-based: 1 shows the gold medal, and any
    /// value above 3, or below 1, shows the default medal.
    /// </summary>
    public void Init(string name, long score, long rank, int visualPosition, CoreEngine.Social.UserDetail friendDetail = null)
    {
        mRankedRoot.SetActive(true);
        mUnrankedRoot.SetActive(false);

        if (mName != null)
            mName.SetText(name);
        else
            mRankedName.text = name;
        mScore.text = score.ToStringWithThousandsSeparator();
        mRank.text = rank.ToString();

        SetPicture(friendDetail, true);

        if (rank == 1)
            mGold.SetActive(true);
        else if (rank == 2)
            mSilver.SetActive(true);
        else if (rank == 3)
            mBronze.SetActive(true);
        else
            mDefault.SetActive(true);

        LaunchEntryAnimation(visualPosition);
    }

    /// <summary>
    /// Builds a ranked row from a leaderboard entry whose Rank is 0-based. The rank is shown plus
    /// one and Rank 0 takes gold. Rank 998 shows 999, while 999 or more shows 1k+.
    /// </summary>
    public void Init(BelsaZa.LeaderboardEntry user, int visualPosition)
    {
        mRankedRoot.SetActive(true);
        mUnrankedRoot.SetActive(false);

        if (mName != null)
            mName.SetText(user.FacebookName);
        else
            mRankedName.text = user.FacebookName;

        mScore.text = user.Score.ToStringWithThousandsSeparator();
        if(user.Rank <= 998)
            mRank.text = (user.Rank + 1).ToString();
        else
            mRank.text = "1k+";

        // The current user's picture comes from GameContext; a matching social detail below can
        // start a second load.
        if (user.UserID == TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get())
            SetPicture(GameContext.CurrentUserDetail, true);

        CoreEngine.Social.UserDetail userDetail;
        // The two social lookups are tried in order. The second runs only when the first context
        // flag is off or its dictionary lacks the user ID.
        if (TaldavexSingleton.Context.IsFacebook && TaldavexSingleton.Context.FacebookUserDetails.TryGetValue(user.UserID, out userDetail)
            || TaldavexSingleton.Context.IsGameCenter && TaldavexSingleton.Context.GameCenterUserDetails.TryGetValue(user.UserID, out userDetail))
            SetPicture(userDetail, true);

        if (user.Rank == 0)
            mGold.SetActive(true);
        else if (user.Rank == 1)
            mSilver.SetActive(true);
        else if (user.Rank == 2)
            mBronze.SetActive(true);
        else
            mDefault.SetActive(true);

        LaunchEntryAnimation(visualPosition);
    }

    /// <summary>
    /// Creates a loader over the detail's picture cache and passes the download to a callback bound
    /// to the raw image and Image object of the chosen layout.
    /// </summary>
    private void SetPicture(CoreEngine.Social.UserDetail friendDetail, bool isRanked)
    {
        if (friendDetail != null)
        {
            var loader = new ImageLoader(friendDetail.PictureCache);
            if (isRanked)
            {
                loader.LoadAsync(friendDetail.PictureUrl, new SimpleRawImageDownloadCallback(mRankedProfileRaw, mRankedProfilePic.gameObject));
            }
            else
            {
                loader.LoadAsync(friendDetail.PictureUrl, new SimpleRawImageDownloadCallback(mUnRankedProfileRaw, mUnrankedProfilePic.gameObject));
            }
        }        
    }

    /// <summary>
    /// Returns the foreground animation's length as the longer of its fade and move times plus its
    /// delay, without speedMultiplier scaling. For example, fade 0.3, move 0.5 and delay 0.2 give
    /// 0.7.
    /// </summary>
    public float PlayTargetBeatenAnim()
    {
        targetBeatenBackground.gameObject.SetActive(true);
        targetBeatenForeground.gameObject.SetActive(true);
        return Mathf.Max(targetBeatenForeground.fadeTime,  targetBeatenForeground.moveTime) + targetBeatenForeground.delay;
    }
}
