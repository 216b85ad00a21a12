/*
 * Keeps an ordered list of TaskData used as a stack, with the last element as the top. Pop and Top
 * read from the end, and FirstOf scans from top to bottom for the nearest task matching any of the
 * given types. Replace adopts the caller's list as the new stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskFlow
{
    private IList<TaskData> mTasksData = new List<TaskData>();

    public IList<TaskData> TasksData { get { return mTasksData; } }
	
	public bool IsEmpty { get { return mTasksData.Count == 0; } }

	/// <summary>
	/// Indexes Count - 1, so callers check IsEmpty first; on an empty list the index is -1.
	/// </summary>
	public TaskData Top { get { return mTasksData[mTasksData.Count-1]; } }

    /// <summary>
    /// With tasks [A, B, C] and C on top, the search checks C first and returns the first task that
    /// is an instance of any listed type. It returns null if none match or if no types are given.
    /// </summary>
    public TaskData FirstOf(params Type[] types)
    {
	    for (int i = mTasksData.Count - 1; i >= 0; i--)
	    {
		    TaskData taskData = mTasksData[i];
		    foreach (Type type in types)
		    {
			    if (type.IsInstanceOfType(taskData))
			    {
				    return taskData;
			    }
		    }
	    }
		return null;
    }

    public void Clear()
    {
		mTasksData.Clear();
    }

    public void Replace(IList<TaskData> newTasks)
    {
	    // The caller's list is stored as is, not copied; null becomes a new empty list.
	    mTasksData = newTasks ?? new List<TaskData>();
    }

    public TaskData Pop()
    {
		TaskData data = Top;
	    mTasksData.RemoveAt(mTasksData.Count - 1);
	    return data;
    }
}
