using BelsaZa;
using Taldavex;
using System.Collections.Generic;
using System;

namespace BelsaZa
{
	/// <summary>
	/// The To Do presenter links the view and the persistant data.
	/// </summary>
	public sealed class TodoPresenter : GUIPresenter
	{
		#region Life cycle

		/// <summary>
		/// Both accessors use "as", so a view or model of another type comes back as null.
		/// </summary>
		private ITodoView View
		{	
			get { return mView as ITodoView; }
		}

		private ITodoModel Model
		{
			get { return mModel as ITodoModel; }
		}

	    /// <summary>
	    /// New tasks are allowed only once the model reports that the investigation controller is
	    /// ready.
	    /// </summary>
	    public bool CanNewTaskBeAdded
	    {
	        get { return Model.IsControllerReady; }
	    }

		/// <summary>
		/// Cheat allowing player to play case without Minigame Ho and energy
		/// </summary>
		public bool CheatDialogOnly
		{
			get { return Model.CheatDialogOnly; }
			set { Model.CheatDialogOnly = value; }
		}

	    public override void OnViewConnected()
	    {
	        base.OnViewConnected();
	        // Callbacks are wired only after the view connects, because they hook into view
	        // events.
	        RegisterCallbacks();
	    }
	    
	    bool mDisposed = false;
	    protected override void Dispose(bool disposing)
	    {
	        // The guard makes sure callbacks are unregistered only once, even if Dispose runs
	        // again; the base Dispose still runs every time.
	        if (!mDisposed)
	        {
	            UnregisterCallbacks();

	            mDisposed = true;
	        }
	        base.Dispose(disposing);
	    }
		#endregion Life Cycle
		
		#region Methods
		private void RegisterCallbacks()
		{
			// Every subscription here must have a matching removal in UnregisterCallbacks so no
			// handlers are left behind.
			Model.OnDataReady += View.Initialize;
	        View.OnStartTasks += Model.StartTasks;
			Model.OnCompleteNextCase += View.CompleteNextCase;
	        View.PlaySpendResourcesAnim += Model.PlaySpendResourcesAnim;
			View.OnUnlockLKAvailable += Model.NotifyLKAvailable;
		}
		
		private void UnregisterCallbacks()
		{
			// If the view or model is already gone, nothing is removed and the handlers stay
			// subscribed.
			if (Model != null && View != null)
			{
				Model.OnDataReady -= View.Initialize;
		        View.OnStartTasks -= Model.StartTasks;
				Model.OnCompleteNextCase -= View.CompleteNextCase;
	            View.PlaySpendResourcesAnim -= Model.PlaySpendResourcesAnim;
				View.OnUnlockLKAvailable -= Model.NotifyLKAvailable;
			}
		}

		/// <summary>
		/// Returns current todo
		/// </summary>
		public Dictionary<string, TaskSequence> GetTasks()
		{
			return Model.GetTasks();
		}
		
		public int GetAvailableStarsLeft()
		{
			// Adds stars left in the case to stars still obtainable, e.g. 2 left and 3 to get
			// gives 5.
			return Model.GetAvailableStarsLeft() + Model.GetStarsToGet();
		}

	    /// <summary>
		/// User buys a consumable.
		/// </summary>
		/// <param name="pack">The pack bought.</param>
		/// <param name="callbackOnComplete">The callback called when user complets the purchase, use this callback to launch task.</param>
	    public void OnConsumableBought(EconomyConfig.EnergyPack pack, Action callbackOnComplete)
	    {
	        Model.OnConsumableBought(pack, callbackOnComplete);
	    }

		/// <summary>
		/// Called by view when a resource is lacking to complete a task.
		/// </summary>
		/// <param name="resourceType">The resource's type.</param>
		/// <param name="callbackOnclosePopup"> The callback called when the popup is closed.</param>
	    public void OnResourceLacking(ResourceType resourceType, Action callbackOnclosePopup)
	    {
	        Model.OnResourceLacking(resourceType, callbackOnclosePopup);
	    }
		
		/// <summary>
		/// Triggered when a task has been completed.
		/// </summary>
		public void OnTaskCompleted()
		{
			Model.OnTaskCompleted();
		}
		
		/// <summary>
		/// Triggered when the current case is complete.
	    /// Used for Analytics.
		/// </summary>
		public void OnCaseCompleted()
		{
	        Model.OnCaseCompleted();
		}

		/// <summary>
		/// Pays the time wall by using a star
		/// </summary>
		public void PayTimeWallWithStar(Action callback)
		{
			Model.PayTimeWallWithStar(callback);
		}

		/// <summary>
		/// Returns true if   
		///		- player finished current case
		///		- player can gain box at current 
		///		- cheat is active
		///	otherwise return false
		/// </summary>
		/// <returns></returns>
		public bool CanConsumableBeAdded(bool hasJustFinishCase = false)
		{
			return Model.CanConsumableBeAdded(hasJustFinishCase);
		}

		/// <summary>
		/// Returns if cheat for cheating the addition of box is active
		/// </summary>
		/// <returns></returns>
		public bool IsAutoAddConsumableCheatActive()
		{
			return Model.IsAutoAddConsumableCheatActive();
		}

		/// <summary>
		/// Returns if auto complete todo cheat is active
		/// </summary>
		/// <returns></returns>
		public bool IsAutoCompleteTodoActive()
		{
			return Model.IsAutoCompleteTodoActive();
		}

		/// <summary>
		/// Toggle cheat for adding the consumable when task are completed
		/// </summary>
		public void CheatAutoAddConsumables(bool autoAdd)
		{
			Model.CheatAutoAddConsumables(autoAdd);
		}

		public void CheatAutoCompleteTodo(bool autoComplete)
		{
			Model.CheatAutoCompleteTodo(autoComplete);
		}
	    
		/// <summary>
		/// Called when todo is autocompleted by tutorial button on the task itself
		/// </summary>
		/// <param name="element">The task that is being autocompleted</param>
		public void OnAutoComplete(ToDoElement element)
		{
			Model.OnAutoComplete(element);
		}

		#endregion Methods
	}
}
