/*
 * Task data that jumps to a fixed scene and can carry tutorials gathered from the Articy jump
 * object at construction.
 */
using Access.Interop.Native;
using ArticyEngine.Structures;
using System.Collections.Generic;

[AssociatedArticyObject(typeof(JumpToScene))]
public class JumpToSceneData : TaskData
{
    private List<TutorialData> mTutorials;
    private bool mHasTutorial;

    public enum JumpScenes
    {
        MainMenu = 1,
        CaseScene = 2,
        WorldMap = 3
    }


    public JumpToSceneData(JumpToScene jump)
        : base(jump, jump.FragmentName, TaskType.JumpToScene, Scenes.SceneByName(((JumpScenes)jump.Scene).ToString()), 0)
    {
        PrepareTutorials();
    }

    public JumpToScene Jump
    {
        get
        {
            return ArticyObject as JumpToScene;
        }
    }

    public override bool HasTutorial
    {
        get
        {
            return mHasTutorial;
        }
    }

    public override IList<TutorialData> GetTutorials()
    {
        return mTutorials;
    }

    private void PrepareTutorials()
    {
        // Without a tutorial list mTutorials stays null, so GetTutorials returns null and
        // HasTutorial stays false.
        if (Jump.Tutorials == null || Jump.Tutorials.List == null)
        {
            return;
        }
        mTutorials = new List<TutorialData>();
        foreach (Reference tutorialRef in Jump.Tutorials.List)
        {
            ArticyEngine.Structures.Tutorial tutorial = new ArticyEngine.Structures.Tutorial(tutorialRef);
            mTutorials.Add(new TutorialData(tutorial));
        }
        mHasTutorial = mTutorials.Count > 0;
    }
}
