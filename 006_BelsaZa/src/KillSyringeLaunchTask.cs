/*
 * Syringe minigame launch for a kill dialog, forced to the black side, with asset names derived
 * from the kill task name.
 */
using System.Text.RegularExpressions;

public class KillSyringeLaunchTask : MinigameLaunchTask 
{
    public KillSyringeLaunchTask(KillDialogData killTaskData) : base(killTaskData)
    {
        TaskSide = Side.Black;

        // Drops the first three characters, then any trailing "_digits" or "_kill" in any case.
        // For example, "PD_Suspect_02" gives "Suspect".
        KillerAssetName = Regex.Replace(killTaskData.TaskName.Substring(3), @"_(?:\d+|kill)$", string.Empty, RegexOptions.IgnoreCase);
        KillerVignetteName = "VG_" + KillerAssetName;
        PrefabName = string.Format("PD_{0}_Syringe", KillerAssetName);

        KillerName = killTaskData.GetSmallDescription();
    }

    public string KillerName { get; set; }
    public string KillerAssetName { get; set; }
    public string KillerVignetteName { get; set; }
}
