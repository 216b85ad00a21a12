using System;
using System.Collections.Generic;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// To Do view.
/// </summary>
public interface ITodoView : IGUIView
{
	/// <summary>
	/// Occurs when the user starts tasks.
	/// </summary>
	event Action<List<TaskData>, bool> OnStartTasks;

	/// <summary>
	/// Occurs when it's time to play spending resources animation.
	/// </summary>
	event Action<ResourceType, int, Action> PlaySpendResourcesAnim;

    /// <summary>
	/// Occurs when a user has interacted with everything available.
	/// </summary>
    event Action OnUnlockLKAvailable;

    /// <summary>
    /// Initializes the task view.
    /// </summary>
    void Initialize();

    /// <summary>
    /// PostCondition: Tasks are initialized with a test behaviour.
    /// </summary>
    void CompleteNextCase();
}
}
