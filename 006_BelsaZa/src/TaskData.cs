using System;
using ArticyEngine;
using ArticyEngine.Structures;
using UnityEngine;

/// <summary>
/// Base for every task the game can launch; it wraps one articy object and fixes its type, target
/// scene and side at construction.
/// </summary>
public abstract class TaskData
{
    #region PUBLIC TYPES

    public enum Side
    {
        Unspecified, // Ne devrait pas être utilisé.
        White,
        Black
    }

    public enum TaskType
    {
        Examination,
        HiddenObject,
        Dialog,
        StarWall,
        TimeWall,
        HiddenClue,
        Minigame,
        Case,
        KillDialog,
        ArrestDialog,
        MeetingDialog,
        JumpToScene,
        Cinematic,
        NextCase,
        None
    }

    #endregion

    #region CONSTANTS

    private const string mTodoSummary = "ToDoSummary";
    private const string mTodoDetails = "ToDoDetails";

    #endregion

    #region Properties

    public bool NeedToConfirmBeforeLoading;
    public bool Completed;

    protected TaskData(IArticyObject articyObject, string taskName, TaskType taskType, Scenes scene, sbyte sideByte)
    {
        ArticyObject = articyObject;
        TaskName = taskName;
        Type = taskType;
        Scene = scene;
        // A side byte of 0 is stored as White, so Unspecified never comes from the constructor.
        TaskSide = GetSideFromSByte(sideByte);
    }

    /// <summary>
    /// Articy object represented by this new TaskData
    /// </summary>
    public IArticyObject ArticyObject { get; private set; }

    /// <summary>
    /// Side of the mission (argument->support/opposition) discussion
    /// </summary>
    public Side TaskSide { get; protected set; }

    /// <summary>
    /// Important note while using this property:
    /// This name is 90% of time a technical name (ex: MAR_ENC_DIA_MarcSymptomeCachetPart1), but can be the name of the articy asset if the naming wasn't good in articy.
    /// You should add logic in the TaskData class if you need a more precise value, if the displayed LongDescription or SmallDescription is not what you want, or if you want to get a supported entity technical name.
    /// </summary>
    public string TaskName { get; protected set; }

    /// <summary>
    /// Tells what type of tasks this is. Different tasks obviously have a different behaviour in-game,
    /// in the case scene or when the player opens a minigame for example.
    /// </summary>
    public TaskType Type { get; set; }

    /// <summary>
    /// Returns the unique ID of this task. Simply uses the id of the articy object.
    /// </summary>
    public string UniqueID
    {
        get
        {
            // Launch tasks pass a null articy object, so they log an error and return an empty ID
            // here.
            if (ArticyObject != null)
            {
                return ArticyObject.Ref.ObjectId.ToString();
            }
            Debug.LogError("ArticyObject introuvable sur " + TaskName);
            return String.Empty;
        }
    }

    /// <summary>
    /// Name of the scene the player will be loaded in.
    /// </summary>
    public Scenes Scene { get; protected set; }

    /// <summary>
    /// Name of the bundle to load if there's one.
    /// </summary>
    public string BundleToLoad { get; protected set; }

    /// <summary>
    /// Only used in TodoSummary from the Worldmap.
    /// </summary>
    public string Description { get { return ArticyWrapper.ConvertArticyType<FlowFragmentExtension>(ArticyObject).Description; } }

    /// <summary>
    /// Only wall-like tasks override this; the default reports no tutorial.
    /// </summary>
    public virtual bool HasTutorial { get { return false; } }

    #endregion
    #region Helpers

    private static Side GetSideFromSByte(sbyte sideByte)
    {
        // Any non-zero byte is cast straight to Side, so 1 maps to White and 2 to Black.
        if (sideByte == 0) //unspecified
        {
            return Side.White;
        }
        return (Side)sideByte;
    }

    #endregion

    #region Virtuals

    /// <summary>
    /// The resource refunded if the wall is broken. It's the resource the wall costs.
    /// For TimeWalls, the cost is defined regarding each Wall data, and the logic is different.
    /// </summary>
    public virtual ResourceType GetRessourceType()
    {
        // Default for tasks that cost nothing to break; star-cost dialogs override it with Star.
        return ResourceType.None;
    }

    /// <summary>
    /// The value of the resource refunded if the wall is broken. It's the cost of the wall.
    /// For TimeWalls, the cost is defined in secs regarding each Wall data, and the logic is different.
    /// </summary>
    public virtual int GetTaskCost()
    {
        return 0;
    }

    /// <summary>
    /// The small description of what the mission is about. Used by most case asset names.
    /// Defined in the localization file according to the ToDo field in Articy.
    /// </summary>
    public virtual string GetSmallDescription()
    {
        return LocalizationManager.GetLocal(mTodoSummary, ArticyObject);
    }

    /// <summary>
    /// Used in Task session in the case editor. Technical detailed description of what the mission is about.
    /// Defined in the localization file according to the MissionDetails field in Articy.
    /// </summary>
    public virtual string GetLongDescription()
    {
        return LocalizationManager.GetLocal(mTodoDetails, ArticyObject);
    }

    public string GetTechnicalName()
    {
        // Throws if ArticyObject is null, as it is for launch tasks.
        Entity entity = new Entity(ArticyObject.Ref);
        return entity.TechnicalName;
    }

    /// <summary>
    /// Used only on Walls to get the tutorial object of this type
    /// </summary>
    public virtual System.Collections.Generic.IList<TutorialData> GetTutorials()
    {
        // Returns null rather than an empty list when there are no tutorials, so callers must
        // check for null.
        return null;
    }

    #endregion
}
