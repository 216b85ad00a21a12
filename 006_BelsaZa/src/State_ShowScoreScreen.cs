/*
 * Records the results of a finished hidden-object scene, or of a tournament round, into one
 * ScoreData and hands it to the score screen controller, whose animation-completed event then
 * finishes the state. On the normal path, SaveHoData runs score, XP, cash, star and metrics steps
 * in order, all filling the same ScoreData. The order matters: SaveScoreData adds this play to the
 * cumulative TotalScore before SaveStarData derives stars from it, and SaveMetricsData reads the
 * scores SaveScoreData stored. The tournament path only fills scores and submits the total,
 * leaving XP, cash, stars and metrics untouched. During the first-time flow with the skip flag
 * set, the animation is skipped and the state finishes one frame later.
 */
using System.Collections;
using BelsaZa;
using BelsaZa.IAP;
using static BelsaZa.ScoreScreenModel;
using BelsaZa.TmtTransition;
using CoreEngine;
using CoreEngine.Achiev;
using DG.Tweening;
using Taldavex;
using Taldavex.Util;
using UnityEngine;

public class State_ShowScoreScreen : BaseUILogic
{
    private const int FinalScoreInterval = 200000;
    private const int ObjectScoreInterval = 25000;
    private const int HelperScoreInterval = 20000;
    private const int TimeScoreInterval = 10000;

    [SerializeField]
    private HiddenObjectSceneController mHoController;

    [SerializeField]
    private ScoreScreenController mScoreScreenController;

    public override void EnterState()
    {
        // Sets up DOTween with recycling off, safe mode on and only errors logged, with room for
        // 500 tweens and 50 sequences, before the score animation starts.
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly).SetCapacity(500, 50);

        if (!NavigationController.IsTournament)
        {
            SaveHoData();
        }
        else
        {
            SaveTournamentData();
        }
        
        // Subscribing before StartScoreScreen means a completion raised during the animation
        // reaches Finish; ExitState removes the same handler.
        mScoreScreenController.OnAnimationCompleted += Finish;
        mHoController.SetActivitiMonitorActive(false);
        base.EnterState();

        // Only while the first-time flow is unfinished can the skip flag bypass the animation.
        if (!FTUEUtils.IsFtueCompleted && FTUEUtils.FTUEData.SkipScoreScreen.Get())
        {
            StartCoroutine(FinishDelayed());
        }
        else
        {
            mScoreScreenController.StartScoreScreen();
        }
    }

    /// <summary>
    /// Defers Finish to the end of the current frame instead of calling it from inside EnterState.
    /// </summary>
    private IEnumerator FinishDelayed()
    {
        yield return new WaitForEndOfFrame();
        Finish();
    }

    public override void ExitState()
    {
        mScoreScreenController.OnAnimationCompleted -= Finish;
        base.ExitState();
    }

    private void SaveHoData()
    {
        // Save score
        var usr = TaldavexSingleton.Context.CurrentUser.Value;
        var taskName = NavigationController.CurrentTaskData.TaskName;
        var hoData = usr.GetHiddenObjectData(taskName);
        // Star level is read before SaveStarData writes new stars, so the XP reward uses the level
        // held before this play.
        var currentStarLevel = hoData.FlooredStars.Get();
        var scoreData = new ScoreData();

        // FTUE Stars should be stable
        if (!FTUEUtils.IsFtueCompleted)
        {
            currentStarLevel = 1;
            scoreData.NewHoStarLevel = 1;
            scoreData.NewUserStarCount = 1;

            if (!FTUEUtils.FTUEData.SkipScoreScreen.Get())
            {
                FTUEUtils.FTUEData.ResourceExperienceLearned.Set(true);
            }
        }
        else
        {
            // The plays-since-last-ad counter only advances once the first-time flow is completed.
            SaveAddData();
        }

        // Must run before SaveStarData, because it adds this play to hoData.TotalScore, which the
        // star calculation reads.
        SaveScoreData(hoData, scoreData);

        SaveXpData(usr, currentStarLevel, scoreData);
        SaveCashData(usr, scoreData);
        SaveStarData(usr, hoData, scoreData, mHoController.mGameType);

        SaveMetricsData(usr, scoreData, taskName);

        // Assigned here, inside EnterState, before StartScoreScreen is called, so the screen has
        // its data when it starts.
        mScoreScreenController.Scores = scoreData;
        GameData.Instance.CompleteTask(NavigationController.CurrentTaskData);
    }
    
    private void SaveTournamentData()
    {
        var timeScore = mHoController.GetTimeAttackTimeScore();
        var helperScore = mHoController.GetHintScore();
        // Example: score 12000, hint score 3000 and time score 5000 give a total of 20000.
        var totalScore = mHoController.Score + helperScore + timeScore;
        
        var scoreData = new ScoreData
        {
            HoScore = mHoController.Score,
            TimeScore = timeScore,
            HelperScore = helperScore,
            IsHighScore = TournamentUtils.CurrentRank <= 0 || (TournamentUtils.CurrentTournament != null && totalScore > TournamentUtils.CurrentTournament.mLeaderboardEntries[TournamentUtils.CurrentRank-1].Score)
        };
        
        // The score is submitted only when a current tournament exists and reports itself
        // available.
        if (TournamentUtils.CurrentTournament != null && TournamentUtils.CurrentTournament.IsAvailable)
        {
            TournamentUtils.UpdateScore(TournamentUtils.CurrentTournament.mTournamentName, totalScore);
        }

        TournamentUtils.UpdateComeBackNotif();

        mScoreScreenController.Scores = scoreData;
    }

    private void SaveAddData()
    {
        TaldavexSingleton.Context.CurrentUser.Get().HoPlayedSinceLastAd.Value++;
    }

    private void SaveScoreData(SaveData.HiddenObjectData hoData, ScoreData scoreData)
    {
        var timeScore = 0;
        var helperScore = 0;
        // Time attack takes its time score from a separate method; the hint score comes from the
        // same call in both branches.
        if (mHoController.mGameType == HiddenObjectSceneController.GameType.TimeAttack)
        {
            timeScore = mHoController.GetTimeAttackTimeScore();
            helperScore = mHoController.GetHintScore();
        }
        else
        {
            timeScore = mHoController.GetTimeScore();
            helperScore = mHoController.GetHintScore();
        }

        var totalScore = mHoController.Score + helperScore + timeScore;
        scoreData.HoScore = mHoController.Score;
        scoreData.TimeScore = timeScore;
        scoreData.HelperScore = helperScore;

        // TotalScore accumulates across every play of this scene, while HighScore keeps only the
        // best single total.
        hoData.TotalScore.Value += totalScore;
        Ho_ScenePresenter.Instance.RemoveUpdateScoreCallback();
        mHoController.SetScore(totalScore);
        
        if (TaldavexSingleton.Context.IsFacebook || TaldavexSingleton.Context.IsGameCenter)
        {
            mHoController.mLeaderboardData = Leaderboard_Highscore.SetLeaderboardDataScore(
                HiddenObjectSceneController.LeaderboardData,
                mHoController.Score);
        }

        // Save highscore
        if (totalScore > hoData.HighScore.Value)
        {
            // Save highscore
            if (hoData.HighScore.Value >= 0)
            {
                // Example: old high score 15000 and new total 20000 report a delta of 5000; a
                // negative stored high score skips the report.
                int delta = totalScore - hoData.HighScore.Value;
                UpdateHighscoreAchievement(delta);
            }

            scoreData.IsHighScore = true;
            hoData.HighScore.Value = totalScore;
            // The task name is lowercased before use as the high score key, and any failure of
            // this call is ignored.
            TaldavexSingleton.Context.UpdateHighscore(NavigationController.CurrentTaskData.TaskName.ToLower(), totalScore, null)
                .Catch(F.IgnoreException)
                .Done();
        }

        UpdateAchievements(totalScore);

        // Update score screen data
        scoreData.IsPerfectScore = mHoController.IsPerfectScore();
    }

    /// <summary>
    /// Each score threshold is checked on its own, so a total can trigger all three; the trigerred
    /// check makes each trigger fire only once. Without an AchievementManager instance, every
    /// achievement update below is skipped.
    /// </summary>
    private void UpdateAchievements(int totalScore)
    {
        // ~ EarnXPoints (total score)
        if (AchievementManager.Instance == null)
        {
            return;
        }
        if (totalScore >= SwrveConfig.Get<AchievementsConfig>().EarnXPointsInHoStep1)
        {
            var item = AchievementManager.Instance.Get<SingleTrigger>("earnxpointsinho_step1");
            if (item != null && !item.trigerred)
            {
                item.Trigger();
                item.ReportProgress();
            }
        }
        if (totalScore >= SwrveConfig.Get<AchievementsConfig>().EarnXPointsInHo)
        {
            var item = AchievementManager.Instance.Get<SingleTrigger>("earnxpointsinho");
            if (item != null && !item.trigerred)
            {
                item.Trigger();
                item.ReportProgress();
            }
        }
        if (totalScore >= SwrveConfig.Get<AchievementsConfig>().EarnXPointsInHoHard)
        {
            var item = AchievementManager.Instance.Get<SingleTrigger>("earnxpointsinhohard");
            if (item != null && !item.trigerred)
            {
                item.Trigger();
                item.ReportProgress();
            }
        }

        // ~ UseXHelpers
        AchievementManager.ReportCountAchievementById("usexhelpers_step1", mHoController.HintUsed);
        // The same hint-use count is reported to each of the three helper achievements.
        AchievementManager.ReportCountAchievementById("usexhelperseasy", mHoController.HintUsed);
        AchievementManager.ReportCountAchievementById("usexhelpersmedium", mHoController.HintUsed);

        // ~ FindXClues
        var easyClues = AchievementManager.Instance.Get<CountAchievement>("findxclueseasy");
        // Clue achievements are reported without a count; a missing achievement id is skipped.
        if (easyClues != null)
        {
            easyClues.ReportProgress();
        }

        var mediumClues = AchievementManager.Instance.Get<CountAchievement>("findxcluesmedium");
        if (mediumClues != null)
        {
            mediumClues.ReportProgress();
        }

        var hardClues = AchievementManager.Instance.Get<CountAchievement>("findxclueshard");
        if (hardClues != null)
        {
            hardClues.ReportProgress();
        }
    }

    private void SaveXpData(SaveData.UserData usr, int currentStarLevel, ScoreData scoreData)
    {
        // XP is derived from the raw scene score without the time and hint bonuses, plus the star
        // level read earlier.
        var xpReward = SwrveConfig.Get<EconomyConfig>().GetHoXpGained(mHoController.Score, currentStarLevel);
        // Old XP, level and level cap are captured before GiveResource so the screen can animate
        // from the previous values.
        scoreData.OldXP = usr.Experience.Get();
        scoreData.Level = usr.Level.Get();
        scoreData.OldMaxXp = XpLevelManager.GetMaxXpForLevel(scoreData.Level);
        ResourcesHelper.GiveResource(ResourceType.Experience, xpReward, false, true);
        scoreData.XPGained = xpReward;
    }

    private void SaveCashData(SaveData.UserData usr, ScoreData scoreData)
    {
        var cashReward = SwrveConfig.Get<EconomyConfig>().GetCashFromScore(mHoController.Score);
        scoreData.OldCash = usr.Cash.Get();
        // CashGained keeps the unmodified reward, while the amount actually granted first passes
        // through the HappyHoursConfig modifier.
        scoreData.CashGained = cashReward;
        ResourcesHelper.GiveResource(ResourceType.Cash, SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(cashReward, ResourceType.Cash, false, false), false, true);
    }

    private static void SaveStarData(SaveData.UserData usr, SaveData.HiddenObjectData hoData, ScoreData scoreData, HiddenObjectSceneController.GameType type = HiddenObjectSceneController.GameType.HiddenObject)
    {
        var caseData = usr.GetCaseData(NavigationController.CurrentCase);

        scoreData.OldHoStarLevel = hoData.TotalStars.Get();
        // Stars available to the user are the case's cached total minus stars already spent.
        scoreData.OldUserStarCount = caseData.CachedStarsTotal.Get() - caseData.SpentStars.Get();

        // Stars come from the cumulative TotalScore, so repeated plays can raise the star level
        // even without a high score.
        var earnedStars = GetHoStar(hoData.TotalScore.Get(), type);

        if (!FTUEUtils.IsFtueCompleted)
        {
            earnedStars = 1;
        }

        hoData.TotalStars.Value = earnedStars;

        scoreData.NewHoStarLevel = earnedStars;
        // Read again after TotalStars is written, so the screen can show the old and new user star
        // counts.
        scoreData.NewUserStarCount = caseData.CachedStarsTotal.Get() - caseData.SpentStars.Get();

        UpdateHoMasterAchievement(scoreData);
        UpdateCompleteHoAchievement(scoreData);
    }

    private void SaveMetricsData(SaveData.UserData usr, ScoreData scoreData, string hoName)
    {
        var metricsData = usr.GetMetricsData();


        // Drops the first three characters of the task name; a name shorter than three characters
        // makes Substring throw.
        string shortHoName = hoName.Substring(3);

        metricsData.NumberOfHOPlayed.Value++;

        {
            string location = "HO;All;Played";
            FenteRaAnalytics.LogEvent(location, new System.Collections.Generic.Dictionary<string, object>()
            {
                { "HO Name", shortHoName },
                { "Type", mHoController.mGameType }
            });
        }

        var economy = SwrveConfig.Get<EconomyConfig>();
        int totalScore = scoreData.HoScore + scoreData.TimeScore + scoreData.HelperScore;
        if (totalScore > metricsData.HighestScore.Get())
        {
            metricsData.HighestScore.Value = totalScore;
            metricsData.HighestScoreHOName.Value = NavigationController.CurrentTaskData.TaskName;
        }
        // A stored lowest score of 0 is treated as unset, so the first play always records its
        // total.
        if (metricsData.LowestScore.Get() == 0 || totalScore < metricsData.LowestScore.Get())
        {
            metricsData.LowestScore.Value = totalScore;
            metricsData.LowestScoreHOName.Value = NavigationController.CurrentTaskData.TaskName;
        }

        // Countdown of plays before a rating prompt: 2 becomes 1, and 1 becomes 0 and sets the
        // ready flag; at 0 the guard stops further changes.
        if (metricsData.RateMyAppShowHosLeft.Get() > 0)
        {
            metricsData.RateMyAppShowHosLeft.Value--;
            if (metricsData.RateMyAppShowHosLeft.Get() == 0)
            {
                metricsData.RateMyAppInAppReadyToShow.Set(true);
            }
        }

        SendQuestEvents(totalScore);
    }

    private void SendQuestEvents(int finalScore)
    {
        // Game types other than these three send no quest events.
        switch (mHoController.mGameType)
        {
            case HiddenObjectSceneController.GameType.HiddenObject:

                // Old players
                QuestController.SendReachEvent(QuestController.QuestAction.ReachHoScore, finalScore);
                QuestController.SendAddEvent(QuestController.QuestAction.PlayCrimeScene, 1);

                // New players
                if (NavigationController.CurrentTaskData.Type == TaskData.TaskType.HiddenClue)
                {
                    QuestController.SendAddEvent(QuestController.QuestAction.PlayTask, 1);
                }


                break;

            case HiddenObjectSceneController.GameType.Swap:
                QuestController.SendAddEvent(QuestController.QuestAction.PlaySwap, 1);
                break;

            case HiddenObjectSceneController.GameType.TimeAttack:
                QuestController.SendAddEvent(QuestController.QuestAction.PlayTimeAttack, 1);
                break;
        }
    }

    private static float GetHoStar(int score, HiddenObjectSceneController.GameType type = HiddenObjectSceneController.GameType.HiddenObject)
    {
        // Any case name containing "FTUE" (case-sensitive) uses the FTUE star tables, and each
        // table set has its own time-attack variant.
        if (NavigationController.CurrentCase.Contains("FTUE"))
        {
            if(type == HiddenObjectSceneController.GameType.TimeAttack)
            {
                return SwrveConfig.Get<EconomyConfig>().GetHoStarTimeAttackFTUE2(score);
            }
            else
            {
                return SwrveConfig.Get<EconomyConfig>().GetHoStarFTUE2(score);
            }
        }
        else
        {
            if (type == HiddenObjectSceneController.GameType.TimeAttack)
            {
                return SwrveConfig.Get<EconomyConfig>().GetHoStarTimeAttack(score);
            }
            else
            {
                return SwrveConfig.Get<EconomyConfig>().GetHoStar(score);
            }            
        }
    }

    private static void UpdateHoMasterAchievement(ScoreData scoreData)
    {
        // Only a move from below 5 stars to 5 or more counts, e.g. 4 to 5 reports, while 5 to 5
        // reports nothing.
        if (scoreData.OldHoStarLevel >= 5)
        {
            return;
        }

        if (scoreData.NewHoStarLevel >= 5)
        {
            AchievementManager.ReportCountAchievementById("masterxhoseasy", 1);
            AchievementManager.ReportCountAchievementById("masterxhos_step2", 1);
            AchievementManager.ReportCountAchievementById("masterxhoshard", 1);
        }
    }

    private static void UpdateCompleteHoAchievement(ScoreData scoreData)
    {
        // Counts only a first completion, when the scene's previous star level is 0 or less.
        if (scoreData.OldHoStarLevel > 0)
        {
            return;
        }

        AchievementManager.ReportCountAchievementById("completexhoseasy", 1);
        AchievementManager.ReportCountAchievementById("completexhosmedium", 1);
        AchievementManager.ReportCountAchievementById("completexhoshard", 1);
    }

    private static void UpdateHighscoreAchievement(int highscoreDelta)
    {
        // A delta of zero or less adds nothing to the high score achievements.
        if (highscoreDelta <= 0)
        {
            return;
        }

        AchievementManager.ReportCountAchievementById("reachxpointsfromhighscoreeasy", highscoreDelta);
        AchievementManager.ReportCountAchievementById("reachxpointsfromhighscore_step2", highscoreDelta);
        AchievementManager.ReportCountAchievementById("reachxpointsfromhighscoremedium", highscoreDelta);
    }

    #region UTILS

    /// <summary>
    /// Rounds a score up to the next multiple of the interval, e.g. 23000 with 10000 gives 30000. A
    /// zero score or zero interval returns the score unchanged, which also avoids dividing by zero.
    /// </summary>
    private int GetScoreInterval(int score, int interval)
    {
        if (score == 0 || interval == 0)
        {
            return score;
        }

        return Mathf.CeilToInt((float)score / interval) * interval;
    }

    #endregion
}
