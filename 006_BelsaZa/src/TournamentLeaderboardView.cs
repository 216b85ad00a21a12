/*
 * Builds and animates the friends leaderboard on the score screen. InitNotConnected and
 * InitNoFriends only fill the player row at rank 1 and call back after half a second. InitFriends
 * lays out the five fixed slots and, for players starting below fifth, a scroll list of the ranks
 * in between. DoLeaderboardAnim then picks one of three coroutines, after which the passing popup
 * (if the rank changed) and the top-three popup are chained before the caller's callback runs.
 * leaderboardData, helpers, leaderBoardFriends, scrollTarget and lastScrollListFriend are set by
 * InitFriends and read by the animations, so InitFriends must run before them.
 */
using System.Collections.Generic;
using CoreEngine.Loader;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using CoreEngine.Social;
using System.Linq;
using System;
using CoreEngine.UI;
using CoreEngine.Modal;
using CoreEngine.Popup;
using System.Collections;
using BelsaZa;
using SaveData;
using TaldavexDexterApi;
using dexter.settings;
using CoreEngine;

public class TournamentLeaderboardView : MonoBehaviour
{
    /// <summary>
    /// Friend rows created in the fixed slots; CreateEntry can return null and callers add it
    /// anyway, so readers must skip null items.
    /// </summary>
    private List<LeaderboardFriendCtrl> mEntries = new List<LeaderboardFriendCtrl>();

    [SerializeField]
    private GameObject mBoltBackground = null;
    [SerializeField]
    private LeaderboardPlayerCtrl mPlayerEntry = null;

    [SerializeField]
    private LeaderboardFriendCtrl mFriendPrefab = null;

    /// <summary>
    /// Anchors of the fixed top slots, indexed by zero-based visual position; the code reaches
    /// index 4, so five slots are expected.
    /// </summary>
    [SerializeField]
    private RectTransform[] mLeaderBoardPositions = null;

    /// <summary>
    /// Parent of the rows between fifth place and the player's old rank; its anchoredPosition is
    /// tweened to scrollTarget.
    /// </summary>
    [SerializeField]
    private RectTransform mLeaderBoardScrollGrid = null;

    [SerializeField]
    private Button mFacebookConnect = null;

    [SerializeField]
    private Button mAddFriend = null;


    [SerializeField]
    private float mEntryHeight = 0;

    [SerializeField]
    private RectTransform mScrollMask = null;

    /// <summary>
    /// Height given to mScrollMask once ComplexScrollListAnim pulls the top-three rows into the
    /// scroll grid.
    /// </summary>
    [SerializeField]
    private float mScrollMaskTargetHeight = 0;


    [SerializeField]
    private GameObject mFriendSeparator = null;

    [SerializeField]
    private GameObject mSocialCoinsDock = null;

    /// <summary>
    /// Grid position the scroll animations tween to, computed in InitFriends from the number of
    /// scroll rows.
    /// </summary>
    private Vector2 scrollTarget;

    Leaderboard_Highscore.LeaderboardData leaderboardData;

    /// <summary>
    /// Fallback friends, sorted by HelperComparer, used by CreateEntry when the leaderboard has no
    /// entry for a slot; entries are removed as they are tried.
    /// </summary>
    private List<Helper> helpers;
    /// <summary>
    /// The last row instantiated into the scroll grid, i.e. the one highest up; the complex
    /// animation stacks the top-three rows above it, and both scroll animations relabel it as rank
    /// 5.
    /// </summary>
    private LeaderboardFriendCtrl lastScrollListFriend;
    /// <summary>
    /// First words of the names already shown, so that helper fallbacks do not repeat a leaderboard
    /// friend.
    /// </summary>
    private List<string> leaderBoardFriends;

    public List<Graphic> GetLeaderboardGraphicsForFade()
    {
        // 200 is only an initial capacity; the list grows as needed.
        List<Graphic> list = new List<Graphic>(200);
        foreach(var entry in mEntries)
        {
            if (entry != null)
                list.AddRange(entry.GetGraphicsForFade());
        }
        return list;
    }

    public void InitNotConnected(ScoreScreenModel.ScoreData score, Action onComplete)
    {
        // The displayed score is the sum of the hidden-object, helper and time scores, always at
        // rank 1 with no user detail.
        mPlayerEntry.Init(GetGenericLocalizedPlayerName(), score.HoScore + score.HelperScore + score.TimeScore, 1, 0, null);
        mAddFriend.gameObject.SetActive(false);

        // The social-coins dock is shown only while no app invite has been sent today.
        mSocialCoinsDock.SetActive(FriendAppInviteModel.HasAlreadyInvitedToday() == false);
        mFacebookConnect.gameObject.SetActive(true);

        mBoltBackground.SetActive(true);

        if (mFriendSeparator != null)
        {
            mFriendSeparator.SetActive(false);
        }

        // The callback is delayed by 0.5 seconds; a null callback is skipped.
        this.DelayedAction(() => 
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }, 0.5f);
    }

    public void InitNoFriends(long score, Action onComplete)
    {
        // Name lookup tries Facebook first, then Game Center, and falls back to the localized
        // generic name when no social controller exists or neither network returns details.
        UserDetail userDetail = null;
        if(SocialController.HasInstance())
        {
            userDetail = SocialController.GetUserDetail(SocialNetwork.Facebook);
            if(userDetail == null)
            {
                userDetail = SocialController.GetUserDetail(SocialNetwork.GameCenter);
            }
        }

        if(userDetail != null)
        {
            mPlayerEntry.Init(userDetail.FirstName + " " + userDetail.LastName, score, 1, 0, userDetail);
        }
        else
        {
            mPlayerEntry.Init(GetGenericLocalizedPlayerName(), score, 1, 0, null);
        }

        mBoltBackground.SetActive(true);

        this.DelayedAction(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }, 0.5f);
    }

    //TESTFUNCTION
    private Leaderboard_Highscore.LeaderboardData GetTestData(int startingRank, int targetRank)
    {
        // Example with startingRank 5 and targetRank 2: Score is 901000 - 10000 = 891000, four
        // friends get 900000, 890000, 880000 and 870000 at indices 0 to 3, and the player sits at
        // index 4 with 891000.
        Leaderboard_Highscore.LeaderboardData data = new Leaderboard_Highscore.LeaderboardData();

        data.CurrentRank = startingRank;
        data.NewRank = targetRank;
        data.Score = 901000 - 10000 * (targetRank - 1);

        List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

        for(int i = 0; i < startingRank - 1; i++)
        {
            LeaderboardEntry friend = new LeaderboardEntry("Friend" + i.ToString(), i, 900000 - 10000 * i, "Friend " + i.ToString());
            entries.Add(friend);
        }
        LeaderboardEntry entry = new LeaderboardEntry(GetGenericLocalizedPlayerName(), startingRank - 1, 901000 - 10000 * (targetRank - 1), GetGenericLocalizedPlayerName());
        entries.Add(entry);
        data.LeaderboardEntryArray = entries.ToArray();

        return data;
    }

    public void InitFriends(long score, Action onComplete, Leaderboard_Highscore.LeaderboardData data)
    {
        mBoltBackground.SetActive(false);

        leaderboardData = data;
        leaderBoardFriends = new List<string>();

        // Rebuilt on every call, so fallback friends consumed by an earlier layout become
        // available again.
        helpers = TaldavexSingleton.Context.GetFriends((userId, userDetail, friendData) => new Helper(userId, userDetail, friendData), new Helper.HelperComparer()).ToList();

        UserDetail userDetail = GameContext.CurrentUserDetail;
        //No friends
        if (leaderboardData.LeaderboardEntryArray == null || leaderboardData.LeaderboardEntryArray.Length == 0)
        {
            if (leaderboardData.LeaderboardEntryArray == null)
            {
                Debug.Log("LeaderboardEntryArray is null");
            }
            else if (leaderboardData.LeaderboardEntryArray.Length == 0)
            {
                Debug.Log("LeaderboardEntryArray is empty");
            }
            Debug.Log("No leaderboards entries. Place player first and create friend entries for invite.");

            //this shouldn't actually work, since there are no friends. But it will set everything up. The game should not allow a player to get here.
            UserDetail facebook = SocialController.GetUserDetail(SocialNetwork.Facebook);
            if(facebook == null)
            {
                facebook = SocialController.GetUserDetail(SocialNetwork.GameCenter);
            }

            if (facebook != null)
            {
                mPlayerEntry.Init(facebook.FirstName + " " + facebook.LastName, score, 1, 0, facebook);
            }
            else
            {
                mPlayerEntry.Init(GetGenericLocalizedPlayerName(), score, 1, 0, null);
            }

            mPlayerEntry.rectTransform.anchoredPosition = mLeaderBoardPositions[0].anchoredPosition;

            this.DelayedAction(() =>
            {
                if(onComplete != null)
                {
                    onComplete();
                }
            }, 0.5f);
        }
        else
        {
            int pos;

            // Starting rank 1 to 5: every top slot except the player's own gets a friend, up to
            // the entry count. For example, CurrentRank 3 with five entries gives pos 2 and rows
            // in slots 0, 1, 3 and 4.
            if (leaderboardData.CurrentRank > 0 && leaderboardData.CurrentRank < 6)
            {
                pos = Convert.ToInt32(leaderboardData.CurrentRank - 1);
                for (int i = 0; i < Mathf.Min(leaderboardData.LeaderboardEntryArray.Length, 5); i++)
                {
                    if (pos != i)
                    {
                        mEntries.Add(CreateEntry(i, i));
                    }
                }
                // Null rows from CreateEntry still count, so this is reached only when the loop
                // added nothing, e.g. a one-entry array with the player starting first.
                if (mEntries.Count == 0)
                {
                    mBoltBackground.SetActive(true);
                }
            }                   
            else
            {
                //Create 1st 2nd 3rd
                mEntries.Add(CreateEntry(0, 0));
                mEntries.Add(CreateEntry(1, 1));
                mEntries.Add(CreateEntry(2, 2));
                pos = 4;
                if (leaderboardData.NewRank != leaderboardData.CurrentRank)
                {
                    // Scroll rows span the ranks between the old rank and the new rank, stopping
                    // at fourth. Example: CurrentRank 10 and NewRank 6 give 10 - 6 = 4 rows;
                    // NewRank 3 gives 10 - 4 = 6 rows.
                    int entriesToCreate = (int)leaderboardData.CurrentRank - Mathf.Max((int)leaderboardData.NewRank, 4);

                    long j = 0;
                    for (; j < entriesToCreate; j++)
                    {
                        LeaderboardFriendCtrl scrollListFriend = UnityEngine.Object.Instantiate<LeaderboardFriendCtrl>(mFriendPrefab);
                        scrollListFriend.rectTransform.SetParent(mLeaderBoardScrollGrid);
                        scrollListFriend.rectTransform.localScale = Vector3.one;
                        // Rows are stacked upward 80 units apart. Row j shows array index
                        // CurrentRank - j - 2, so for CurrentRank 10 the rows show indices 8, 7, 6
                        // and 5. The first row is given 3 and the others -1.
                        scrollListFriend.rectTransform.anchoredPosition = new Vector2(0, 80 * j);
                        scrollListFriend.Init(leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - j - 2], j == 0 ? 3 : -1);
                        lastScrollListFriend = scrollListFriend;
                    }

                    // After the loop j equals the row count, so four rows give -400 here.
                    scrollTarget = new Vector2(0, -80 * (j + 1));
                    if (leaderboardData.NewRank > 4)
                    {
                        // For a new rank below fourth, one extra row is placed above the others.
                        // With j already advanced it shows index CurrentRank - j - 2, which is 4
                        // (rank 5) in the CurrentRank 10, NewRank 6 example.
                        LeaderboardFriendCtrl scrollListFriend = UnityEngine.Object.Instantiate<LeaderboardFriendCtrl>(mFriendPrefab);
                        scrollListFriend.rectTransform.SetParent(mLeaderBoardScrollGrid);
                        scrollListFriend.rectTransform.localScale = Vector3.one;
                        scrollListFriend.rectTransform.anchoredPosition = new Vector2(0, 80 * (j + 1));
                        scrollListFriend.Init(leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - j - 2], -1);
                        lastScrollListFriend = scrollListFriend;
                    }
                    else
                    {
                        // For a new rank of fourth or better, the target is one row less; six rows
                        // give -480. The last row then always shows index 3, the friend who was
                        // fourth.
                        scrollTarget = new Vector2(0, -80 * j);
                    }
                }
                else
                {
                    // Rank unchanged below fifth: the friend one rank above the player (index
                    // NewRank - 2) goes in the fourth slot, directly above the player. For NewRank
                    // 8 that is index 6, rank 7.
                    mEntries.Add(CreateEntry((int)(leaderboardData.NewRank - 2), pos - 1));
                }
            }

            mPlayerEntry.rectTransform.anchoredPosition = mLeaderBoardPositions[pos].anchoredPosition;
            // The shown score is the larger of the reported score and the score stored at the
            // player's current-rank index, when that index exists.
            long scoreMax = leaderboardData.Score;
            if (leaderboardData.CurrentRank <= leaderboardData.LeaderboardEntryArray.Length)
            {
                if (leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - 1].Score > scoreMax)
                {
                    scoreMax = leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - 1].Score;
                }
            }

            // When pos exceeds the entry count the player row is not initialized here.
            if (pos <= leaderboardData.LeaderboardEntryArray.Length)
            {
                mPlayerEntry.Init(userDetail != null ? userDetail.FirstName + " " + userDetail.LastName : GetGenericLocalizedPlayerName(), scoreMax, leaderboardData.CurrentRank, pos, userDetail);
            }            

            // After the rank animation, the overtaking popup opens first, then the top-three
            // popup, then the caller's callback.
            Action onCompleteOverTaking = () =>
            {
                this.OpenOvertakingUIPopup(onComplete);
            };

            this.DoLeaderboardAnim(onCompleteOverTaking);
        }
    }

    private void DoLeaderboardAnim(Action onComplete)
    {
        // Three animation paths: from below fifth to fourth or lower, from below fifth into the
        // top three, and from within the top five. Each coroutine is started through
        // DelayActionNextFrame.
        if (leaderboardData.NewRank != leaderboardData.CurrentRank)
        {
            if(leaderboardData.CurrentRank > 5)
            {
                Debug.Log("Player is lower than fifth place. New rank animation has to use the scroll list");

                if(leaderboardData.NewRank > 3)
                {
                    Debug.Log("Player's new rank is lower than third place. New rank animation does not involve top three.");
                    this.DelayActionNextFrame(() =>
                    {
                        StartCoroutine(SimpleScrollListAnim(onComplete));
                    });
                }
                else
                {
                    Debug.Log("Player's new rank is in the top three. New rank animation has to involve the top three in the scroll list.");
                    this.DelayActionNextFrame(() =>
                    {
                        StartCoroutine(ComplexScrollListAnim(onComplete));
                    });
                }
            }
            else
            {
                Debug.Log("Moving up from within the top five. Everyone is visible from the start and we just re-arrange the order.");
                this.DelayActionNextFrame(() =>
                {
                    StartCoroutine(SimpleTopFiveAnim(onComplete));
                });
            }
        }
        else
        {
            Debug.Log("Current Rank : " + leaderboardData.CurrentRank);
            Debug.Log("New Rank : " + leaderboardData.NewRank);
            Debug.Log("Player didn't move up in rank. Complete instantly.");
            // With no rank change the callback runs at once; from InitFriends this goes straight
            // to the popup chain.
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    private void OpenTOP3UIPopup(Action onComplete)
    {
        if(leaderboardData.NewRank <= 3)
        {
            // The top-three popup opens for a new rank of 1 to 3 only if the rank changed or the
            // array holds fewer entries than the new rank. Every other case calls onComplete
            // directly.
            if(leaderboardData.CurrentRank != leaderboardData.NewRank || leaderboardData.LeaderboardEntryArray.Count<LeaderboardEntry>() < leaderboardData.NewRank)
            {
                Leaderboard_Top3Presenter.LoadTop3UI(leaderboardData, onComplete).Done();
            }
            else
            {
                onComplete();
            }
        }
        else
        {
            onComplete();
        }
    }

    private void OpenOvertakingUIPopup(Action onComplete)
    {
        if (leaderboardData.CurrentRank != leaderboardData.NewRank)
        {
            // The top-three check runs only after the passing popup reports completion.
            Leaderboard_PassingPresenter.LoadPassingUI(leaderboardData, () =>
            {
                OpenTOP3UIPopup(onComplete);
            }).Done();
        }
        else
        {
            OpenTOP3UIPopup(onComplete);
        }
    }

    private IEnumerator SimpleScrollListAnim(Action onComplete)
    {
        // Grid scroll, rank counter and player scale run together. The scale-down starts tweenTime
        // before the scroll ends, so the total wait after the first second is scrollTime.
        yield return new WaitForSeconds(1f);

        mPlayerEntry.ScaleUp();
        DOTween.To(
            () => (Vector2Wrapper)mLeaderBoardScrollGrid.anchoredPosition,
            (Vector2Wrapper x) => { mLeaderBoardScrollGrid.anchoredPosition = (Vector2)x; },
            scrollTarget,
            mPlayerEntry.scrollTime
                );
        mPlayerEntry.TweenRank(leaderboardData.CurrentRank, leaderboardData.NewRank);
        if(leaderboardData.NewRank == 4)
        {
            mPlayerEntry.MoveToFourth();
        }
        yield return new WaitForSeconds(mPlayerEntry.scrollTime - mPlayerEntry.tweenTime);
        mPlayerEntry.ScaleDown();

        yield return new WaitForSeconds(mPlayerEntry.tweenTime);

        if (leaderboardData.NewRank == 4)
        {
            // For a new rank of 4 the last scroll row holds the friend who was fourth, now pushed
            // to fifth.
            lastScrollListFriend.mRank.text = (leaderboardData.NewRank + 1).ToString();
        }

        if(onComplete != null)
        {
            onComplete();
        }
    }

    private IEnumerator ComplexScrollListAnim(Action onComplete)
    {
        //Wait a bit for the old UI to be faded.
        yield return new WaitForSeconds(1f);

        mPlayerEntry.ScaleUp();
        bool _catch = true;
        bool _release = true;
        List<Transform> entries = new List<Transform>();
        // Collects the top-slot rows the player passes, from the new slot through slot 2. For
        // example, NewRank 2 gives the rows in slots 1 and 2, so entries holds two rows.
        for (int i = (int)leaderboardData.NewRank - 1; i <= 2; i++)
        {
            entries.Add(mLeaderBoardPositions[i].GetChild(0));
        }
        Debug.Log(entries.Count);

        DOTween.To(
            () => (Vector2Wrapper)mLeaderBoardScrollGrid.anchoredPosition,
            (Vector2Wrapper x) => { mLeaderBoardScrollGrid.anchoredPosition = (Vector2)x; },
            scrollTarget,
            mPlayerEntry.scrollTime
                ).OnUpdate(() =>
                {
                    if (_catch)
                    {
                        // Within 90 units of the target the mask is resized and the passed rows
                        // move into the scroll grid. They are stacked 80 apart above
                        // lastScrollListFriend, the first entry highest; with two entries they
                        // land at +160 and +80.
                        if (mLeaderBoardScrollGrid.anchoredPosition.y <= scrollTarget.y + 90)
                        {
                            _catch = false;
                            mScrollMask.sizeDelta = new Vector2(mScrollMask.sizeDelta.x, mScrollMaskTargetHeight);
                            for (int i = 0; i < entries.Count; i++)
                            {
                                entries[i].SetParent(mLeaderBoardScrollGrid.transform);
                                entries[i].GetComponent<RectTransform>().anchoredPosition = lastScrollListFriend.GetComponent<RectTransform>().anchoredPosition + (Vector2.up * 80) * (entries.Count - i);
                            }
                        }
                    }
                    if (_release)
                    {
                        // Within 10 units of the target all rows except the last go back to top
                        // slots 4 - Count + i. In the two-entry example entry 0 goes to slot 2,
                        // and entry 1 stays in the grid as fourth.
                        if (mLeaderBoardScrollGrid.anchoredPosition.y <= scrollTarget.y + 10)
                        {
                            _release = false;
                            for (int i = 0; i < entries.Count - 1; i++)
                            {
                                //Release
                                entries[i].SetParent(mLeaderBoardPositions[4 - entries.Count + i]);
                                entries[i].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                            }
                        }
                    }
                });
        if (leaderboardData.NewRank == 1)
        {
            mPlayerEntry.MoveToFirst();
        }
        else if (leaderboardData.NewRank == 2)
        {
            mPlayerEntry.MoveToSecond();
        }
        else if (leaderboardData.NewRank == 3)
        {
            mPlayerEntry.MoveToThird();
        }
        else if (leaderboardData.NewRank == 4)
        {
            mPlayerEntry.MoveToFourth();
        }

        mPlayerEntry.TweenRank(leaderboardData.CurrentRank, leaderboardData.NewRank);

        yield return new WaitForSeconds(mPlayerEntry.scrollTime - mPlayerEntry.tweenTime);
        mPlayerEntry.ScaleDown();

        yield return new WaitForSeconds(mPlayerEntry.tweenTime);

        // Rows are relabelled 5 - Count + i, so two entries become ranks 3 and 4. Each medal
        // branch only turns off the tier directly above, since a passed row drops exactly one
        // place.
        for (int i = 0; i < entries.Count; i++)
        {
            LeaderboardFriendCtrl entry = entries[i].GetComponent<LeaderboardFriendCtrl>();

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
        // lastScrollListFriend held the friend who was fourth, who ends up fifth.
        lastScrollListFriend.mRank.text = "5";
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private IEnumerator SimpleTopFiveAnim(Action onComplete)
    {
        //Wait a bit for the old UI to be faded.
        yield return new WaitForSeconds(1f);

        mPlayerEntry.ScaleUp();
        if (leaderboardData.NewRank == 1)
        {
            mPlayerEntry.MoveToFirst();
        }
        else if (leaderboardData.NewRank == 2)
        {
            mPlayerEntry.MoveToSecond();
        }
        else if (leaderboardData.NewRank == 3)
        {
            mPlayerEntry.MoveToThird();
        }
        else if (leaderboardData.NewRank == 4)
        {
            mPlayerEntry.MoveToFourth();
        }

        mPlayerEntry.TweenRank(leaderboardData.CurrentRank, leaderboardData.NewRank);


        // Each friend between the new slot and the player's old slot moves down one slot and takes
        // rank slot + 2. Example: CurrentRank 4 and NewRank 2 move the slot 1 row to slot 2 as
        // rank 3, and the slot 2 row to slot 3 as rank 4.
        for (long slot = leaderboardData.NewRank - 1; slot < leaderboardData.CurrentRank - 1; slot += 1L)
        {
            int rank = (int)(slot + 2);
            // The player row is positioned over its slot rather than parented to it, so child 0 of
            // a slot is the friend row.
            TweenEntry(mLeaderBoardPositions[slot].GetChild(0), rank, mLeaderBoardPositions[slot + 1].position);
        }

        yield return new WaitForSeconds(mPlayerEntry.scrollTime - mPlayerEntry.tweenTime);
        mPlayerEntry.ScaleDown();

        yield return new WaitForSeconds(mPlayerEntry.tweenTime);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void TweenEntry(Transform entry, long newRank, Vector3 targetPos)
    {
        if (entry != null)
        {
            // The world position tweens over scrollTime; the rank text and medal are updated
            // tweenTime after the move completes.
            DOTween.To(
                () => (Vector3Wrapper)entry.position,
                (Vector3Wrapper x) => { entry.position = (Vector3)x; },
                targetPos,
                mPlayerEntry.scrollTime
                    ).OnComplete(() =>
                        {
                            this.DelayedAction(() =>
                            {
                                LeaderboardFriendCtrl friendCtrl = entry.GetComponent<LeaderboardFriendCtrl>();
                                if (friendCtrl != null)
                                {
                                    friendCtrl.mRank.text = newRank.ToString();

                                    // Same one-tier medal swap as in ComplexScrollListAnim: the
                                    // row is assumed to have held the tier directly above its new
                                    // rank.
                                    if (newRank == 2)
                                    {
                                        friendCtrl.mGold.SetActive(false);
                                        friendCtrl.mSilver.SetActive(true);
                                    }
                                    else if (newRank == 3)
                                    {
                                        friendCtrl.mSilver.SetActive(false);
                                        friendCtrl.mBronze.SetActive(true);
                                    }
                                    else if (newRank >= 4)
                                    {
                                        friendCtrl.mBronze.SetActive(false);
                                        friendCtrl.mDefault.SetActive(true);
                                    }
                                }
                            }, mPlayerEntry.tweenTime);
                        });
        }
    }

    //position is zero based
    private LeaderboardFriendCtrl CreateEntry(int GlobalPosition, int VisualPosition)
    {
        //There is a friend for this rank. Show them.
        if (leaderboardData.LeaderboardEntryArray.Length > VisualPosition)
        {
            // The check uses VisualPosition, so callers must pass a GlobalPosition that is a valid
            // index. Only the first space-separated word of the name is recorded for the duplicate
            // check.
            leaderBoardFriends.Add(leaderboardData.LeaderboardEntryArray[GlobalPosition].FacebookName.Split(new char[] { ' ' }).First());

            LeaderboardFriendCtrl mEntry = Instantiate(mFriendPrefab);
            mEntry.rectTransform.SetParent(mLeaderBoardPositions[VisualPosition]);
            mEntry.rectTransform.localScale = Vector3.one;

            mEntry.rectTransform.anchoredPosition = Vector3.zero;
            mEntry.Init(leaderboardData.LeaderboardEntryArray[GlobalPosition], VisualPosition);

            return mEntry;
        }
        //There is no friend. Fill the gap with a player from the friends helpers, who is not already in the leaderboard.
        else
        {
            Helper friend = null;
            // Helpers are taken from the front and removed even when skipped as already shown, so
            // each helper is tried once per layout.
            while (friend == null && helpers.Count > 0)
            {
                friend = helpers.FirstOrDefault();
                helpers.Remove(friend);

                if (friend != null && leaderBoardFriends.Contains(friend.Name))
                {
                    friend = null;
                }
            }

            if (friend != null)
            {
                LeaderboardFriendCtrl mEntry = Instantiate(mFriendPrefab);
                mEntry.rectTransform.SetParent(mLeaderBoardPositions[VisualPosition]);
                mEntry.rectTransform.localScale = Vector3.one;

                mEntry.rectTransform.anchoredPosition = Vector3.zero;
                mEntry.Init(friend.Name, VisualPosition, friend.UserDetail);
                return mEntry;
            }
            // Helpers are exhausted; the slot stays empty and callers still add the null to
            // mEntries.
            return null;
        }
    }

    private string GetGenericLocalizedPlayerName()
    {
        //this will make it easier to find in errors and will get overwritten later anyway
        return LocalizationManager.GetLocal("GUI_SCORESCREEN_PLAYER");
    }
}
