/*
 * Launch task that wraps a hidden object scene task together with a resource payload. It copies
 * the wrapped task's side and bundle and forwards its name and tutorials. At construction it
 * snapshots the Articy progression, so CancelPayload can cancel the payload and roll the
 * progression back, while ApplyPayload only applies the payload.
 */
using System.Collections.Generic;

public class HoLaunchTask : TaskData
{
    #region Private Members

    private TaskData mHiddenObjectSceneTask;
    private ResourcePayload mPayload;
    private string mProgression = string.Empty;

    #endregion

    public HoLaunchTask(TaskData hiddenObjectTask, ResourcePayload payload) : base(null, "HOLaunchTask", TaskType.HiddenObject, Scenes.HiddenObjectScene, (sbyte)hiddenObjectTask.TaskSide)
    {
        mPayload = payload;
        mProgression = ArticyEngine.ArticyWrapper.GetProgression();
        mHiddenObjectSceneTask = hiddenObjectTask;

        BundleToLoad = hiddenObjectTask.BundleToLoad;
    }

    #region Properties

    public string HiddenObjectSceneName { get { return mHiddenObjectSceneTask.TaskName; } }

    public override bool HasTutorial { get { return mHiddenObjectSceneTask.HasTutorial; } }

    #endregion

    #region Public Interface

    public void ApplyPayload()
    {
        if (mPayload != null)
            mPayload.Apply();
    }

    public void CancelPayload()
    {
        if (mPayload != null)
            mPayload.Cancel();

        // If no snapshot was taken, the current progression is left as is. Otherwise it is reset
        // before the saved one is set.
        if (!string.IsNullOrEmpty(mProgression))
        {
            ArticyEngine.ArticyWrapper.ResetProgression();
            ArticyEngine.ArticyWrapper.SetProgression(mProgression);
        }
    }

    public HiddenObjectSceneController.GameType GetHoType()
    {
        // Only exotic scene data asks the controller for its game type. Every other task is a
        // plain hidden object game.
        if (mHiddenObjectSceneTask is HiddenObjectExoticSceneData)
        {
            return HiddenObjectSceneController.GetGameTypeFromTask(mHiddenObjectSceneTask);
        }
        return HiddenObjectSceneController.GameType.HiddenObject;
    }

    public string GetHiddenObjectName()
    {
        if (mHiddenObjectSceneTask != null)
        {
            return mHiddenObjectSceneTask.TaskName;
        }
        return null;
    }

    public override IList<TutorialData> GetTutorials()
    {
        return mHiddenObjectSceneTask.GetTutorials();
    }

    #endregion
}
