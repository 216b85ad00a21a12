using ArticyEngine.Structures;

[AssociatedArticyObject(typeof(MeetingDialog))]
public class MeetingDialogData : DialogData
{
    private const string TodoDetailsID = "TODO_DIALOG_MEETING_DETAILS";
    private const string TodoSummaryID = "TODO_DIALOG_MEETING_SUMMARY";

    public MeetingDialogData(MeetingDialog meeting) : base(meeting, meeting.FragmentName, TaskType.MeetingDialog, Scenes.DialogScene, meeting.Side)
    {
    }

    public MeetingDialog Meeting
    {
        get { return ArticyObject as MeetingDialog; }
    }

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Star;
    }

    public override int GetTaskCost()
    {
        return SwrveConfig.Get<WallConfig>().GetStarWallCost(Meeting.WallID);
    }

    public override string GetLongDescription()
    {
        return LocalizationManager.GetLocal(TodoDetailsID);
    }

    public override string GetSmallDescription()
    {
        return LocalizationManager.GetLocal(TodoSummaryID);
    }
}
