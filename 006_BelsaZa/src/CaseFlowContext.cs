/*
 * Holds the task the player is currently launching or playing, as one shared static instance. The
 * instance starts with no task, and only Clear and SetCurrent replace it, so Current is never
 * null. Every derived property reads MainTask and returns a fixed fallback when it is null. This
 * means callers can query the empty context without null checks. LaunchTask is stored on the
 * instance, so it is replaced together with the context. ToString picks a debug layout from Type.
 */
using System;
using UnityEngine;
using Taldavex.Data;
using Taldavex.Promise;

public class CaseFlowContext
{
    public CaseFlowContext(TaskData taskData)
    {
        MainTask = taskData;
    }

    #region Enums

    ////
    //// Public Enums
    ////

    public enum FlowType
    {
        None,
        HiddenObject,
        MiniGame,
        Unknown
    }

    #endregion

    #region Static
    ////
    //// Static Memebers
    ////

    private static CaseFlowContext mCurrent = new CaseFlowContext(null);


    /// <summary>
    /// The case number is not globalised so it must be saved down here.
    /// </summary>
	public static int CurrentCaseNumber
    {
        get;
        set;
    }
	
    /// <summary>
    /// Current context.
    /// </summary>
    public static CaseFlowContext Current
    {
        private set { mCurrent = value; }
        get { return mCurrent; }
    }
    #endregion

    #region Data members
    ////
    //// Data Members
    ////

    /// <summary>
    /// The main task for this context.  Progress updates will happen for this task.
    /// </summary>
    public TaskData MainTask { get; private set; }
    /// <summary>
    /// Some hidden object scenes use extra data from a launch task to configure
    /// themselves. Store this information here until we can apply it.
    /// </summary>
    public HoLaunchTask LaunchTask { get; set; }
    #endregion

    /// <summary>
    /// Replaces the context with a fresh empty one rather than null, so afterwards Name is null,
    /// Type is None and LaunchTask is dropped.
    /// </summary>
    public static void Clear()
    {
        Current = new CaseFlowContext(null);
    }

    /// <summary>
    /// Makes this instance the shared one; any LaunchTask already assigned to it becomes visible
    /// through Current.
    /// </summary>
    public void SetCurrent()
    {
        Current = this;
    }

	#region Properties
	////
	//// Properties
	////
	
	public string Name { get { return MainTask == null ? null : MainTask.TaskName; } }

    public TaskData.Side Side { get { return MainTask != null ? MainTask.TaskSide : TaskData.Side.Unspecified; } }

    /// <summary>
    /// Anything that is neither a minigame nor a hidden object scene yields Unknown, which ToString
    /// prints as an invalid type.
    /// </summary>
    public FlowType Type
    {
        get
        {
            if(MainTask == null)
            {
                return FlowType.None;
            }
            else if(MainTask is MinigameData)
            {
                return FlowType.MiniGame;
            }
            else if(MainTask is BaseHiddenObjectSceneData)
            {
                return FlowType.HiddenObject;
            }

            return FlowType.Unknown;
        }
    }

	/// <summary>
	/// With no task this falls back to the plain hidden object game type; otherwise the lookup is
	/// delegated to the scene controller.
	/// </summary>
	public HiddenObjectSceneController.GameType HoType
    {
        get
        {
            if(MainTask == null)
            {
                return HiddenObjectSceneController.GameType.HiddenObject;
            }

            return HiddenObjectSceneController.GetGameTypeFromTask(MainTask);
        }
    }

	/// <summary>
	/// Any task that is not a MinigameData, null included, gives Invalid; otherwise the stored
	/// number is cast straight to the enum.
	/// </summary>
	public MinigameData.MinigameType MinigameType
    {
        get
        {
            MinigameData data = MainTask as MinigameData;
            if(data == null)
            {
                return MinigameData.MinigameType.Invalid;
            }

            return (MinigameData.MinigameType)data.Minigame.MinigameType;
        }
    }

    /// <summary>
    /// Only a HiddenCluesData task counts; ToString uses this to append the new clue marker.
    /// </summary>
    public bool IsNewClue
    {
        get
        {
            return MainTask is HiddenCluesData;
        }
    }
    #endregion

    public override string ToString()
    {
        switch(Type)
        {
            case FlowType.None:
                return "[CaseFlowContext: None]";
            case FlowType.HiddenObject:
                // Argument 3 is the name, so a new-clue scene prints as "[CaseFlowContext (HO
                // name): side, type New clue!]".
                return string.Format("[CaseFlowContext (HO {3}): {0}, {1}{2}]", Side, HoType,
                                     IsNewClue ? " New clue!" : string.Empty, Name);
            case FlowType.MiniGame:
                return string.Format("[CaseFlowContext (MiniGame {2}): {0}, {1}]", Side, MinigameType, Name);
            default:
                return "[CaseFlowContext: INVALID TYPE]";
        }
    }
}
