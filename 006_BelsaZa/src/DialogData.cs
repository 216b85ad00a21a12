using ArticyEngine;
using ArticyEngine.Structures;
using System.Collections.Generic;

[AssociatedArticyObject(typeof(BaseDialogue))]
public class DialogData : TaskData
{
    private const string TodoDetailsID = "TODO_DIALOG_DETAILS";
    private const string TodoSummaryID = "TODO_DIALOG_SUMMARY";

    /// <summary>
    /// Subclasses use this constructor to pass their own task type. The object must be an
    /// IArticyDialog for the contents lookup.
    /// </summary>
    public DialogData(IArticyObject articyObject, string taskName, TaskType taskType, Scenes scene, sbyte sideByte) :
        base(articyObject, taskName, taskType, scene, sideByte)
    {
        BundleToLoad = "Dialog";
        DialogContentList = DialogHelper.GetDialogContents(articyObject as IArticyDialog);
    }

    public DialogData(BaseDialogue dialog) : base(dialog, dialog.FragmentName, TaskType.Dialog, Scenes.DialogScene, dialog.Side)
    {
        BundleToLoad = "Dialog";
        DialogContentList = DialogHelper.GetDialogContents(dialog);
    }

    public BaseDialogue BDialogue
    {
        get { return ArticyObject as BaseDialogue; }
    }

    public IList<IArticySubDialog> DialogContentList { get; protected set; }

    public IArticyDialog Dialog
    {
        get { return ArticyObject as IArticyDialog; }
    }

    public string Background
    {
        get
        {
            List<string> backgrounds = Dialog.GetBackgrounds();
            // Only the first background is used, and an empty list gives an empty string.
            return backgrounds.Count > 0 ? backgrounds[0] : string.Empty;
        }
    }

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Star;
    }

    public override int GetTaskCost()
    {
        return SwrveConfig.Get<WallConfig>().GetStarWallCost(Dialog.WallID);
    }

    public override string GetLongDescription()
    {
        Entity entity = new Entity(BDialogue.TodoReference.Ref);
        // The template takes three arguments: name, separator and suffix. With no suffix, both
        // separator and suffix are empty, so no trailing space is left. Otherwise a single space
        // joins the name and the localized suffix.
        if (string.IsNullOrEmpty(BDialogue.TodoSuffix))
        {
            return string.Format(LocalizationManager.GetLocal(TodoDetailsID), LocalizationManager.GetLocal(entity.TechnicalName), string.Empty, string.Empty);
        }
        return string.Format(LocalizationManager.GetLocal(TodoDetailsID), LocalizationManager.GetLocal(entity.TechnicalName), " ", LocalizationManager.GetLocal(BDialogue.TodoSuffix));
    }

    public override string GetSmallDescription()
    {
        Entity entity = new Entity(BDialogue.TodoReference.Ref);
        return LocalizationManager.GetLocal(entity.TechnicalName);
    }
}
