using System.Collections.Generic;
using System;
using BelsaZa;

namespace BelsaZa
{
	/// <summary>
	/// Holds the current to-do sequences keyed by entry task ID and forwards user actions to the
	/// investigation controller.
	/// </summary>
	public sealed class TodoModel : IDisposable, IGUIModel, ITodoModel
	{
		private IInvestigationMenuController	mInvestigationController;

		private Dictionary<string, TaskSequence> mCurrentTasks = new Dictionary<string, TaskSequence>();
		
		private Action _OnCompleteNextCase = () => { };
		public event Action OnCompleteNextCase
		{
			add
			{
				_OnCompleteNextCase += value;
			}
			remove
			{
				_OnCompleteNextCase -= value;
			}
		}
		
		private Action _OnDataReady = () => { };
		public event Action OnDataReady
		{
			add
			{
				_OnDataReady += value;
			}
			remove
			{
				_OnDataReady -= value;
			}
		}

		private bool mHasCompletedTask = false;

		/// <summary>
		/// Property is used to tell if the verticalLayout should be updated.
		/// </summary>
		public bool HasCompletedTask
		{
			get { return mHasCompletedTask; }
		}
		
		#region CheatAutoComplete

		/// <summary>
		/// Nothing in this class ever sets this flag, so it always stays false here.
		/// </summary>
		private static bool mCheatAutoCompleteTodo = false;
		/// <summary>
		/// Auto completion cheat active or not
		/// </summary>
		public static bool IsAutoCompleteCheatActive
		{
			get 
			{
				return mCheatAutoCompleteTodo; 
			}
		}

		private static bool mCheatDialogOnly = false;
		/// <summary>
		/// CheatDialogOnly for all cases
		/// Disable Minigame and HO
		/// </summary>
		public bool CheatDialogOnly
		{
			get
			{
				return mCheatDialogOnly;
			}

			set
			{
				mCheatDialogOnly = value;
				// Writes to global scene switches, so the setting affects every case and not only
				// this model.
				Scenes.MinigameScene.DisableMinigame = mCheatDialogOnly;
				Scenes.HiddenObjectScene.DisableHO = mCheatDialogOnly;
			}
		}

        public bool IsControllerReady { get; set; }
		#endregion
		
		#region Initialization
		public TodoModel()
		{
		}

		public TodoModel(IInvestigationMenuController investigationController)
		{
			mInvestigationController = investigationController;
		}

		/// <summary>
		/// Dispose this object.
		/// </summary>
		public void Dispose() 
		{
			mInvestigationController = null;
			
			_OnCompleteNextCase = null;
			_OnDataReady = null;

		}
		#endregion Initialization
		
		#region ITodoView interfaces
		///Used to pass the done tasks with all required information to the view.
		/// <param name="tasks">A TaskData list.</param>
		public void SetTasks(List<IList<TaskData>> tasks)
        {
            // The list is replaced rather than merged; sequences that are no longer passed in are
            // dropped.
            mCurrentTasks.Clear();
            foreach (IList<TaskData> taskset in tasks)
            {
				// A task set that is not a List<TaskData> is converted to null by the cast before
				// reaching TaskSequence.
				TaskSequence ts = new TaskSequence(taskset as List<TaskData>);
				// A later sequence whose entry task has the same ID overwrites the earlier one.
				mCurrentTasks[ts.EntryTask.UniqueID] = ts;
            }
            // Fires only after the dictionary has been fully rebuilt, so the view reads a complete
            // set.
            _OnDataReady();
        }

		/// <summary>
		/// Gets all TODOs the model manage
		/// </summary>
		public Dictionary<string, TaskSequence> GetTasks()
		{
			return mCurrentTasks;
		}
		
		/// <summary>
		/// Tells if the current case is complete.
		/// </summary>
		public bool IsCaseComplete()
		{
			// A case counts as complete when no tasks remain or when the only one left is the
			// next-case task.
			if(mCurrentTasks.Count == 1)
			{
				foreach (KeyValuePair<string, TaskSequence> task in mCurrentTasks)
				{
					if(task.Value.MainTask.Type == TaskData.TaskType.NextCase)
						return true;
				}
			}
			return mCurrentTasks.Count == 0;
		}
		
        /// <summary>
        /// Returns the number of stars the user can still get.
        /// </summary>
        public int GetStarsToGet()
        {
			return mInvestigationController.StarsToGet();
        }

		/// <summary>
		/// Returns the number of stars left for the current case.
		/// </summary>
		public int GetAvailableStarsLeft()
		{
			return TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).StarsLeft.Get();
		}
		
		/// <summary>
		/// User buys a consumable.
		/// </summary>
		/// <param name="pack">The pack bought.</param>
		/// <param name="callbackOnComplete">The callback called when user complets the purchase, use this callback to launch task.</param>
		public void OnConsumableBought(EconomyConfig.EnergyPack pack, Action callbackOnComplete)
		{
			mInvestigationController.BuyConsumable(pack, callbackOnComplete);
		}

		/// <summary>
		/// Called by view when a resource is lacking to complete a task.
		/// </summary>
		/// <param name="resourceType">The resource's type.</param>
		/// <param name="callbackOnclosePopup"> The callback called when the popup is closed.</param>
		public void OnResourceLacking(ResourceType resourceType, Action callbackOnclosePopup)
		{
			mInvestigationController.OpenLackingResourcePopup(resourceType, callbackOnclosePopup);
		}
		
		/// <summary>
		/// Triggered when a task has been completed.
		/// </summary>
		public void OnTaskCompleted()
		{
			mHasCompletedTask = true;
		}
		
		/// <summary>
		/// Triggered when the current case is complete.
		/// Used for Analytics.
		/// </summary>
		public void OnCaseCompleted()
		{
			NavigationController.FinishedCase = 
				string.Format("Cases;{0};Finished", NavigationController.CurrentCaseLogName);
		}
		#endregion ITodoView interfaces

		#region CheatAddConsumable

		/// <summary>
		/// Never set in this class, so consumables are allowed only through the case-complete and
		/// star conditions.
		/// </summary>
		private static bool mCheatAllowConsummables = false;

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
			// Needs at least one star still to be gained: stars left plus stars to get must be
			// above zero, so 0 + 0 fails.
			return ((IsCaseComplete() || hasJustFinishCase) && GetAvailableStarsLeft() + GetStarsToGet() > 0) || mCheatAllowConsummables;
		}

		/// <summary>
		/// Returns if cheat for cheating the addition of box is active
		/// </summary>
		/// <returns></returns>
		public bool IsAutoAddConsumableCheatActive()
		{
			return mCheatAllowConsummables;
		}

		/// <summary>
		/// Returns if auto complete todo cheat is active
		/// </summary>
		/// <returns></returns>
		public bool IsAutoCompleteTodoActive()
		{
			return mCheatAutoCompleteTodo;
		}

		/// <summary>
		/// Toggle cheat for adding the consumable when task are completed
		/// </summary>
		/// <param name="autoAdd"></param>
		public void CheatAutoAddConsumables(bool autoAdd)
		{
		}

		public void CheatAutoCompleteTodo(bool autoComplete)
		{
		}
		#endregion CheatAddConsumable

		#region User Input

		public void StartTasks(List<TaskData> tasks, bool forceFree)
		{
			foreach (TaskData task in tasks)
			{
				// If any task in the batch is a next-case task, the whole batch goes to the
				// completion path and forceFree is ignored.
				if (task.Type == TaskData.TaskType.NextCase)
				{
					mInvestigationController.StartTasks(tasks, CompleteNextCase);
					return;
				}
			}

			mInvestigationController.StartTasks(tasks, OnTaskCompleted, forceFree);
		}
		
		public void PayTimeWallWithStar(Action callback)
		{
			mInvestigationController.PayTimeWallWithStar(callback);
		}

        public void CompleteNextCase()
        {
            // Listeners are notified before the case is marked completed and saved.
            _OnCompleteNextCase();
            OnTaskCompleted();

            SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
            user.GetCaseData(NavigationController.CurrentCase).IsCompleted.Value = true;
			user.GetCaseData(NavigationController.CurrentCase).Progression.Set("Completed");
            // Saves right after marking the case completed so that progress is stored.
            TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
        }

		public void OnAutoComplete(ToDoElement element)
		{
           mInvestigationController.AutoCompleteTask(element);
		}

		/// <summary>
		/// Called when the animation of current case pulsating is over.
		/// </summary>
		public void OnNextCaseAnimEnded()
		{
			mInvestigationController.LoadWorldmapAfterNextCase();
		}

		/// <summary>
		/// Called when widget need to spend a resource.
		/// </summary>
		public void PlaySpendResourcesAnim(ResourceType resourcesType, int cost, Action onAnimEnded)
		{
            mInvestigationController.PlaySpendResourcesAnim(resourcesType, cost, onAnimEnded);
		}
		#endregion User Input

		#region System Input

		/// <summary>
		/// Informs the user controller than he's good to see LKs.
		/// </summary>
		public void NotifyLKAvailable()
		{
			mInvestigationController.PlayAnimForLKAvailability();
		}
		#endregion System Input
	}
}
