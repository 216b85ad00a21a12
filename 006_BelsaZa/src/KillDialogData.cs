using ArticyEngine.Structures;

[AssociatedArticyObject(typeof(KillDialog))]
public class KillDialogData : DialogData
{
    private const string TodoDetailsID = "TODO_DIALOG_KILL_DETAILS";
    private const string TodoSummaryID = "TODO_DIALOG_KILL_SUMMARY";

    public KillDialogData(KillDialog kill) : base(kill, kill.FragmentName, TaskType.KillDialog, Scenes.DialogScene, kill.Side)
    {
    }

    public int EnergyRewardAmount { get; set; }

    public bool IsVictimFreed
    {
        get
        {
            // True only for two task names, compared exactly, including case.
            return TaskName == "PD_Jean_Pierre_Lefebvre_Kill" || TaskName == "PD_Alex_Mitchell_Kill";
        }
    }

    public KillDialog Kill
    {
        get { return ArticyObject as KillDialog; }
    }

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Star;
    }

    public override int GetTaskCost()
    {
        return SwrveConfig.Get<WallConfig>().GetStarWallCost(Kill.WallID);
    }

    public override string GetLongDescription()
    {
        Entity entity = new Entity(Kill.TodoReference.Ref);
        return string.Format(LocalizationManager.GetLocal(TodoDetailsID), LocalizationManager.GetLocal(entity.TechnicalName));
    }

    public override string GetSmallDescription()
    {
        Entity entity = new Entity(Kill.TodoReference.Ref);
        return LocalizationManager.GetLocal(entity.TechnicalName);
    }
}
