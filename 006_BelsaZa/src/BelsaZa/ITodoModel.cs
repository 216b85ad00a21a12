using System;
using BelsaZa;
using CoreEngine.Loader;
using System.Collections.Generic;
using Minigames;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Todo model Interface.
/// </summary>
public interface ITodoModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Occurs when data is ready.
	/// </summary>
	event Action OnDataReady;

	/// <summary>
	/// Occurs when completing next case from TODO test.
	/// </summary>
	event Action OnCompleteNextCase;

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ITodoModel"/> is controller ready.
	/// </summary>
	/// <value><c>true</c> if is controller ready; otherwise, <c>false</c>.</value>
	bool IsControllerReady { get; set; }

    /// <summary>
    /// Flag only; the shown interface gives no rule for what it limits, so check its implementation
    /// before relying on it.
    /// </summary>
    bool CheatDialogOnly { get; set; }

	/// <summary>
	/// Gets the tasks elements.
	/// </summary>
	/// <returns>A dictionary containing TaskButtons as keys and TaskSequences as values.</returns>
	Dictionary<string, TaskSequence> GetTasks();

	/// <summary>
	/// Sets up the tasks.
	/// </summary>
	/// <param name="currentTasks">Current tasks.</param>
	void SetTasks(List<IList<TaskData>> currentTasks);

	/// <summary>
	/// Start the specified tasks.
	/// </summary>
	/// <param name="tasks">Tasks.</param>
	void StartTasks(List<TaskData> tasks, bool forceFree);

	/// <summary>
	/// Plays the consumption animation of one of the resources.
	/// </summary>
	/// <param name="resourcesType">Resources type.</param>
	/// <param name="cost">Cost.</param>
	/// <param name="onAnimEnded">On animation ended.</param>
	void PlaySpendResourcesAnim(ResourceType resourcesType, int cost, Action onAnimEnded);

    /// <summary>
    /// Gets the stars effective to unlock current case.
    /// </summary>
    /// <returns>The stars to get.</returns>
    int GetStarsToGet();

    /// <summary>
    /// Gets the stars available to unlock current case.
    /// </summary>
    /// <returns>The available stars left.</returns>
    int GetAvailableStarsLeft();

    /// <summary>
    /// Raised when a consumable is bought.
    /// </summary>
    /// <param name="pack">Pack.</param>
    /// <param name="callbackOnComplete">Callback on complete.</param>
    void OnConsumableBought(EconomyConfig.EnergyPack pack, Action callbackOnComplete);

    /// <summary>
    /// Raised when a resource cannot be paid.
    /// </summary>
    /// <param name="resourceType">Resource type.</param>
    /// <param name="callbackOnclosePopup">Callback on click close popup</param>
    void OnResourceLacking(ResourceType resourceType, Action callbackOnclosePopup);

    /// <summary>
    /// Raised when a To Do task has been completed.
    /// </summary>
    void OnTaskCompleted();

    /// <summary>
    /// Call when the Seeker case is completed.
    /// </summary>
    void OnCaseCompleted();

    /// <summary>
    /// Call when the user want to pay the active repare card with one play earned.
    /// </summary>
    /// <param name="callback">Callback once animations end.</param>
    void PayTimeWallWithStar(Action callback);

    /// <summary>
    /// Gets a bool if you can buy a consumable to complete the next free task.
    /// </summary>
    /// <returns><c>true</c> if a consumable can be added; otherwise, <c>false</c>.</returns>
    /// <param name="hasJustFinishCase">True if JustFinishedCase.</param>
    bool CanConsumableBeAdded(bool hasJustFinishCase);

    /// <summary>
    /// Gets a value indicating whether the option to auto-add consumables in To Do is activated.
    /// </summary>
    /// <value><c>true</c> if autp-add is active; otherwise, <c>false</c>.</value>
    bool IsAutoAddConsumableCheatActive();

    /// <summary>
    /// Gets a value indicating whether the option to auto-complete unavailable Todo tasks is activated.
    /// </summary>
    /// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
    bool IsAutoCompleteTodoActive();

    /// <summary>
    /// Activates the auto-add consumable button at the To Do.
    /// </summary>
    /// <param name="autoAdd">If set to <c>true</c> automatically add consumables.</param>
    void CheatAutoAddConsumables(bool autoAdd);

    /// <summary>
    /// Activates the auto-complete TODO feature.
    /// </summary>
    /// <param name="autoComplete">If set to <c>true</c> auto complete.</param>
    void CheatAutoCompleteTodo(bool autoComplete);

    /// <summary>
    /// Called for a To Do element when auto-complete handles it; pairs with
    /// IsAutoCompleteTodoActive and CheatAutoCompleteTodo.
    /// </summary>
    void OnAutoComplete(ToDoElement element);

    /// <summary>
    /// Counterpart of the view's OnUnlockLKAvailable event; the model is told once the user has
    /// interacted with everything available.
    /// </summary>
    void NotifyLKAvailable();
}
}
