/*
 * Keeps one shared on/off flag per strategic booster for the current hidden-object round. Other
 * code sets or clears the flags, reads them through isEnabled and BulletTimeSeconds, and LogEvent
 * sends one analytics event per enabled booster.
 */
using FenteRa.Analytics;
using System.Collections.Generic;

public class BoosterData
{
    /// <summary>
    /// Gives 5 seconds while BulletTime is enabled and 0 otherwise.
    /// </summary>
    public static float BulletTimeSeconds { get{ return isEnabled(BoosterType.BulletTime)? 5f : 0; } }

    /// <summary>
    /// Indexed by the integer value of BoosterType and shared by every caller.
    /// </summary>
    private static bool[] boosters = new bool[4];

    public static void DisableBoosters()
    {
        for (int i = 0; i < boosters.Length; i++ )
        {
            boosters[i] = false;
        }
    }

    public static bool isEnabled(BoosterType type)
    {
        return boosters[(int)type];
    }

    public static void Set(BoosterType type, bool value)
    {
        boosters[(int)type] = value;
    }

    /// <summary>
    /// hoName is not used. An event is sent only for flags that are true.
    /// </summary>
    public static void LogEvent(string hoName, string hoType)
    {
        for (int i = 0; i < boosters.Length; i++)
        {
            if (boosters[i])
            {
                var boosterType = (BoosterType)i;
                var keyValues = new Dictionary<string, object>
                {
                    { "Booster_Type", boosterType },
                    { "HO_Type", hoType }
                };

                FenteRaAnalytics.LogEvent("Boosters;Strategic;Used", keyValues);
            }
        }
    }
}
