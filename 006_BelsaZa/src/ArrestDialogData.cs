using ArticyEngine.Structures;

[AssociatedArticyObject(typeof(ArrestDialog))]
public class ArrestDialogData : DialogData
{
    private const string TodoDetailsID = "TODO_DIALOG_ARREST_DETAILS";
    private const string TodoSummaryID = "TODO_DIALOG_ARREST_SUMMARY";

    public ArrestDialogData(ArrestDialog arrest) : base(arrest, arrest.FragmentName, TaskType.ArrestDialog, Scenes.DialogScene, arrest.Side)
    {
    }

    public ArrestDialog Arrest
    {
        get { return ArticyObject as ArrestDialog; }
    }

    public override string GetLongDescription()
    {
        Entity entity = new Entity(Arrest.TodoReference.Ref);
        return string.Format(LocalizationManager.GetLocal(TodoDetailsID), LocalizationManager.GetLocal(entity.TechnicalName));
    }

    public override string GetSmallDescription()
    {
        Entity entity = new Entity(Arrest.TodoReference.Ref);
        return LocalizationManager.GetLocal(entity.TechnicalName);
    }
}
