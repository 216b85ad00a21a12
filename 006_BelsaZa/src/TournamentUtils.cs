/*
 * Tracks which tournament is active, formats its remaining time, shows result popups, schedules
 * local notifications and holds back scores while offline. InitTournament turns the days elapsed
 * since a configured start into a period id and maps it, modulo the number of ordered tournaments,
 * to the current tournament. When that tournament changes, it clears the cached rank and ranking,
 * then refreshes notifications and sends any stored offline score. All state is static and shared
 * by every caller. LaunchHO and the parameterless GetTournamentImage read CurrentTournament's
 * name, so InitTournament must have found a tournament before they run.
 */
using UnityEngine;
using System;
using Taldavex;
using System.Collections.Generic;
using Taldavex.Promise;
using CoreEngine.Loader;
using SaveData;
using BelsaZa;
using System.Text;
using FenteRa.Modules;

public class TournamentUtils
{
    /// <summary>
    /// Each of these constants is both the id that StopNotificationById cancels and the value
    /// passed twice into the Notification constructor, so stopping by id clears the earlier
    /// schedule of the same kind.
    /// </summary>
    const string TOURNAMENTEND_NOTIF_LOCALEID = "TOURNAMENT_END_NOTIF";
    const string TOURNAMENTSTART_NOTIF_LOCALEID = "TOURNAMENT_START_NOTIF";
    const string TOURNAMENTCOMEBACK_NOTIF_LOCALEID = "TOURNAMENT_COMEBACK_NOTIF";

    /// <summary>
    /// Locale format strings: the hour variants take an hh:mm:ss string, and the plural variants
    /// take a whole day count.
    /// </summary>
    const string TOURNAMENT_TIME_LEFT_LOCALEID = "TOURNAMENT_TIME_LEFT";
    const string TOURNAMENT_TIME_LEFT_PLURIAL_LOCALEID = "TOURNAMENT_TIME_LEFT_PLURIAL";
    const string TOURNAMENT_TIME_TO_COMPLETE_LOCALEID = "TOURNAMENT_TIME_TO_COMPLETE";
    const string TOURNAMENT_TIME_TO_COMPLETE_PLURAL_LOCALEID = "TOURNAMENT_TIME_TO_COMPLETE_PLURAL";
    const string TOURNAMENT_TIME_UNTIL_REWARDS_LOCALEID = "TOURNAMENT_TIME_UNTIL_REWARDS";
    const string TOURNAMENT_TIME_UNTIL_REWARDS_PLURAL_LOCALEID = "TOURNAMENT_TIME_UNTIL_REWARDS_PLURAL";
    const string TOURNAMENT_TIME_TO_COMPLETE_HOUR_LOCALEID = "TOURNAMENT_TIME_TO_COMPLETE_HOUR";
    const string TOURNAMENT_TIME_UNTIL_REWARDS_HOUR_LOCALEID = "TOURNAMENT_TIME_UNTIL_REWARDS_HOUR";

    /// <summary>
    /// The stored value is "name;score". Only one entry is kept, so a second offline UpdateScore
    /// overwrites the first before it is sent.
    /// </summary>
    public const string TOURNAMENT_OFFLINE_SCORE_KEY = "TOURNAMENT_OFFLINE_SCORE";
    public const Char TOURNAMENT_OFFLINE_SCORE_SEPARATOR = ';';

    /// <summary>
    /// ShowTournamentPopup clears this flag when it opens the view.
    /// </summary>
    public static bool ShowTournamentViewOnWorldMap = false;
    private static TournamentConfig.Tournament _CurrentTournament = null;

    /// <summary>
    /// -1 means no rank is known; InitTournament sets it back to -1 whenever the current tournament
    /// changes.
    /// </summary>
    private static long mCurrentRank = -1;
    /// <summary>
    /// InitTournament replaces this with a fresh instance when the current tournament changes, so
    /// rankings from one tournament never carry over to the next.
    /// </summary>
    public static Leaderboard_Highscore.LeaderboardData mPreviousRanking = new Leaderboard_Highscore.LeaderboardData();

#region Cheat
    /// <summary>
    /// Added to the fractional period count before flooring, so each unit shifts the computed id by
    /// one whole tournament. CheatCleanTournamentData resets it to 0.
    /// </summary>
    private static int mCheatTournamentOffset = 0;
#endregion

    /// <summary>
    /// Stays null until InitTournament resolves a tournament, and becomes null again if a later
    /// call finds none.
    /// </summary>
    public static TournamentConfig.Tournament CurrentTournament
    {
        get
        {
            return _CurrentTournament;
        }
    }


    /// <summary>
    /// -1 until InitTournament runs. A negative value makes InitTournament fall back to the
    /// config's GetCurrentTournament instead of picking by order.
    /// </summary>
    private static int mCurrentUniqueId = -1;

    public static int CurrentTournamentUniqueId
    {
        get
        {
            return mCurrentUniqueId;
        }
        set
        {
            mCurrentUniqueId = value;
        }
    }


    /// <summary>
    /// Counts whole tournament periods since AutonomyBeginning. For example, 10 days elapsed with a
    /// length of 7 gives 1.43, which floors to 1. A current time 1 day before the beginning gives
    /// -0.14, which floors to -1 and sends InitTournament to its fallback path.
    /// </summary>
    private static int CalculateCurrentId()
    {
        var cfg = SwrveConfig.Get<TournamentGlobalConfig>();

        var dif = TaldavexSingleton.CurrentTime - cfg.AutonomyBeginning;
        var tlen = cfg.TournamentLengthInDays;

        double periodCount = dif.TotalDays / tlen;
        var id = (int)System.Math.Floor(periodCount + mCheatTournamentOffset);

        return id;
    }


    public static int CurrentTournamentOrder
    {
        get
        {
            return GetTournamentOrder(CurrentTournamentUniqueId);
        }
    }

    /// <summary>
    /// Read on every call from the config, so the loop length follows the config's
    /// OrderedTournaments count.
    /// </summary>
    public static int TournamentsInLoop
    {
        get
        {
            var tournConfig = SwrveConfig.Get<TournamentConfig>();

            return tournConfig.OrderedTournaments.Count;
        }
    }

    /// <summary>
    /// Wraps the period id around the ordered list: id 9 with 4 tournaments gives order 1. An empty
    /// list makes the integer modulo throw DivideByZeroException.
    /// </summary>
    public static int GetTournamentOrder(int id)
    {
        return id % TournamentsInLoop;
    }

    /// <summary>
    /// Under one day it builds an hh:mm:ss string, which is shown bare on the icon or wrapped in a
    /// complete/rewards message. Otherwise it shows a day count rounded up, so 2 days 5 hours reads
    /// as 3. On the icon the completed flag is ignored in the day case.
    /// </summary>
    public static string TournementTimeLeft(bool fromIcon = true, bool completed = false)
    {
        if (CurrentTournament == null)
        {
            // Without a tournament the countdown shows zeros instead of failing.
            var hms = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);

            return hms;
        }
        else if (CurrentTournament.TimeLeft.TotalDays < 1)
        {
            var ts = CurrentTournament.TimeLeft;

            var hms = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);

            if (!fromIcon)
            {
                if (!completed)
                {
                    return string.Format(LocalizationManager.GetLocal(TOURNAMENT_TIME_TO_COMPLETE_HOUR_LOCALEID), hms);
                }
                else
                {
                    return string.Format(LocalizationManager.GetLocal(TOURNAMENT_TIME_UNTIL_REWARDS_HOUR_LOCALEID), hms);
                }
            }

            return hms;
        }
        else
        {
            if (fromIcon)
            {
                return string.Format(LocalizationManager.GetLocal(TOURNAMENT_TIME_LEFT_PLURIAL_LOCALEID), CurrentTournament.TimeLeft.Days + 1);
            }
            else
            {
                if (completed)
                {
                    return string.Format(LocalizationManager.GetLocal(TOURNAMENT_TIME_UNTIL_REWARDS_PLURAL_LOCALEID), CurrentTournament.TimeLeft.Days + 1);
                }
                else
                {
                    return string.Format(LocalizationManager.GetLocal(TOURNAMENT_TIME_TO_COMPLETE_PLURAL_LOCALEID), CurrentTournament.TimeLeft.Days + 1);
                }
            }
        } 
    }

    /// <summary>
    /// Does nothing until the FTUE cash lesson is learned, so a player still in the tutorial has no
    /// current tournament. The id must be computed first, because CurrentTournamentOrder reads it
    /// during the lookup below.
    /// </summary>
    public static void InitTournament()
    {
        if(!FTUEUtils.FTUEData.ResourceCashLearned.Get())
        {
            return;
        }

        CurrentTournamentUniqueId = CalculateCurrentId();
        var tournConfig = SwrveConfig.Get<TournamentConfig>();

        if (tournConfig != null)
        {
            // Runs before any lookup so the config's tournament list is built when
            // GetCurrentTournament or GetTournamentByOrder is queried.
            tournConfig.InitAllTournament();

            var t = CurrentTournamentUniqueId < 0 ? 
                tournConfig.GetCurrentTournament() :
                tournConfig.GetTournamentByOrder(CurrentTournamentOrder);

            // The reset also happens when either side is null, so even two consecutive calls that
            // both find no tournament clear the rank.
            if (_CurrentTournament == null || t == null || _CurrentTournament.mUID != t.mUID)
            {
                mCurrentRank = -1;
                mPreviousRanking = new Leaderboard_Highscore.LeaderboardData();
            }

            _CurrentTournament = t;
            if (_CurrentTournament == null)
            {
                Debug.LogWarning("No active Tournament.");
            }
        }

        // Runs after _CurrentTournament is assigned, because the end notification is timed from
        // the new current tournament.
        UpdateScheduledNotifications();

        // Sends any pending offline score now if online, and hooks a later send for when
        // connectivity returns.
        ManageOfflineScore();
    }

    public static long CurrentRank
    {
        get
        {
            return mCurrentRank;
        }
        set
        {
            mCurrentRank = value;
        }
    }

    #region GUI
    public static void ShowTournamentPopup(WorldMapController controller, Action onClose)
    {
        ShowTournamentViewOnWorldMap = false;

        var mdl = new ChallengeFriendModel(controller);

        // The close callback is wrapped so a null onClose is tolerated. Once the show promise
        // resolves, the resource buttons' interactable state is toggled.
        GUIManager.ShowUI<ChallengeFriendView>(mdl, () => { if (onClose != null) onClose(); }, true).Then(() =>
        {
            ResourcesView.AlterneButtonInteractable();
        }).Done();
    }


    /// <summary>
    /// Resets this tournament's reward markers so ShowResultIfNeeded can later treat the new run as
    /// unrewarded. It clears the navigation case and task so the hidden-object scene loads without
    /// case context, then forces the default loading screen.
    /// </summary>
    public static void LaunchHO()
    {
        UserData user = TaldavexSingleton.Context.CurrentUser.Get();

        TournamentData tournData = user.GetTournamentData(CurrentTournament.mTournamentName);

        tournData.LastIDRewarded.Set(Int32.MinValue);
        tournData.RewardsGiven.Set(false);

        LocalizationManager.LoadLocalesForCase(CurrentTournament.mTournamentName);

        BoosterData.DisableBoosters();

        var dic = new Dictionary<string, object>();
        // Builds the analytics stamp from the year followed by the unpadded month and day, so
        // month 3, day 7 appends "37".
        dic.Add("lasttournamentplayed", TaldavexSingleton.CurrentTime.Year.ToString() + TaldavexSingleton.CurrentTime.Month + TaldavexSingleton.CurrentTime.Day);
        FenteRaAnalytics.SetUserData(dic);

        if (NavigationController.CurrentCase != null)
        {
            NavigationController.CurrentCase = null;
        }
        if (NavigationController.CurrentTaskData != null)
        {
            NavigationController.CurrentTaskData = null;
        }

        LoadingController.ForceSpecificLoading(LoadingController.LoadingScreenType.Default);
        NavigationController.LoadScenePromise(Scenes.HiddenObjectScene).Done();
    }

    /// <summary>
    /// Returns null when the config is absent or has no tournament of that name.
    /// </summary>
    public static TournamentConfig.Tournament GetTournament(string name)
    {
        TournamentConfig tournConfig = SwrveConfig.Get<TournamentConfig>();
        if (tournConfig != null)
            return tournConfig.GetTournament(name);

        return null;
    }

    public static void GetTournamentImage(Action<string> callback)
    {
        var mCurrentTournament = CurrentTournament;

        TournamentUtils.GetTournamentImage(mCurrentTournament.mTournamentName, callback);
    }

    /// <summary>
    /// Fetches the named file from the "tournament" download group, and the callback receives the
    /// downloader's string result.
    /// </summary>
    public static void GetTournamentImage(string imageName, Action<string> callback)
    {
        CoreEngine.BundleManager.DownloadManager.DownloadFile(imageName, "tournament", null, callback);
    }

    /// <summary>
    /// Shows at most one result view per call. Closing that view calls this method again, which
    /// rescans all saved tournaments, so pending results are shown one after another. onClose runs
    /// only when a full scan finds nothing to show. Saved entries with no matching configured
    /// tournament are skipped.
    /// </summary>
    public static void ShowResultIfNeeded(WorldMapController controller, Action onClose)
    {
        IDictionary<string, object> allTournData = TaldavexSingleton.Context.CurrentUser.Get().Tournaments;

        foreach (var item in allTournData)
        {
            var tournResult = (IDictionary<string, object>)(item.Value);

            var newData = new TournamentData(tournResult);

            var match = GetTournament(item.Key);

            if (match == null)
            {
                continue;
            }

            //To show result: not from old system and has a lastcompleted tournament id not a lastIdRewarded OR from old system and wasn't completed and rewards wasn't given already
            var show = (match.IsFromOldSystem ? (newData.IsCompleted.Get() && !newData.RewardsGiven.Get()) : (newData.LastCompletedID.Get() == match.UniqueID && !(newData.LastIDRewarded.Get() == match.UniqueID)));

            if (show)
            {
                var mdl = new TournamentResultModel(item.Key, newData, controller);
                PromiseExtensions.Done(GUIManager.ShowUI<TournamentResultView>(mdl, () =>
                {
                    ShowResultIfNeeded(controller, onClose);
                }, true));
                return;
            }
        }

        if (onClose != null)
        {
            onClose();
        }
    }

    /// <summary>
    /// Cheat functions. Cleans all tournaments data. Very useful for tests to come back to a "fresh" state.
    /// </summary>
    public static void CheatCleanTournamentData()
    {
        // The keys are copied into a list first because GetTournamentData could alter the
        // Tournaments dictionary while it is being enumerated. Each tournament's fields are reset,
        // and the context is saved after each one.
        var userData = TaldavexSingleton.Context.CurrentUser.Get();

        var allTournData = userData.Tournaments;

        List<string> keysToClear = new List<string>();

        foreach (var key in allTournData.Keys)
        {
            keysToClear.Add(key);
        }

        for (int i = 0; i < keysToClear.Count; i++)
        {
            var data = userData.GetTournamentData(keysToClear[i]);

            data.LastCompletedID.Set(Int32.MinValue);
            data.RewardsGiven.Set(false);
            data.IsCompleted.Set(false);
            data.LastIDRewarded.Set(Int32.MinValue);
            data.RewardType.Set(string.Empty);
            data.RewardAmmount.Set(0);
            data.Progress.Set(0);
            data.Target.Set(0);
            data.PlayerRank.Set(0);
            data.PlayersCount.Set(0);

            TaldavexSingleton.Context.Save(false);

            mCheatTournamentOffset = 0;
        }

        // Removes the challenge data once all tournament entries are reset.
        ChallengeExtension.RemoveChallenge(TaldavexSingleton.Context);
    }
    #endregion

    /// <summary>
    /// Returns next starting tournament.
    /// </summary>
    /// <returns>The next tournament.</returns>
    private static TournamentConfig.Tournament GetNextActiveTournament()
    {
        // Picks the tournament whose start is the nearest one still in the future. Tournaments
        // that already started (gap ≤ 0) are ignored, and on equal gaps the first in list order
        // wins. For example, gaps of -1, 3.5 and 2 days select the 2-day one.
        TournamentConfig tournConfig = SwrveConfig.Get<TournamentConfig>();

        //Config file must be on
        if (tournConfig != null)
        {
            TournamentConfig.Tournament closestTournament = null;
            // float.MaxValue only serves as a start larger than any real gap.
            double closestStartInDays = float.MaxValue;

            DateTime currentTime = TaldavexSingleton.CurrentTime;

            var allTournaments = tournConfig.Tournaments;

            foreach (TournamentConfig.Tournament tournament in allTournaments)
            {
                var daysToStart = (tournament.StartDate - currentTime).TotalDays;
                if (daysToStart > 0.0f && daysToStart < closestStartInDays)
                {
                    closestTournament = tournament;
                    closestStartInDays = daysToStart;
                }
            }

            return closestTournament;
        }

        return null;
    }

    /// <summary>
    /// Each schedule is stopped before it is rescheduled, so at most one start and one end
    /// notification stay pending per id. The start fires at the next tournament's StartDate, and
    /// the end fires only while the current tournament is available.
    /// </summary>
    public static void UpdateScheduledNotifications()
    {
        //Tournament START schedule
        SystemNotification.StopNotificationById(TOURNAMENTSTART_NOTIF_LOCALEID);

        TournamentConfig.Tournament t = GetNextActiveTournament();
        if (t != null)
        {
            double fireIn = (t.StartDate - TaldavexSingleton.CurrentTime).TotalSeconds;

            SystemNotification.Notification notif = new SystemNotification.Notification(fireIn, TOURNAMENTSTART_NOTIF_LOCALEID, false, TOURNAMENTSTART_NOTIF_LOCALEID, true, NotificationType.TournamentStart, true);

            SystemNotification.ScheduleSingleNotification(notif);
        }

        //Tournament END scheduling
        SystemNotification.StopNotificationById(TOURNAMENTEND_NOTIF_LOCALEID);

        var ct = CurrentTournament;
        if (ct != null && ct.IsAvailable)
        {
            double fireIn = ct.TimeLeft.TotalSeconds;

            SystemNotification.Notification notifEnd = new SystemNotification.Notification(fireIn, TOURNAMENTEND_NOTIF_LOCALEID, false, TOURNAMENTEND_NOTIF_LOCALEID, true, NotificationType.TournamentEnd, true);
            SystemNotification.ScheduleSingleNotification(notifEnd);
        }
    }

    /// <summary>
    /// Schedules a reminder two days from now, but only when more than two days remain, so the
    /// reminder always fires while the tournament is still running.
    /// </summary>
    public static void UpdateComeBackNotif()
    {
        SystemNotification.StopNotificationById(TOURNAMENTCOMEBACK_NOTIF_LOCALEID);
        var current = CurrentTournament;
        if (current != null)
        {
            if (current.TimeLeft.TotalDays > 2)
            {
                double fireIn = new TimeSpan(2, 0, 0, 0).TotalSeconds;

                SystemNotification.Notification notifEnd = new SystemNotification.Notification(fireIn, TOURNAMENTCOMEBACK_NOTIF_LOCALEID, false, TOURNAMENTCOMEBACK_NOTIF_LOCALEID, true, NotificationType.TournamentComeBack, true);
                SystemNotification.ScheduleSingleNotification(notifEnd);
            }
        }
    }

    /// <summary>
    /// Expects day-month-year with optional hour and minute parts, all separated by '-'. A
    /// non-negative hourOverride replaces the parsed hour. Non-numeric parts make int.Parse throw,
    /// and fewer than three parts cause an index exception.
    /// </summary>
    public static DateTime ParseToUtc(String date, int hourOverride = -1)
    {
        var split = date.Split('-');

        return new DateTime(int.Parse(split[2]), int.Parse(split[1]), int.Parse(split[0]), hourOverride < 0 ? (split.Length > 3 ? int.Parse(split[3]) : 0) : hourOverride, split.Length > 4 ? int.Parse(split[4]) : 0, 0, DateTimeKind.Utc);
    }

    /// <summary>
    /// Online, the score goes straight to the named tournament, which must exist in the config.
    /// Otherwise it is stored under the offline key until SendOfflineScore runs.
    /// </summary>
    public static void UpdateScore(String tournamentName, int score)
    {
        if (NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full)
        {
            GetTournament(tournamentName).UpdateScore(score);
        }
        else
        {
            // Save locally
            PlayerPrefs.SetString(TOURNAMENT_OFFLINE_SCORE_KEY, tournamentName + TOURNAMENT_OFFLINE_SCORE_SEPARATOR + score);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The callback is registered on every call, whether or not a send just happened, so a score
    /// stored later is still flushed when a connection is found.
    /// </summary>
    private static void ManageOfflineScore()
    {
        if (NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full)
        {
            SendOfflineScore();
        }

        ConnectionDetector.RegisterOnConnectionFoundCallback(SendOfflineScore);
    }

    /// <summary>
    /// Any stored value is deleted once read, even if it is malformed or names an unknown
    /// tournament, so a bad entry is not retried. A score that fails to parse is sent as 0, because
    /// TryParse sets its output to 0.
    /// </summary>
    private static void SendOfflineScore()
    {
        if (PlayerPrefs.HasKey(TOURNAMENT_OFFLINE_SCORE_KEY))
        {
            var savedTournamentData = PlayerPrefs.GetString(TOURNAMENT_OFFLINE_SCORE_KEY, String.Empty);

            if (!string.IsNullOrEmpty(savedTournamentData))
            {
                var scoreData = savedTournamentData.Split(TOURNAMENT_OFFLINE_SCORE_SEPARATOR);
                if (scoreData.Length > 1)
                {
                    //Send score relatively to the tournament that was saved
                    var tournamentName = scoreData[0];
                    var scorePerGame = 0;
                    int.TryParse(scoreData[1], out scorePerGame);

                    var tournament = GetTournament(tournamentName);
                    if (tournament != null)
                    {
                        tournament.UpdateScore(scorePerGame);

                        //Refresh into the GUI if tournament is opened
                        if (CurrentTournament != null && CurrentTournament.mTournamentName == tournament.mTournamentName)
                        {
                            // The empty callbacks discard the results; these calls only make the
                            // tournament fetch fresh leaderboard and score data after the late
                            // submission.
                            CurrentTournament.Leaderboard(result => { });
                            CurrentTournament.CumulatedScore(result => { });
                        }
                    }
                }
            }

            PlayerPrefs.DeleteKey(TOURNAMENT_OFFLINE_SCORE_KEY);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Holds a reward pool: the pool id, its player count, the reward type and an array of reward
    /// amounts. The public fields and Serializable attribute let engine serialization fill it.
    /// </summary>
    [Serializable]
    public class RewardData
    {
        public int PoolId;
        public int PlayerCount;
        public string RewardType;
        public int[] Rewards;
    }
}
