/*
 * Corrects a user's tutorial flags from their case progression strings. The constructor runs the
 * first pass at once on the FTUE_1 progression. The second pass needs its case name and task IDs
 * from config, so it runs immediately if SwrveDataManager already has data, and otherwise waits
 * for DataReceived. Both passes share mLearningByTaskId: the first pass creates it and the second
 * appends to it, so the first must run first. A flag whose task ID appears in the progression is
 * set to true, except SkipScoreScreen, which is set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CoreEngine.Loader;

// This class exists to fix a FTUE bug that exists on users DF at the time of its creation.
// This class aims to reset the learning value of learned tasks to true.
// Moreover, for users that ended or started the FTUE at somepoint in the DF, we also want to fix
// the learning value to false again.
public class FTUEDataFixer
{
    /// <summary>
    /// Pairs a task ID with the stored flag it controls. Setting Learning writes to the user's FTUE
    /// data.
    /// </summary>
    class TaskLearningPair{
        public string Uid;
        public Taldavex.Data.Datum<bool> Learning;

        public TaskLearningPair(string uid, Taldavex.Data.Datum<bool> learning){
            Uid = uid;
            Learning = learning;
        }
    }

    private const string FTUECompletedId   = "949730986";
    private const string MainMenuLearnedId = "996745457";
    private const string WorldMapLearnedId = "949730986";

    private SaveData.UserData mUser;
    private string mProgressionFtue;
    private string mProgressionFtue2;

    /// <summary>
    /// The first pass fills this list and the second extends it. FixLearning walks the whole list,
    /// so the second pass checks the first-pass pairs again against the second progression.
    /// </summary>
    private IList<TaskLearningPair> mLearningByTaskId;

    // FTUE 2 values
    private string mSkipScoreScreenId = "743189293";
    /// <summary>
    /// The first pass uses these defaults, including mSkipScoreScreenId above. InitFtue2Values
    /// overwrites all of them from config before the second pass.
    /// </summary>
    private string mTimeWallLearnedId = "1187316494";
    private string mResourceStarsLearnedId = "2828103233";
    private string mResourceExperienceLearnedId = "2153388592";
    private string mResourceEnergyLearnedId = "3224765452";
    private string mResourceCashLearnedId = "2450256078";
    private string mStrategicBoosterLearnedId = "2450256078";
    private string mTacticalBoosterLearnedId = "3941733521";

	public FTUEDataFixer(SaveData.UserData usr)
    {
        mUser = usr;
        FixFtue();
        // FixFtue2 unsubscribes itself on its first call, so a pending subscription runs it only
        // once.
        if (SwrveDataManager.IsDataReceived())
            FixFtue2();
        else
            SwrveDataManager.DataReceived += FixFtue2;
    }

    void FixFtue()
    {
        mProgressionFtue = mUser.GetCaseData("FTUE_1").Progression.Get();
        AssociateTaskIdsToLearningFtue();
        FixLearning(mProgressionFtue);
    }

    void FixFtue2()
    {
        SwrveDataManager.DataReceived -= FixFtue2;
        InitFtue2Values();
        AssociateTaskIdsToLearningFtue2();
        FixLearning(mProgressionFtue2);
    }

    void InitFtue2Values()
    {
        var mFtueFixerConfig = SwrveConfig.Get<FtueFixerConfig>();

        var caseName = mFtueFixerConfig.GetFtue2CaseName(mUser);
        // The second-pass progression is the FTUE2 case progression with the Case_Metzger_Hanging
        // progression appended. A task ID found in either case therefore counts.
        mProgressionFtue2 = mUser.GetCaseData(caseName).Progression.Get() +
                            mUser.GetCaseData("Case_Metzger_Hanging").Progression.Get();

        // This explicit cast throws InvalidCastException if the config instance for the case is
        // not a FtueFixerData.
        var instance = (FtueFixerConfig.FtueFixerData) mFtueFixerConfig.GetInstance(caseName);

        mSkipScoreScreenId = instance.SkipScoreScreenId;
        mTimeWallLearnedId = instance.TimeWallLearnedId;
        mResourceStarsLearnedId = instance.ResourceStarsLearnedId;
        mResourceExperienceLearnedId = instance.ResourceExperienceLearnedId;
        mResourceEnergyLearnedId = instance.ResourceEnergyLearnedId;
        mResourceCashLearnedId = instance.ResourceCashLearnedId;
        mStrategicBoosterLearnedId = instance.StrategicBoosterLearnedId;
        mTacticalBoosterLearnedId = instance.TacticalBoosterLearnedId;
    }

    void AssociateTaskIdsToLearningFtue()
    {
        var learningInfo = mUser.GetFTUEData();
        // Creating a new list here drops any earlier pairs. AssociateTaskIdsToLearningFtue2 only
        // appends, so it must run after this method.
        mLearningByTaskId = new List<TaskLearningPair>();
        Action<string, Taldavex.Data.Datum<bool>> addPair = (uid, datum) =>
        {
            mLearningByTaskId.Add(new TaskLearningPair(uid, datum));
        };

        addPair(FTUECompletedId, learningInfo.FTUECompleted);
        addPair(MainMenuLearnedId, learningInfo.MainMenuLearned);
        addPair(WorldMapLearnedId, learningInfo.WorldMapLearned);
    }

    void AssociateTaskIdsToLearningFtue2()
    {
        var learningInfo = mUser.GetFTUEData();
        Action<string, Taldavex.Data.Datum<bool>> addPair = (uid, datum) =>
        {
            mLearningByTaskId.Add(new TaskLearningPair(uid, datum));
        };

        addPair(mTimeWallLearnedId, learningInfo.TimeWallLearned);
        addPair(mResourceStarsLearnedId, learningInfo.ResourceStarsLearned);
        addPair(mResourceExperienceLearnedId, learningInfo.ResourceExperienceLearned);
        addPair(mResourceEnergyLearnedId, learningInfo.ResourceEnergyLearned);
        addPair(mResourceCashLearnedId, learningInfo.ResourceCashLearned);
        addPair(mStrategicBoosterLearnedId, learningInfo.StrategicBoosterLearned);
        addPair(mTacticalBoosterLearnedId, learningInfo.TacticalBoosterLearned);
    }

    void FixLearning(string progression)
    {
        foreach(var pair in mLearningByTaskId)
        {
            FixLearningForPair(progression, pair, learnedValue:true);
        }
        // SkipScoreScreen is checked on its own with the opposite target, so its flag goes to
        // false when its ID is present.
        FixLearningForPair(progression, new TaskLearningPair(mSkipScoreScreenId, mUser.GetFTUEData().SkipScoreScreen), false);
    }

    void FixLearningForPair(string progression, TaskLearningPair pair, bool learnedValue)
    {
        // Contains is a plain substring search on the progression string. The flag is written only
        // when it differs from the target. For example, with progression "a;b" and target true, a
        // pair with Uid "b" whose flag is false becomes true.
        if(progression.Contains(pair.Uid) && pair.Learning.Get() != learnedValue)
        {
            pair.Learning.Set(learnedValue);
        }
    }
}
