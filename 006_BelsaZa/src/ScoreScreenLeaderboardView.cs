/*
 * Builds the friends leaderboard panel on the score screen and animates the player's climb from
 * CurrentRank to NewRank. Outside code calls one of three init variants: not connected, connected
 * with no friends, or connected with friends. InitFriends fills the fixed top slots and, for
 * players below fifth, a scroll grid of rows. It stores leaderboardData, targetToBeat,
 * scrollTarget and lastScrollListFriend, and the animation coroutines read them afterwards. When
 * the animation ends, the passing popup opens, then the top-three popup, then the caller's
 * onComplete. Flags on the Facebook connect and invite handlers stop a popup being opened twice.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using SaveData;
using Taldavex.Logger;
using Taldavex;
using CoreEngine.Social;
using Taldavex.Promise;
using BelsaZa.Models;
using BelsaZa;
using DexterUtils;
using Facebook.Unity;
using Taldavex.Traits.Trophy;
using CoreEngine;
using Taldavex.Account;

public class ScoreScreenLeaderboardView : MonoBehaviour
{
    #region layout variables

    [SerializeField] private GameObject      mBoltBackground;
    [SerializeField] private LeaderboardPlayerCtrl mPlayerEntry;
    [SerializeField] private LeaderboardFriendCtrl mFriendPrefab;
    /// <summary>
    /// Fixed top slots by index, where 0 is first place. Entries are parented under them, and the
    /// animations read each slot's entry back as GetChild(0). Slot 4 is where the player sits when
    /// ranked below fifth.
    /// </summary>
    [SerializeField] private RectTransform[] mLeaderBoardPositions;
    /// <summary>
    /// Parent of the rows for ranks below the top three when the player is below fifth. Its
    /// anchoredPosition is tweened to scrollTarget.
    /// </summary>
    [SerializeField] private RectTransform  mLeaderBoardScrollGrid;
    [SerializeField] private Button         mFacebookConnect;
    [SerializeField] private Button         mAddFriend;
    [SerializeField] private float          mEntryHeight;
    [SerializeField] private RectTransform  mScrollMask;
    /// <summary>
    /// Height applied to mScrollMask when ComplexScrollListAnim moves top entries into the scroll
    /// grid.
    /// </summary>
    [SerializeField] private float          mScrollMaskTargetHeight;
    [SerializeField] private GameObject     mFriendSeparator;
    [SerializeField] private GameObject     mSocialCoinsDock;
    [SerializeField] private Text           mSocialCoinsGain;
    /// <summary>
    /// Stops the connect popup from opening twice. It is cleared by the popup's close callback, or
    /// by a login callback that leaves Facebook logged out.
    /// </summary>
    private bool mFacebookCanClick = true;

    #endregion

    /// <summary>
    /// Position the scroll grid tweens to. Rows are 80 units apart, so this is a multiple of -80
    /// set in InitFriends.
    /// </summary>
    private Vector2                              scrollTarget;
    private Leaderboard_Highscore.LeaderboardData    leaderboardData;
    private List<Helper>                         helpers;
    /// <summary>
    /// Last row created in the scroll grid. ComplexScrollListAnim stacks the top entries relative
    /// to it, and its rank label is rewritten after the scroll animations.
    /// </summary>
    private LeaderboardFriendCtrl                lastScrollListFriend;
    /// <summary>
    /// Entry the player passes first. Every animation waits for its PlayTargetBeatenAnim duration.
    /// While it is null, DoLeaderboardAnim completes at once.
    /// </summary>
    private LeaderboardFriendCtrl                targetToBeat;
    private bool                                 mIsFacebookPopupOpened;
    /// <summary>
    /// First names of the leaderboard entries already placed, used by CreateEntry to skip helpers
    /// with the same name.
    /// </summary>
    private List<string>                         leaderBoardFriends;

    #region Variations init

    /// <summary>
    /// Shows only the player row, under the generic localized name, with the Facebook connect
    /// button. The score shown is the larger of the summed HO, helper and time scores and the
    /// stored high score. onComplete, if set, runs through DelayedAction with 0.5.
    /// </summary>
    public void InitNotConnected(ScoreScreenModel.ScoreData score, System.Action onComplete)
    {
        mPlayerEntry.Init(GetGenericLocalizedPlayerName(), GetHoHighScore(score.HoScore + score.HelperScore+score.TimeScore), 1, 0);
        mAddFriend.gameObject.SetActive(false);
        SetupCash();
        mFacebookConnect.gameObject.SetActive(true);
        mBoltBackground.SetActive(true);
        mFriendSeparator.SetActive(false);
        this.DelayedAction(() =>
        {
            if (onComplete != null)
                onComplete();
        }, 0.5f);
    }
    
    /// <summary>
    /// Same layout as InitNotConnected, but with the add-friend button instead of connect. Facebook
    /// user details are preferred, then GameCenter, and both are read only when a SocialController
    /// instance exists.
    /// </summary>
    public void InitNoFriends(ScoreScreenModel.ScoreData score, System.Action onComplete)
    {
        UserDetail userDetails = null;
        if (SocialController.HasInstance())
        {
            userDetails = SocialController.GetUserDetail(SocialNetwork.Facebook);
            if (userDetails == null)
                userDetails = SocialController.GetUserDetail(SocialNetwork.GameCenter);
        }
        if (userDetails != null)
            mPlayerEntry.Init(userDetails.FirstName + " " + userDetails.LastName, GetHoHighScore(score.HoScore + score.HelperScore + score.TimeScore), 1, 0, userDetails);
        else
            mPlayerEntry.Init(GetGenericLocalizedPlayerName(), GetHoHighScore(score.HoScore + score.HelperScore + score.TimeScore), 1, 0);
        mAddFriend.gameObject.SetActive(true);
        SetupCash();
        mFacebookConnect.gameObject.SetActive(false);
        mBoltBackground.SetActive(true);
        mFriendSeparator.SetActive(false);
        this.DelayedAction(() =>
        {
            if (onComplete != null)
                onComplete();
        }, 0.5f);
    }
    
    /// <summary>
    /// Builds synthetic data: startingRank-1 friends scoring 900000 minus 10000 per index, then the
    /// player with 901000 - 10000*(targetRank-1). For example, targetRank 2 gives 891000, which
    /// falls between Friend0 (900000) and Friend1 (890000).
    /// </summary>
    Leaderboard_Highscore.LeaderboardData GetTestData(int startingRank, int targetRank)
    {
        var lb = new Leaderboard_Highscore.LeaderboardData();
        lb.CurrentRank = startingRank;
        lb.NewRank = targetRank;
        lb.Score = 901000 - 10000 * (targetRank - 1);

        var entries = new List<BelsaZa.LeaderboardEntry>();
        for (int i = 0; i < startingRank - 1; i++)
        {
            var friend = new BelsaZa.LeaderboardEntry("Friend" + i.ToString(), i, 900000 - 10000 * i, "Friend " + i.ToString());
            entries.Add(friend);
        }
        var player = new BelsaZa.LeaderboardEntry(GetGenericLocalizedPlayerName(), startingRank - 1, 901000 - 10000 * (targetRank - 1), GetGenericLocalizedPlayerName());
        entries.Add(player);

        lb.LeaderboardEntryArray = entries.ToArray();
        return lb;
    }
    
    

    /// <summary>
    /// Main path. It lays out entries according to the player's current rank, places the player row
    /// in its slot, then starts the rank-up animation. The popups open afterwards.
    /// </summary>
    public void InitFriends(ScoreScreenModel.ScoreData score, System.Action onComplete)
    {
        mAddFriend.gameObject.SetActive(true);
        SetupCash();
        mFacebookConnect.gameObject.SetActive(false);
        mBoltBackground.SetActive(false);

        leaderboardData = HiddenObjectSceneController.LeaderboardData;
        // Reset before any CreateEntry call, because CreateEntry fills it as entries are placed.
        leaderBoardFriends = new List<string>();
        //Create Helper from friend data, have to keep names ordered;
        helpers = TaldavexSingleton.Context.GetFriends ((string userId, UserDetail friendDetail, FriendData friendData) => new Helper(userId, friendDetail, friendData), new Helper.HelperComparer()).ToList();

        // Cleared so a target from an earlier call cannot trigger an animation. It stays null in
        // the empty-leaderboard branch, which completes without animating or opening popups.
        targetToBeat = null;
        CoreEngine.Social.UserDetail userDetail = GameContext.CurrentUserDetail;
        // With no entries, the player goes into slot 0 and no friend rows are created.
        if (leaderboardData.LeaderboardEntryArray == null || leaderboardData.LeaderboardEntryArray.Length == 0)
        {
            if(leaderboardData.LeaderboardEntryArray == null)
            {
                Debug.Log("LeaderboardEntryArray is null");
            }
            else if(leaderboardData.LeaderboardEntryArray.Length == 0)
            {
                Debug.Log("LeaderboardEntryArray is empty");
            }
            Debug.Log("No leaderboards entries. Place player first and create friend entries for invite.");
            
            UserDetail userDetails = SocialController.GetUserDetail(SocialNetwork.Facebook);
            if (userDetails == null)
                userDetails = SocialController.GetUserDetail(SocialNetwork.GameCenter);

            if (userDetails != null)
                mPlayerEntry.Init(userDetails.FirstName + " " + userDetails.LastName, GetHoHighScore(score.HoScore + score.HelperScore + score.TimeScore), 1, 0, userDetails);
            else
                mPlayerEntry.Init(GetGenericLocalizedPlayerName(), GetHoHighScore(score.HoScore + score.HelperScore + score.TimeScore), 1, 0);
            mPlayerEntry.rectTransform.anchoredPosition = mLeaderBoardPositions.First().anchoredPosition;
            
            this.DelayedAction(() =>
            {
                if (onComplete != null)
                    onComplete();
            }, 0.5f);
        }
        else
        {
            int position;
            // Ranks 1 to 5 fit in the fixed slots. Each existing entry takes its own slot except
            // the player's, and targetToBeat is the entry one place above the player. Example:
            // CurrentRank 3 with 5 entries fills slots 0, 1, 3 and 4, puts the player in slot 2,
            // and sets targetToBeat to the slot 1 entry.
            if (leaderboardData.CurrentRank > 0 && leaderboardData.CurrentRank < 6)
            {
                position = System.Convert.ToInt32(leaderboardData.CurrentRank - 1);
                for (int i = 0; i < Mathf.Min(leaderboardData.LeaderboardEntryArray.Length, 5); i++)
                {
                    if (position != i)
                    {
                        var e = CreateEntry(i, i);
                        if (position == i + 1)
                        {
                            targetToBeat = e;
                        }
                    }
                }
            }
            else
            {
                // Below fifth, or a rank of 0: the top three take slots 0 to 2, and the player
                // sits in slot 4.
                CreateEntry(0, 0);
                CreateEntry(1, 1);
                CreateEntry(2, 2);
                
                position = 4;
                
                if (leaderboardData.NewRank == leaderboardData.CurrentRank)
                {
                    // With no rank change, slot 3 shows the entry just above the player. Rank 9
                    // shows array index 7, which is rank 8.
                    this.targetToBeat = CreateEntry(System.Convert.ToInt32(leaderboardData.CurrentRank) - 2, 3);
                }
                else
	            {
                    // One row for each rank the player passes, down to rank 4 at most. Example:
                    // CurrentRank 10 and NewRank 6 give 4 rows from indices 8, 7, 6 and 5 at y 0,
                    // 80, 160 and 240, with targetToBeat on the first row (rank 9).
                    int linesToAdd = (int)leaderboardData.CurrentRank - Mathf.Max((int)leaderboardData.NewRank, 4);
                    long i = 0;
                    for (; i < linesToAdd; i++)
                    {
                        var entry = GameObject.Instantiate(mFriendPrefab) as LeaderboardFriendCtrl;
                        entry.rectTransform.SetParent(mLeaderBoardScrollGrid);
                        entry.rectTransform.localScale = Vector3.one;
                        entry.rectTransform.anchoredPosition = new Vector2(0, 80 * i);
                        entry.Init(leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - i - 2], i == 0 ? 3 : -1);
                        lastScrollListFriend = entry;
                        if (targetToBeat == null)
                            targetToBeat = entry;
                    }
                    // After the loop, i equals linesToAdd, so the 4-row example scrolls to -400.
                    scrollTarget = new Vector2(0, -80 * (i + 1));
                    // When the player stays below fourth, one more row is added above, for the
                    // rank just over the new rank (index 4, rank 5, in the example). The scroll
                    // target keeps the extra step.
                    if(leaderboardData.NewRank > 4)
                    {
                        var entry = GameObject.Instantiate(mFriendPrefab) as LeaderboardFriendCtrl;
                        entry.rectTransform.SetParent(mLeaderBoardScrollGrid);
                        entry.rectTransform.localScale = Vector3.one;
                        entry.rectTransform.anchoredPosition = new Vector2(0, 80 * (i+1));
                        entry.Init(leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - i - 2], -1);
                        lastScrollListFriend = entry;
                    }
                    else
                    {
                        // When the new rank is 4 or better, no extra row is added. Example:
                        // CurrentRank 10 and NewRank 2 give 6 rows and a target of -480.
                        scrollTarget = new Vector2(0, -80 * (i));
                    }
	            }
            }
            mPlayerEntry.rectTransform.anchoredPosition = mLeaderBoardPositions[position].anchoredPosition;

            long currentScore = leaderboardData.Score;
            // The displayed score is raised to the score stored at the player's current array
            // entry when that one is higher.
            if (leaderboardData.CurrentRank <= leaderboardData.LeaderboardEntryArray.Length && leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - 1].Score > currentScore)
                currentScore = leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - 1].Score;

            // The player row text is set only when the slot index does not exceed the number of
            // entries.
            if (position <= leaderboardData.LeaderboardEntryArray.Length)
                mPlayerEntry.Init(userDetail != null ? userDetail.FirstName + " " + userDetail.LastName : GetGenericLocalizedPlayerName(), currentScore, leaderboardData.CurrentRank, position, userDetail);
            // The animation hands off to the popup chain rather than completing directly.
            System.Action onAnimationComplete = () =>
            {
                OpenOvertakingUIPopup(onComplete);
            };
            DoLeaderboardAnim(onAnimationComplete);
        }
    }
    #endregion

    #region Animations

    /// <summary>
    /// Picks an animation only when the rank changed and a target exists. Below fifth, a new rank
    /// of 4 or worse uses the plain scroll and a top-three rank uses the complex scroll. Otherwise
    /// the top-five reorder runs. Each coroutine is started through DelayActionNextFrame.
    /// </summary>
    void DoLeaderboardAnim(System.Action onComplete)
    {
        if (leaderboardData.NewRank != leaderboardData.CurrentRank && targetToBeat != null)
        {
            if (leaderboardData.CurrentRank > 5)
            {
                Debug.Log("Player is lower than fifth place. New rank animation has to use the scroll list");
                if (leaderboardData.NewRank > 3)
                {
                    Debug.Log("Player's new rank is lower than third place. New rank animation does not involve top three.");
                    this.DelayActionNextFrame(() => StartCoroutine(SimpleScrollListAnim(onComplete)));
                }
                else
                {
                    Debug.Log("Player's new rank is in the top three. New rank animation has to involve the top three in the scroll list.");
                    this.DelayActionNextFrame(() => StartCoroutine(ComplexScrollListAnim(onComplete)));
                }
            }
            else
            {
                Debug.Log("Moving up from within the top five. Everyone is visible from the start and we just re-arrange the order.");
                this.DelayActionNextFrame(() => StartCoroutine(SimpleTopFiveAnim(onComplete)));
            }
        }
        else
        {
            Debug.Log("Current Rank : " + leaderboardData.CurrentRank);
            Debug.Log("New Rank : " + leaderboardData.NewRank);
            
            Debug.Log("Player didn't move up in rank. Complete instantly.");
            if (onComplete != null)
                onComplete();
        }
    }
    void OpenTOP3UIPopup(System.Action onComplete)
    {
        // Shows the top-three UI for a new rank of 3 or better, when the rank changed or there are
        // fewer entries than that rank. Example: rank 2 unchanged with a single entry still shows
        // it.
        if(leaderboardData.NewRank <= 3 && (leaderboardData.CurrentRank != leaderboardData.NewRank || leaderboardData.LeaderboardEntryArray.Count() < leaderboardData.NewRank ))
        {
            Leaderboard_Top3Presenter.LoadTop3UI(leaderboardData, onComplete).Done();
        }
        else
        {
            onComplete();
        }
    }
    void OpenOvertakingUIPopup(System.Action onComplete)
    {
        // The passing UI opens only on a rank change, and its completion continues to the
        // top-three check.
        if (leaderboardData.CurrentRank != leaderboardData.NewRank)
        {
            Leaderboard_PassingPresenter.LoadPassingUI(leaderboardData,() => {OpenTOP3UIPopup(onComplete); }).Done();
        }
        else
        {
            OpenTOP3UIPopup(onComplete);
        }
    }
    /// <summary>
    /// Waits 1 second, then the target's beaten animation, then scrolls the grid while the rank
    /// counts up. Scale-down starts tweenTime before the scroll ends. For a new rank of 4, the last
    /// row (the old rank 4) is relabelled 5 once the player has moved into the fourth slot.
    /// </summary>
    IEnumerator SimpleScrollListAnim(System.Action onComplete)
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(targetToBeat.PlayTargetBeatenAnim());

        mPlayerEntry.ScaleUp();

        DOTween.To(() => mLeaderBoardScrollGrid.anchoredPosition, x => mLeaderBoardScrollGrid.anchoredPosition = x, scrollTarget, mPlayerEntry.scrollTime);
        mPlayerEntry.TweenRank(leaderboardData.CurrentRank, leaderboardData.NewRank);
        if (leaderboardData.NewRank == 4)
            mPlayerEntry.MoveToFourth();

        yield return new WaitForSeconds(mPlayerEntry.scrollTime - mPlayerEntry.tweenTime);
        mPlayerEntry.ScaleDown();

        yield return new WaitForSeconds(mPlayerEntry.tweenTime);
        if (leaderboardData.NewRank == 4)
        {
            lastScrollListFriend.mRank.text = (leaderboardData.NewRank + 1).ToString();
        }
        if (onComplete != null)
            onComplete();
    }
    
    /// <summary>
    /// The new rank is in the top three, so the top-three entries from NewRank-1 to slot 2 must
    /// slide down with the list. Example: NewRank 2 collects the entries in slots 1 and 2.
    /// </summary>
    IEnumerator ComplexScrollListAnim(System.Action onComplete)
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(targetToBeat.PlayTargetBeatenAnim());
        mPlayerEntry.ScaleUp();

        bool _catch = true;
        bool _release = true;
        var entries = new List<Transform>();
        for (int i = (int)leaderboardData.NewRank - 1; i < 3; i++)
        {
            entries.Add(mLeaderBoardPositions[i].GetChild(0));
        }
        Debug.Log(entries.Count);
            DOTween.To(() => mLeaderBoardScrollGrid.anchoredPosition, x => mLeaderBoardScrollGrid.anchoredPosition = x, scrollTarget, mPlayerEntry.scrollTime)
            .OnUpdate(delegate
            {
                // Once the grid is within 90 units of its target, and only once, the mask is
                // resized. The collected entries are then moved into the scroll grid and stacked
                // above lastScrollListFriend at 80*(Count-i): +160 for slot 1 and +80 for slot 2
                // in the example.
                if (_catch)
                {
                    if (mLeaderBoardScrollGrid.anchoredPosition.y <= scrollTarget.y + 90)
                    {
                        _catch = false;
                        mScrollMask.sizeDelta = new Vector2(mScrollMask.sizeDelta.x, mScrollMaskTargetHeight);
                        for (int i = 0; i < entries.Count; i++)
                        {
                            entries[i].SetParent(mLeaderBoardScrollGrid.transform);
                            entries[i].GetComponent<RectTransform>().anchoredPosition = lastScrollListFriend.GetComponent<RectTransform>().anchoredPosition + Vector2.up * 80 * (entries.Count - i);
                        }
                    }
                }
                if(_release)
                {
                    // Within 10 units of the target, all but the last collected entry are
                    // reparented into the slot one below their old one: the slot 1 entry goes to
                    // slot 2 when Count is 2. The last one stays in the scroll grid.
                    if (mLeaderBoardScrollGrid.anchoredPosition.y <= scrollTarget.y + 10)
                    {
                        _release =false;
                        for (int i = 0; i < entries.Count - 1; i++)
                        {
                            entries[i].SetParent(mLeaderBoardPositions[4 - entries.Count + i]);
                            entries[i].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                        }
                    }
                }
            })
        ;


        if (leaderboardData.NewRank == 1)
            mPlayerEntry.MoveToFirst();
        else if (leaderboardData.NewRank == 2)
            mPlayerEntry.MoveToSecond();
        else if (leaderboardData.NewRank == 3)
            mPlayerEntry.MoveToThird();
        else if (leaderboardData.NewRank == 4)
            mPlayerEntry.MoveToFourth();

        mPlayerEntry.TweenRank(leaderboardData.CurrentRank, leaderboardData.NewRank);

        yield return new WaitForSeconds(mPlayerEntry.scrollTime - mPlayerEntry.tweenTime);
        mPlayerEntry.ScaleDown();

        yield return new WaitForSeconds(mPlayerEntry.tweenTime);
        // Relabels the collected entries as ranks 5-Count+i. In the example, the old ranks 2 and 3
        // become 3 and 4, and the last scroll row becomes 5. The medal swaps assume each entry
        // drops exactly one place.
        for (int i = 0; i < entries.Count; i++)
        {
            var entry = entries[i].GetComponent<LeaderboardFriendCtrl>();
            int newRank = 5 - entries.Count + i;
            entry.mRank.text = newRank.ToString();
            if (newRank == 2)
            {
                entry.mGold.SetActive(false);
                entry.mSilver.SetActive(true);
            }
            else if (newRank == 3)
            {
                entry.mSilver.SetActive(false);
                entry.mBronze.SetActive(true);
            }
            else if (newRank >= 4)
            {
                entry.mBronze.SetActive(false);
                entry.mDefault.SetActive(true);
            }
        }
        lastScrollListFriend.mRank.text = "5";

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Everything is already visible, so each entry from the new slot down to just above the old
    /// slot slides to the next slot's world position. Example: CurrentRank 4 and NewRank 2 move
    /// slots 1 and 2 toward slots 2 and 3, with ranks 3 and 4.
    /// </summary>
    IEnumerator SimpleTopFiveAnim(System.Action onComplete)
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(targetToBeat.PlayTargetBeatenAnim());
        mPlayerEntry.ScaleUp();

        if (leaderboardData.NewRank == 1)
            mPlayerEntry.MoveToFirst();
        else if (leaderboardData.NewRank == 2)
            mPlayerEntry.MoveToSecond();
        else if (leaderboardData.NewRank == 3)
            mPlayerEntry.MoveToThird();
        else if (leaderboardData.NewRank == 4)
            mPlayerEntry.MoveToFourth();

        mPlayerEntry.TweenRank(leaderboardData.CurrentRank, leaderboardData.NewRank);

        for (var i = leaderboardData.NewRank - 1; i < leaderboardData.CurrentRank - 1; i++)
        {
            TweenEntry(mLeaderBoardPositions[i].GetChild(0), i + 2, mLeaderBoardPositions[i + 1].position);
        }
        
        yield return new WaitForSeconds(mPlayerEntry.scrollTime - mPlayerEntry.tweenTime);
        mPlayerEntry.ScaleDown();

        yield return new WaitForSeconds(mPlayerEntry.tweenTime);
        if (onComplete != null)
            onComplete();
    }

    #endregion

    #region Facebook Invite implementation

    public void OnPlayFacebookClicked()
    {
        // Disabled until the connect popup closes or the login callback finds no Facebook login.
        if (mFacebookCanClick)
        {
            mFacebookCanClick = false;
            GUILoaderUtils.LoadFacebookConnect(() => { mFacebookCanClick = true; }, FacebookLoginCallback);
        }
    }

    void FacebookLoginCallback(SocialResult r)
    {
        TaldavexSingleton.Context.Logger.Silly("Entering FacebookLoginCallback");
        // A login with no error resets the game data and navigation, including the current case.
        if (string.IsNullOrEmpty(r.Error))
        {
            GameData.Instance.Reset();
            NavigationController.Reset();
            NavigationController.CurrentCase = null;
        }
        if (!FB.IsLoggedIn)
        {
            mFacebookCanClick = true;
        }
    }

    /// <summary>
    /// Controller Methods
    /// </summary>
    public void ShowInviteFriend()
    {
        // Closes the BreakDownManager first. The flag stays set until the popup closes or the
        // connection callback runs.
        if (mIsFacebookPopupOpened == false)
        {
            BreakDownManager.Instance.Close();
            mIsFacebookPopupOpened = true;
            DexterUtils.GUILoaderUtils.LoadInviteFriend(OnFacebookPopupClosed, OnFacebookConnexion);
        }
    }

    void OnFacebookPopupClosed()
    {
        mIsFacebookPopupOpened = false;
    }

    /// <summary>
    /// Clears the open flag, and on a Facebook login subscribes ReloadScene to the
    /// user-reset-canceled event.
    /// </summary>
    void OnFacebookConnexion(SocialResult result)
    {
        OnFacebookPopupClosed();
        if (FB.IsLoggedIn)
        {
            TaldavexSingleton.Context.OnUserResetCanceled += ReloadScene;
        }
    }

    private void ReloadScene()
    {
        // Unsubscribes itself, so each subscription handles the event once.
        TaldavexSingleton.Context.OnUserResetCanceled -= ReloadScene;
    }
    #endregion

    #region Util Functions

    /// <summary>
    /// Tweens the world position over scrollTime, then after a further tweenTime sets the rank
    /// label and moves the medal down one tier. Null entries and entries without a
    /// LeaderboardFriendCtrl are left alone.
    /// </summary>
    void TweenEntry(Transform entry, long newRank, Vector3 targetPos)
    {
        if (entry != null)
        {
            DOTween.To(() => entry.position, x => entry.position = x, targetPos, mPlayerEntry.scrollTime).OnComplete(delegate
            {
                this.DelayedAction(() =>
                    {
                        var ctrl = entry.GetComponent<LeaderboardFriendCtrl>();
                        if (ctrl != null)
                        {
                            ctrl.mRank.text = newRank.ToString();
                            if (newRank == 2)
                            {
                                ctrl.mGold.SetActive(false);
                                ctrl.mSilver.SetActive(true);
                            }
                            else if (newRank == 3)
                            {
                                ctrl.mSilver.SetActive(false);
                                ctrl.mBronze.SetActive(true);
                            }
                            else if (newRank >= 4)
                            {
                                ctrl.mBronze.SetActive(false);
                                ctrl.mDefault.SetActive(true);
                            }
                        }
                    }, mPlayerEntry.tweenTime
                );
            });
        }
    }

    LeaderboardFriendCtrl CreateEntry(int GlobalPosition, int VisualPosition)
    {
        // The branch depends on the visual slot index, while the data comes from GlobalPosition. A
        // real entry records the first word of its FacebookName and is returned.
        if (leaderboardData.LeaderboardEntryArray.Length > VisualPosition)
        {
            leaderBoardFriends.Add(leaderboardData.LeaderboardEntryArray[GlobalPosition].FacebookName.Split(' ').First());
            var entry = GameObject.Instantiate(mFriendPrefab) as LeaderboardFriendCtrl;
            entry.rectTransform.SetParent(mLeaderBoardPositions[VisualPosition]);
            entry.rectTransform.localScale = Vector3.one;
            entry.rectTransform.anchoredPosition = Vector3.zero;
            entry.Init(leaderboardData.LeaderboardEntryArray[GlobalPosition], VisualPosition);
            return entry;
        }
        else
        {
            Helper helper = null;
            // Takes helpers from the head of the list, discarding those whose name is already
            // shown, until one is usable or the list is empty. Each call consumes helpers.
            while (helper == null && helpers.Count > 0)
            {
                helper = helpers.FirstOrDefault();
                helpers.Remove(helper);
                if (helper != null && leaderBoardFriends.Contains(helper.Name))
                {
                    helper = null;
                }
            }
            if (helper != null)
            {
                var entryObj = GameObject.Instantiate(mFriendPrefab) as LeaderboardFriendCtrl;
                entryObj.rectTransform.SetParent(mLeaderBoardPositions[VisualPosition]);
                entryObj.rectTransform.localScale = Vector3.one;
                entryObj.rectTransform.anchoredPosition = Vector3.zero;
                // The helper placeholder fills the slot, but this path returns null, so it cannot
                // become targetToBeat.
                entryObj.Init(helper.Name, VisualPosition, helper.UserDetail);
            }
        }
        return null;
    }

    string GetGenericLocalizedPlayerName()
    {
        return LocalizationManager.GetLocal("GUI_SCORESCREEN_PLAYER");
    }

    /// <summary>
    /// Returns the larger of the stored high score for the current task and the given score.
    /// Example: stored 50000 against 42000 gives 50000.
    /// </summary>
    long GetHoHighScore(long currentScore)
    {
        var userData = TaldavexSingleton.Context.CurrentUser.Value;
        string taskName = NavigationController.CurrentTaskData.TaskName;
        HiddenObjectData objData = userData.GetHiddenObjectData(taskName);
        if (objData.HighScore.Get() > currentScore)
        {
            return objData.HighScore.Get();
        }
        return currentScore;
    }

    void SetupCash()
    {
        // The coin reward dock shows only if no invite has been sent today and the cash tutorial
        // step is learned. The label shows "+" and the configured invite cash gain.
        mSocialCoinsDock.SetActive(!FriendAppInviteModel.HasAlreadyInvitedToday() && FTUEUtils.FTUEData.ResourceCashLearned.Get());
        if (mSocialCoinsGain != null)
            mSocialCoinsGain.text = "+" + SwrveConfig.Get<SocialConfig>().CashGain_InviteFriend.ToString();
    }

    #endregion
}
