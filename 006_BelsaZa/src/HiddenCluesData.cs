using ArticyEngine.Structures;

using Taldavex;

using System.Collections.Generic;

[AssociatedArticyObject(typeof(BaseHiddenClue))]
public class HiddenCluesData : BaseHiddenObjectSceneData
{
    //The Id on String Table of each language that will be display when Clue doesn't have a Detail.
    private const string TodoDetailsID = "TODO_HIDDEN_CLUE_DETAILS";
    //The Id on String Table of each language that will be display when Clue doesn't have a Summary.
    private const string TodoSummaryID = "TODO_HIDDEN_CLUE_SUMMARY";

    public HiddenCluesData(BaseHiddenClue hiddenClue) : base(hiddenClue, hiddenClue.FragmentName, TaskType.HiddenClue, Scenes.HiddenObjectScene, hiddenClue.Side)
    {
        BundleToLoad = hiddenClue.FragmentName;
        NeedToConfirmBeforeLoading = true;

        List<Entity> clues = hiddenClue.GetClues();
        List<string> clueStrings = new List<string>(clues.Count);

        foreach (Entity entity in clues)
        {
            clueStrings.Add("CL_" + entity.Name);
        }

        ClueNames = clueStrings.ToArray();
    }

    public BaseHiddenClue HiddenClue
    {
        get { return this.ArticyObject as BaseHiddenClue; }
    }

    public override sbyte Position { get { return this.HiddenClue.Position; } }

    public bool IsExotic { get { return ((this.Position % 3) == 0); } }

    public string[] ClueNames { get; private set; }

    public override bool HasTutorial
    {
        get { return this.HiddenClue.Tutorials != null && (this.HiddenClue.Tutorials.List != null) && (this.HiddenClue.Tutorials.List.Count > 0); }
    }

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Energy;
    }

    public override int GetTaskCost()
    {
        if (TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(this.TaskName).IsMasterized.Value)
        {
            return SwrveConfig.Get<EconomyConfig>().HoMasterEnergyCost;
        }

        return SwrveConfig.Get<EconomyConfig>().HoEnergyCost;
    }

    public override IList<TutorialData> GetTutorials()
    {
        if (this.HiddenClue.Tutorials == null || this.HiddenClue.Tutorials.List == null)
        {
            return null;
        }

        //Get the available tutorials from list to avoid crashing when sending null.
        List<TutorialData> available = new List<TutorialData>();

        foreach (Access.Interop.Native.Reference reference in this.HiddenClue.Tutorials.List)
        {
            ArticyEngine.Structures.Tutorial tutorial = new ArticyEngine.Structures.Tutorial(reference);
            available.Add(new TutorialData(tutorial));
        }

        return available;
    }

    public override string GetLongDescription()
    {
        Entity entity = new Entity(this.HiddenClue.Ref);

#if NO_LOC
            return string.Format(TodoDetailsID, entity.Name);
#else
        return string.Format(LocalizationManager.GetLocal(TodoDetailsID), LocalizationManager.GetLocal(entity.TechnicalName));
        
#endif
    }

    public override string GetSmallDescription()
    {
        Entity entity = new Entity(this.HiddenClue.Ref);

#if NO_LOC
        return entity.Name;
#else
        return LocalizationManager.GetLocal(entity.TechnicalName);
#endif
    }
}
