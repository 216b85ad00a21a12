/*
 * Task data for a star wall that gates the next chapter or an LK chapter: it targets the Wall
 * scene, needs no bundle, costs nothing, and counts as completed from the moment it is created.
 * Its to-do texts depend on whether the wall is the LK wall, and LK tutorials are only gathered
 * once per run.
 */
using ArticyEngine.Structures;
using Access.Interop.Native;
using System.Collections.Generic;
using System.Text.RegularExpressions;

[AssociatedArticyObject(typeof(BaseStarsWall))]
public class StarWallData : TaskData
{
    private const string StarWallTaskName = "StarWall";
    private const string LKWallIdName = "ChapterLK";
    private const string Chapter2IDName = "Chapter2";
    private const string Chapter3IDName = "Chapter3";

    private const string TodoDetailsIDNextChapter = "TODO_NEXTCHAPTER_DETAILS";
    private const string TodoSummaryIDNextChapter = "TODO_NEXTCHAPTER_SUMMARY";
    private const string TodoDetailsIDNextChapterUnlockLK = "TODO_NEXTCHAPTER_UNLOCK_LK_DETAILS";
    private const string TodoSummaryIDNextChapterUnlockLK = "TODO_NEXTCHAPTER_UNLOCK_LK_SUMMARY";
    private const string TodoDetailsIDNextChapterLK = "TODO_NEXTCHAPTER_LK_DETAILS";
    private const string TodoSummaryIDNextChapterLK = "TODO_NEXTCHAPTER_LK_SUMMARY";
    private IList<TutorialData> mTutorialData;


    public StarWallData(BaseStarsWall starWall)
        : base(starWall, StarWallTaskName, TaskType.StarWall, Scenes.Wall, starWall.Side)
    {
        BundleToLoad = string.Empty; //No need to load a SceneAsset for this scene
        Completed = true; //This node doesn't need to be completed to unlock other nodes
        ExtractTutorial();
    }

    /// <summary>
    /// Static, so it is shared by all StarWallData instances and lasts for the life of the app
    /// domain.
    /// </summary>
    private static bool mLKUnlockLearned = false;
    private void ExtractTutorial()
    {
        mTutorialData = new List<TutorialData>();
        if (StarWall.Tutorials == null || StarWall.Tutorials.List == null)
        {
            return;
        }

        //As we never remove tutorial, we want to skip the tutorial instead if we already told the player about.
        if(IsLK)
        {
            // Only the first LK wall built with a tutorial list gets its tutorials; later LK walls
            // return with an empty list, while non-LK walls always get theirs.
            if(mLKUnlockLearned)
            {
                return;
            }
            mLKUnlockLearned = true;
        }

        foreach (Reference tutorialRef in StarWall.Tutorials.List)
        {
            ArticyEngine.Structures.Tutorial tutorial = new ArticyEngine.Structures.Tutorial(tutorialRef);
            mTutorialData.Add(new TutorialData(tutorial));
        }
    }

    public BaseStarsWall StarWall { get { return ArticyObject as BaseStarsWall; } }

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Star;
    }

    public override int GetTaskCost()
    {
        return 0;
    }

    public bool IsLK
    {
        get
        {
            // The wall counts as the LK wall only when its WallID is exactly "ChapterLK".
            return StarWall.WallID == LKWallIdName;
        }
    }

    public override string GetLongDescription()
    {
        return GetDescription(TodoDetailsIDNextChapterUnlockLK, TodoDetailsIDNextChapterLK, TodoDetailsIDNextChapter);
    }

    public override string GetSmallDescription()
    {
        return GetDescription(TodoSummaryIDNextChapterUnlockLK, TodoSummaryIDNextChapterLK, TodoSummaryIDNextChapter);
    }

    private string GetDescription(string unlockLK, string nextLK, string nextChapter)
    {
        if(IsLK)
        {
            var entity = new Entity(StarWall.Ref);
            // Takes the first run of digits in the entity name, so "LK2" gives "2" and "LK12"
            // gives "12".
            string currentLKChapter = Regex.Match(entity.Name, @"\d+").Value; //We get LK1, so we want to extract 1
            // LK chapter 1 shows the unlock text unformatted; any other number is inserted into
            // the next-LK template.
            if(currentLKChapter == "1")
            {
                return LocalizationManager.GetLocal(unlockLK);
            }
            else
            {
                return  string.Format(LocalizationManager.GetLocal(nextLK), currentLKChapter);
            }
        }
        else
        {
            //Will show next chapter beginning
            int nextChapterNumber = 2;
            // Only the "Chapter3" wall shows 3; every other non-LK wall, whatever its ID, shows
            // chapter 2.
            if(StarWall.WallID == Chapter3IDName)
            {
                nextChapterNumber = 3;
            }

            return string.Format(LocalizationManager.GetLocal(nextChapter), nextChapterNumber);
        }
    }

    public override IList<TutorialData> GetTutorials()
    {
        return mTutorialData;
    }
}
