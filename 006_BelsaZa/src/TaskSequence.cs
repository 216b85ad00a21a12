/*
 * Holds an ordered list of tasks: the first is the entry task and the last is the main task.
 * RemoveMainTask drops the last item, so the task before it becomes the new main task. On an empty
 * list, EntryTask and MainTask log an error and return null, and RemoveMainTask only logs.
 */
using System.Collections.Generic;

public class TaskSequence
{
    public List<TaskData> Tasks
    {
        get { return mTasks; }
        set { mTasks = value; }
    }

    public TaskData EntryTask
    {
        get
        {
            if (mTasks.Count == 0)
            {
                UnityEngine.Debug.LogError("Empty TaskData");
                return null;
            }

            return mTasks[0];
        }
    }

    public TaskData MainTask
    {
        get
        {
            if (mTasks.Count == 0)
            {
                UnityEngine.Debug.LogError("Emtpy TaskData");
                return null;
            }

            return mTasks[mTasks.Count - 1];
        }
    }

    public TaskSequence(List<TaskData> dataList)
    {
        // Keeps the caller's list rather than copying it, so changes made through either reference
        // show up in both.
        mTasks = dataList;
    }

    public TaskSequence(TaskSequence elementData)
    {
        // Copies the list itself, but the TaskData elements are still shared with the source.
        mTasks = new List<TaskData>(elementData.mTasks);
    }

    public void RemoveMainTask()
    {
        if (mTasks.Count == 0)
            UnityEngine.Debug.LogError("Emtpy TaskData");
        else
            mTasks.RemoveAt(mTasks.Count - 1);
    }

    private List<TaskData> mTasks = new List<TaskData>();
}
