/*
 * Persistent scene singleton that fetches and caches Ho leaderboard data. LoadCaseHighscore
 * creates the instance, optionally clears the per-Ho near-rank cache, and fills it from one
 * multi-Ho request; a failed request empties the cache instead. GetLeaderboard and
 * GetChallengeLeaderboard fetch one Ho's range and turn a flat list of id and score pairs into
 * entries. CreateLeaderboardData wraps such a list with a starting rank taken from the cache.
 * SetLeaderboardDataScore then checks that rank with VerifyRank before getNewRank uses it, so the
 * two must run in that order.
 */
using System;
using System.Collections.Generic;
using CoreEngine;
using Taldavex.Promise;
using UnityEngine;
using GetNearResponse = Taldavex.Requests.Social.Leaderboard.GetNearResponse;

public class Leaderboard_Highscore : PersistentSceneSingleton<Leaderboard_Highscore>
{
    //============================================================================================================================

    #region Public data

    private Dictionary<string, GetNearResponse> mNearRanksDic = null;

    public class LeaderboardData
    {
        public long CurrentRank = 0;
        public long NewRank = 0;
        public long Score = 0;
        public string HoName;
        /// <summary>
        /// Starts as an empty array, never null.
        /// </summary>
        public BelsaZa.LeaderboardEntry[] LeaderboardEntryArray = new BelsaZa.LeaderboardEntry[0];
    }

    public static Dictionary<string, GetNearResponse> NearRanksDic
    {
        get
        {
            // Without an instance or a cache, a fresh empty dictionary is returned each time, so
            // anything written to it is lost.
            if (HasInstance && Instance.mNearRanksDic != null)
            {
                return Instance.mNearRanksDic;
            }
            return new Dictionary<string, GetNearResponse>();
        }
    }
    //============================================================================================================================

    #endregion
    #region Custom Properties
    //============================================================================================================================

    #endregion
    #region Unity Methods
    //============================================================================================================================

    #endregion
    #region Private API
    //============================================================================================================================

    #endregion
    #region Functions
    public static void NewInstance()
    {
        // A holder GameObject carrying this component is created only when no instance exists.
        if (!HasInstance)
        {
            new GameObject("Leaderboard_HighscoreHolder", typeof(Leaderboard_Highscore));
        }
    }

    public static void DestroyInstance()
    {
        if (HasInstance)
        {
            // Destroys the whole holder object, not just the component.
            UnityEngine.Object.Destroy(Instance.gameObject);
        }
    }
    #endregion

    public static void ParseNearMulti(Dictionary<string, object> dic)
    {
        foreach (KeyValuePair<string, object> val in dic)
        {
            // Each value must be a Dictionary<string, object>, or the cast throws. Existing keys
            // are overwritten, and keys not in this response are kept.
            Instance.mNearRanksDic[val.Key] = GetNearResponse.ParseJson((Dictionary<string, object>)val.Value);
        }
    }

    /// <summary>
    /// The exception is ignored. The whole cache is replaced, so a failed single-Ho reload also
    /// drops entries loaded earlier.
    /// </summary>
    public static void ResetDictionnary(Exception ex)
    {
        Instance.mNearRanksDic = new Dictionary<string, GetNearResponse>();
    }

    public static IPromise LoadCaseHighscore(List<string> hoList, bool resetData = true)
    {
        NewInstance();

        GameContext CurrentContext = TaldavexSingleton.Context;

        // With resetData false, which is what LoadSingleHoHighscore passes, earlier entries
        // survive unless this is the first load.
        if (resetData || Instance.mNearRanksDic == null)
        {
            Instance.mNearRanksDic = new Dictionary<string, GetNearResponse>();
        }

        // An empty list resolves at once with no request, but a reset asked for above has already
        // happened.
        if (hoList.Count == 0)
        {
            return Deferred<object>.Success(null);
        }
        // Match sends a failure result to ResetDictionnary and a success result to ParseNearMulti.
        return Taldavex.Requests.Social.Leaderboard.SendGetNearMultiRequest(CurrentContext, CurrentContext.CurrentSettings.Get().CurrentUserId.Get(), hoList).Then(
            res => res.Result.Match( ResetDictionnary, ParseNearMulti )
        );
    }

    public static IPromise LoadSingleHoHighscore(string ho)
    {
        List<string> tmp = new List<string>();

        tmp.Add(ho);
        // resetData is false so the other Ho already cached are kept.
        return LoadCaseHighscore(tmp, false);
    }

    #region Highscore

    /// <summary>
    /// Returns a Promise to the complete (possibly very long) list of Highscore for a given Ho in OnlineMode
    /// </summary>
    public static IPromise<BelsaZa.LeaderboardEntry[]> GetLeaderboard(string hoName)
    {
        GameContext CurrentContext = TaldavexSingleton.Context;

        // Only Facebook or Game Center sessions make the request. Any other session gets a failed
        // promise.
        if (CurrentContext.IsFacebook || CurrentContext.IsGameCenter)
        {
            const long offset = 0;

            const long cAMOUNT = -1;

            // The request's raw response is then fetched asynchronously, and its "data" list is
            // parsed.
            return Taldavex.Requests.Social.Leaderboard.SendGetRangeByRankRequest(CurrentContext, CurrentContext.CurrentSettings.Get().CurrentUserId.Get(), hoName, offset, cAMOUNT).ThenAsync(
                res => res.Request.RawResponse()).Then(
                // Parsing of response
                res =>
                {
                    // Get raw response
                    Dictionary<string, object> response = res.Result.ThrowOrExtract();

                    // Extract realdata. Type is forced for parsing
                    List<object> data = (List<object>)response["data"];

                    // Create intermediate list, with a precomputed maximum size
                    // We do not know exactly the size
                    List<BelsaZa.LeaderboardEntry> entries = new List<BelsaZa.LeaderboardEntry>(Mathf.CeilToInt(data.Count * .5f));

                    // dataIndex counts only the entries kept, so the Rank given to each entry is
                    // its 0-based position in the result. Example: data ["a", 120, "b", 90, "c",
                    // 80] where no name is found for b gives a rank 0 and c rank 1.
                    // Convert.ToInt32 throws OverflowException for a score outside int range.
                    int dataIndex = 0;
                    // Loop, but increments of 2
                    for (int nextPlayerIndex = 0; nextPlayerIndex < data.Count; nextPlayerIndex += 2)
                    {
                        // Create an intermediate result
                        BelsaZa.LeaderboardEntry next = new BelsaZa.LeaderboardEntry(
                            (string)data[nextPlayerIndex],
                            dataIndex,
                            Convert.ToInt32(data[nextPlayerIndex + 1])
                        );

                        // A skipped entry does not advance dataIndex.
                        if (string.IsNullOrEmpty(next.FacebookName))
                        {
                            // It seems the Server can't get the player's name sometimes... Stupid fix, client-side
                            continue;
                        }

                        entries.Add(next);

                        // Increment
                        ++dataIndex;
                    }

                    // Return a new array constructionned from the intermediate list to the .Then
                    return entries.ToArray();
                });
        }

        return Deferred<BelsaZa.LeaderboardEntry[]>.Failure(new Exception("Not Using Facebook/Gamecenter, therefore no leaderboard for you"));
    }

    public static IPromise<BelsaZa.LeaderboardEntry[]> GetChallengeLeaderboard(string hoName)
    {
        GameContext CurrentContext = TaldavexSingleton.Context;

        // Same parsing as GetLeaderboard, but the range comes from the ChallengeFriend request.
        if (CurrentContext.IsFacebook || CurrentContext.IsGameCenter)
        {
            const long offset = 0;

            const long cAMOUNT = -1;

            return Taldavex.Requests.Social.ChallengeFriend.SendGetRangeByRankRequest(CurrentContext, CurrentContext.CurrentSettings.Get().CurrentUserId.Get(), hoName, offset, cAMOUNT).ThenAsync(
                res => res.Request.RawResponse()).Then(
                // Parsing of response
                res =>
                {
                    // Get raw response
                    Dictionary<string, object> response = res.Result.ThrowOrExtract();

                    // Extract realdata. Type is forced for parsing
                    List<object> data = (List<object>)response["data"];

                    // Create intermediate list, with a precomputed maximum size
                    // We do not know exactly the size
                    List<BelsaZa.LeaderboardEntry> entries = new List<BelsaZa.LeaderboardEntry>(Mathf.CeilToInt(data.Count * .5f));

                    // The rank is the 0-based position among kept entries, as in GetLeaderboard.
                    int dataIndex = 0;
                    // Loop, but increments of 2
                    for (int nextPlayerIndex = 0; nextPlayerIndex < data.Count; nextPlayerIndex += 2)
                    {
                        // Create an intermediate result
                        BelsaZa.LeaderboardEntry next = new BelsaZa.LeaderboardEntry(
                            (string)data[nextPlayerIndex],
                            dataIndex,
                            Convert.ToInt32(data[nextPlayerIndex + 1])
                        );

                        // A skipped entry does not advance dataIndex.
                        if (string.IsNullOrEmpty(next.FacebookName))
                        {
                            // It seems the Server can't get the player's name sometimes... Stupid fix, client-side
                            continue;
                        }

                        entries.Add(next);

                        // Increment
                        ++dataIndex;
                    }

                    // Return a new array constructionned from the intermediate list to the .Then
                    return entries.ToArray();
                });
        }

        return Deferred<BelsaZa.LeaderboardEntry[]>.Failure(new Exception("Not Using Facebook/Gamecenter, therefore no leaderboard for you"));
    }
    #endregion

    #region highscores for ranking

    public static IPromise<LeaderboardData> CreateLeaderboardData(String hoName)
    {
        return GetLeaderboard(hoName).Then(res =>
        {
            // A null result is replaced with an empty array, so the later steps always have an
            // array.
            if (res == null)
            {
                res = new BelsaZa.LeaderboardEntry[] { };
            }
            LeaderboardData leaderboardData = new LeaderboardData();
            leaderboardData.LeaderboardEntryArray = res;
            leaderboardData.HoName = hoName;

            // In a tournament, CurrentRank stays 0 here.
            if (!NavigationController.IsTournament)
            {
                GetNearResponse nearResponse;

                // The cache key is the current task's name in lower case, not the hoName argument.
                // A cached Rank of -1 is treated as no entry. Example: a cached Rank of 4 gives
                // CurrentRank 5.
                if (NearRanksDic.TryGetValue(NavigationController.CurrentTaskData.TaskName.ToLower(), out nearResponse) && nearResponse.Rank != -1)
                {
                    leaderboardData.CurrentRank = nearResponse.Rank + 1;
                }
                else if (leaderboardData.LeaderboardEntryArray != null)
                {
                    // With no usable cache entry, the player is placed just after the list.
                    // Example: 10 entries give CurrentRank 11.
                    leaderboardData.CurrentRank = leaderboardData.LeaderboardEntryArray.Length + 1;
                }
                else
                {
                    leaderboardData.CurrentRank = 1;
                }
            }
            return leaderboardData;
        });
    }

    public static IPromise<LeaderboardData> GetLeaderboardData(String hoName, long score)
    {
        return CreateLeaderboardData(hoName).Then(res =>
        {
            // The score is stored and both ranks are recomputed on the same object, which is then
            // returned.
            SetLeaderboardDataScore(res, score);
            return res;
        });
    }

    public static LeaderboardData SetLeaderboardDataScore(LeaderboardData data, long score)
    {
        data.Score = score;
        // VerifyRank must run first, because getNewRank starts from CurrentRank and indexes the
        // array with it.
        data.CurrentRank = VerifyRank(data);
        data.NewRank = getNewRank(data);
        return data;
    }

    private static long getNewRank(LeaderboardData data)
    {
        // The loop walks upward from the entry just above CurrentRank and passes every entry whose
        // score is at or below the player's, so ties go to the player. Example: scores [500, 300,
        // 200, 100], CurrentRank 5, Score 250 pass 100 and 200, stop at 300, and return 3. A
        // CurrentRank of 0 skips the loop and returns 0.
        long rank = data.CurrentRank - 1;

        while (rank >= 1)
        {
            // VerifyRank keeps CurrentRank at or below Length + 1, so rank - 1 stays inside the
            // array.
            long score = data.LeaderboardEntryArray[rank - 1].Score;
            if (score > data.Score)
            {
                break;
            }
            --rank;
        }
        return (rank + 1);
    }

    /// <summary>
    /// If the player is found within the first CurrentRank entries, their 1-based position replaces
    /// CurrentRank. Otherwise CurrentRank is kept, at most just below the last entry.
    /// </summary>
    private static long VerifyRank(LeaderboardData data)
    {
        if (data.LeaderboardEntryArray != null)
        {
            // Only the first CurrentRank entries are searched, and each UserID is compared with
            // the current user's EntityId. Example: CurrentRank 11 and the player at index 3 gives
            // 4.
            for (int i = 0; i < data.LeaderboardEntryArray.Length && i < data.CurrentRank; ++i)
            {
                if (data.LeaderboardEntryArray[i].UserID == TaldavexSingleton.Context.CurrentUser.Get().EntityId.Get())
                {
                    return i + 1;
                }
            }
            // Example: not found, with CurrentRank 20 and 10 entries, gives 11. A CurrentRank of 0
            // gives 0.
            return Math.Min(data.CurrentRank, data.LeaderboardEntryArray.Length + 1);
        }
        // With no array, CurrentRank is returned unchanged.
        return data.CurrentRank;
    }

    #endregion
}
