using ArticyEngine.Structures;

[AssociatedArticyObject(typeof(ExaminationDialog))]
public class ExaminationData : DialogData
{
    private const string TodoDetailsID = "TODO_DIALOG_EXAMINATION_DETAILS";
    private const string TodoSummaryID = "TODO_DIALOG_EXAMINATION_SUMMARY";

    public ExaminationData(ExaminationDialog examination) : base(examination, examination.FragmentName, TaskType.Examination, Scenes.DialogScene, examination.Side)
    {
    }

    public ExaminationDialog Examination
    {
        get { return ArticyObject as ExaminationDialog; }
    }

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Star;
    }

    public override int GetTaskCost()
    {
        return SwrveConfig.Get<WallConfig>().GetStarWallCost(Examination.WallID);
    }

    public override string GetLongDescription()
    {
        Entity entity = new Entity(Examination.TodoReference.Ref);
        // An empty suffix passes empty strings as both separator and suffix, so the text ends at
        // the name.
        if (string.IsNullOrEmpty(Examination.TodoSuffix))
        {
            return string.Format(LocalizationManager.GetLocal(TodoDetailsID), LocalizationManager.GetLocal(entity.TechnicalName), string.Empty, string.Empty);
        }
        return string.Format(LocalizationManager.GetLocal(TodoDetailsID), LocalizationManager.GetLocal(entity.TechnicalName), " ", LocalizationManager.GetLocal(Examination.TodoSuffix));
    }

    public override string GetSmallDescription()
    {
        Entity entity = new Entity(Examination.TodoReference.Ref);
        return LocalizationManager.GetLocal(entity.TechnicalName);
    }
}
