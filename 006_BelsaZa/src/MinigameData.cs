/*
 * Task data for a minigame: it costs stars according to its wall, and builds its to-do texts from
 * localized templates. Each template is filled with either an override locale keyed on the
 * minigame's technical name or the name of its first input object.
 */
using ArticyEngine;
using ArticyEngine.Structures;

[AssociatedArticyObject(typeof(Minigame))]
public class MinigameData : TaskData
{
    public enum MinigameType
    {
        Invalid = 0,
        FindObject,
        ExtractSubstance,
        IsolateSubstance,
        ExtractInfo,
        StealInfo,
        LogicLink,
        /// <summary>
        /// Max aliases LogicLink, the last real type; FindObject through LogicLink count up from 1.
        /// </summary>
        Max = LogicLink
    }

    private const string MinigameSearchTodoLocaleIDDetails = "TODO_MINIGAME_SEARCH_DETAILS";
    private const string MinigameSearchTodoLocaleIDSummary = "TODO_MINIGAME_SEARCH_SUMMARY";
    private const string MinigameExamineTodoLocaleIDDetails = "TODO_MINIGAME_EXAMINE_DETAILS";
    private const string MinigameExamineTodoLocaleIDSummary = "TODO_MINIGAME_EXAMINE_SUMMARY";
    private const string SummaryOverride = "ToDoSummaryOverride";
    private const string DetailsOverride = "ToDoDetailsOverride";

    public MinigameData(Minigame minigame)
        : base(minigame, minigame.FragmentName, TaskType.Minigame, Scenes.MinigameScene, minigame.Side)
    {

    }

    public Minigame Minigame
    {
        get
        {
            return ArticyObject as Minigame;
        }
    }

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Star;
    }

    public override int GetTaskCost()
    {
        return SwrveConfig.Get<WallConfig>().GetStarWallCost(Minigame.WallID);
    }

    public override string GetLongDescription()
    {
        string ret = string.Empty;
        // StealInfo minigames use the search template, and every other type uses the examine
        // template.
        if (Minigame.MinigameType == (int)MinigameType.StealInfo)
        {
            ret = LocalizationManager.GetLocal(MinigameSearchTodoLocaleIDDetails);
        }
        else
        {
            ret = LocalizationManager.GetLocal(MinigameExamineTodoLocaleIDDetails);
        }
        if (Minigame.ToDoDetailsOverride != null)
        {
            Entity target = new Entity(Minigame.Ref);
            return string.Format(ret, LocalizationManager.GetLocal(string.Format("{0}.{1}", target.TechnicalName, DetailsOverride)));
        }
        var inputObjects = Minigame.InputObjects.Deserialize<Entity>();
        string targetName = string.Empty;
        // Only the first input object names the target; with no inputs targetName stays empty.
        if (inputObjects.Count > 0)
            targetName = inputObjects[0].TechnicalName;

        return string.Format(ret, LocalizationManager.GetLocal(targetName));
    }

    public override string GetSmallDescription()
    {
        // Unlike the long description, the summary uses no template: it is either the override
        // locale or the target's locale alone.
        if (Minigame.ToDoSummaryOverride != null)
        {
            Entity target = new Entity(Minigame.Ref);
            return LocalizationManager.GetLocal(string.Format("{0}.{1}", target.TechnicalName, SummaryOverride));
        }

        string targetName = string.Empty;
        var inputObjects = Minigame.InputObjects.Deserialize<Entity>();
        if (inputObjects.Count > 0)
            targetName = inputObjects[0].TechnicalName;

        return LocalizationManager.GetLocal(targetName);
    }
}
