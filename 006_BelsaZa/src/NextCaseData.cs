/*
 * Task data for moving on to the next case: it always uses the task name "NextCase", targets the
 * world map, loads no bundle, costs stars set by its wall, and shows fixed to-do texts. Tutorials
 * are copied from the Articy node at construction.
 */
using ArticyEngine.Structures;
using Access.Interop.Native;
using System.Collections.Generic;

[AssociatedArticyObject(typeof(NextCase))]
public class NextCaseData : TaskData
{
    private const string TodoDetailsID = "TODO_NEXTCASE_DETAILS";
    private const string TodoSummaryID = "TODO_NEXTCASE_SUMMARY";
    private IList<TutorialData> mTutorialData;

    public NextCaseData(NextCase nextCase)
        : base(nextCase, "NextCase", TaskType.NextCase, Scenes.WorldMap, nextCase.Side)
    {
        BundleToLoad = string.Empty;
        ExtractTutorial();
    }

    private void ExtractTutorial()
    {
        // The list is created before the null check, so HasTutorial and GetTutorials work even
        // when the Articy node has no tutorials.
        mTutorialData = new List<TutorialData>();
        if (NextCaseWall.Tutorials == null || NextCaseWall.Tutorials.List == null)
        {
            return;
        }
        foreach (Reference tutorialRef in NextCaseWall.Tutorials.List)
        {
            ArticyEngine.Structures.Tutorial tutorial = new ArticyEngine.Structures.Tutorial(tutorialRef);
            mTutorialData.Add(new TutorialData(tutorial));
        }
    }

    public NextCase NextCaseWall { get { return ArticyObject as NextCase; } }
    public override bool HasTutorial { get { return mTutorialData.Count > 0; } }

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Star;
    }

    public override int GetTaskCost()
    {
        return SwrveConfig.Get<WallConfig>().GetStarWallCost(NextCaseWall.WallID);
    }

    public override string GetLongDescription()
    {
        return LocalizationManager.GetLocal(TodoDetailsID);
    }

    public override string GetSmallDescription()
    {
        return LocalizationManager.GetLocal(TodoSummaryID);
    }

    public override IList<TutorialData> GetTutorials()
    {
        return mTutorialData;
    }
}
