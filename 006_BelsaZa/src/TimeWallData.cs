/*
 * Task data for a time wall, which is an observation wall or a physical (process) wall according
 * to its Articy type. The type picks the title reference and the localization key used for both
 * the long description and the backend notification text. The cost is the wall length from the
 * wall config, with no refundable resource. Tutorials are built from the wall's Articy tutorial
 * references.
 */
using ArticyEngine.Structures;

[AssociatedArticyObject(typeof(BaseTimeWall))]
public class TimeWallData : TaskData
{
    #region EXTERNAL CONST

    private const string mObservationRef = "Observe";
    private const string mPhysicalRef = "Process";

    //Personal todos in frontend
    private const string TodoDetailsIDObservation = "TODO_TIMEWALL_OBSERVATION_COMPLETE";
    private const string TodoDetailsIDAnalyse = "TODO_TIMEWALL_ANALYSE_COMPLETE";

    //Random todos "unlocked !" from the backend
    private const string NotificationSuffix = "_NOTIFICATION";

    #endregion

    #region Enums

    public enum TimeWallType
    {
        Physical,
        Observation
    }

    #endregion

    #region Shortcuts

    public BaseTimeWall TimeWall
    {
        get { return ArticyObject as BaseTimeWall; }
    }

    #endregion

    #region Overrides

    public override bool HasTutorial
    {
        // Any level may be missing, so each one is checked before counting.
        get { return TimeWall.Tutorials != null && TimeWall.Tutorials.List != null && TimeWall.Tutorials.List.Count > 0; }
    }

    #endregion

    #region GetMethods (Used in the game's logic)

    /// <summary>
    /// Returns the timewall type from Articy according to the timewall data
    /// </summary>
    /// <returns>Observation or Physical.</returns>
    public TimeWallType GetTimeWallType()
    {
        // Articy types start at 1: type 1 maps to Physical and type 2 to Observation.
        return (TimeWallType)(TimeWall.Type - 1);
    }

    public string GetTimeWallTitle()
    {
        switch (GetTimeWallType())
        {
            case TimeWallType.Observation:
                return mObservationRef;
            case TimeWallType.Physical:
                return mPhysicalRef;
            // Any other value falls back to the physical title.
            default:
                return mPhysicalRef;
        }
    }

    #endregion

    #region GetMethods (Used in the view)

    public override ResourceType GetRessourceType()
    {
        return ResourceType.None;
    }

    public override int GetTaskCost()
    {
        // The length is read from the wall config for this WallID and converted to int.
        return (int) SwrveConfig.Get<WallConfig>().GetTimeWallLenght(TimeWall.WallID);
    }

    public override System.Collections.Generic.IList<TutorialData> GetTutorials()
    {
        // Missing tutorials give null, while an empty reference list gives an empty list. Callers
        // can check HasTutorial first.
        if (TimeWall.Tutorials == null || TimeWall.Tutorials.List == null)
        {
            return null;
        }
        else
        {
            System.Collections.Generic.List<TutorialData> list = new System.Collections.Generic.List<TutorialData>();
            foreach (Access.Interop.Native.Reference cur in TimeWall.Tutorials.List)
            {
                ArticyEngine.Structures.Tutorial curTutorial = new ArticyEngine.Structures.Tutorial(cur);
                list.Add(new TutorialData(curTutorial));
            }
            return list;
        }
    }

    public override string GetLongDescription()
    {
        return LocalizationManager.GetLocal(GetTimeWallLocal());
    }

    public string GetNotificationText()
    {
        return LocalizationManager.GetLocal(GetTimeWallLocal() + NotificationSuffix);
    }

    private string GetTimeWallLocal()
    {
        if (GetTimeWallType() == TimeWallType.Observation)
        {
            return TodoDetailsIDObservation;
        }
        // Every wall that is not an observation wall uses the analysis key.
        return TodoDetailsIDAnalyse;
    }

    #endregion

    public TimeWallData(BaseTimeWall timeWall) : base(timeWall, timeWall.FragmentName, TaskType.TimeWall, Scenes.Wall,
        timeWall.Side)
    {
    }
}
