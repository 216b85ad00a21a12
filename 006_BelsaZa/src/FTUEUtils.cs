/*
 * Answers first-time-user-experience questions from the current user's save data and can mark that
 * experience as done.
 */
using SaveData;
using UnityEngine;

public class FTUEUtils
{
    public const string Ftue2Part2CaseName = "Case_Metzger_Hanging";

    public const string FtueCaseName = "FTUE_1";
    public const string FtueCaseNameTag = "ftue";

    /// <summary>
    /// IsFtueActivated is always true, so both completion checks always read the save data.
    /// </summary>
    public static bool IsFtueCompleted
    {
        get
        {
            bool lFtueActivated = IsFtueActivated;
            if(lFtueActivated)
            {
                return FTUEData.FTUECompleted.Get();
            }
            return true;
        }
    }

    public static bool IsFtue2Completed
    {
        get
        {
            bool lFtueActivated = IsFtueActivated;
            if (lFtueActivated)
            {
                return FTUEData.IsLearningCompleted();
            }
            return true;
        }
    }

    public static bool IsFtueActivated
    {
        get
        {
            return true;
        }
    }


    /// <summary>
    /// Null until TaldavexSingleton.Context exists. Callers must handle that or expect a null
    /// dereference.
    /// </summary>
    public static FTUEData FTUEData
    {
        get
        { 
            if(TaldavexSingleton.Context == null)
            {
                return null;
            }
            return TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData();
        }
    }

    /// <summary>
    /// Lowercases the case name and checks for the tag, so "FTUE_1" matches through "ftue_1".
    /// </summary>
    public static bool IsInFTUECase
    {
        get { return NavigationController.CurrentCase.ToLower().Contains(FtueCaseNameTag); }
    }
    
    /// <summary>
    /// Sets both completion flags in the save data and also stores 1 under the PlayerPrefs key
    /// "FTUECompleted".
    /// </summary>
    public static void SkipFTUE()
    {
        FTUEData lFTUEData = FTUEData;
        lFTUEData.FTUECompleted.Set(true);
        lFTUEData.TimeWallLearned.Set(true);
        PlayerPrefs.SetInt("FTUECompleted", 1);
    }
}
