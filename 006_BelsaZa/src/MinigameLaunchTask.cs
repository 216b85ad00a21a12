/// <summary>
/// Launches a minigame on the white side; the prefab defaults to the source task's name.
/// </summary>
public class MinigameLaunchTask : TaskData
{
    public string PrefabName { get; set; }

    public MinigameLaunchTask(TaskData taskData) : base (null, taskData.TaskName, TaskType.Minigame, Scenes.MinigameScene, 0)
	{
        PrefabName = taskData.TaskName;
	}
}
