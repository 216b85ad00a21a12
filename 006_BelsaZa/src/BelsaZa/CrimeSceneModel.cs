/*
 * Keeps the case's hidden-object and hidden-clue scenes, plus a flag for each scene saying whether
 * it can be played, and passes changes to listeners through events. The constructor seeds these
 * flags from save data, and every scene counts as available once the current case is completed.
 * Later calls from the presenter (type change, cheat unlocks, state-change notices) update the
 * flags and raise the matching event. Scenes are keyed by TaskName through
 * HiddenObjectNameComparator, so two TaskData objects with the same name count as one. Exotic
 * availability is not stored; it is worked out from star totals on each call.
 */
using System;
using System.Collections.Generic;

using Taldavex;

using UnityEngine;

using SaveData;

namespace BelsaZa
{
	public sealed class CrimeSceneModel : IDisposable, IGUIModel , ICrimeSceneModel
	{
		private IInvestigationMenuController mController = null;

		private HashSet<TaskData> mHiddenObjectsScenes = new HashSet<TaskData>(new HiddenObjectNameComparator());
		private Dictionary<TaskData, bool> mHiddenObjectAvailability = new Dictionary<TaskData, bool>(new HiddenObjectNameComparator());
		/// <summary>
		/// Each event delegate starts as an empty lambda so it can be raised without a null check.
		/// Dispose sets them to null, and raising them after that throws.
		/// </summary>
		private Action<TaskData, IList<TaskData>> mOnHoTypeChanged = (TaskData a, IList<TaskData> b) => { };
		/// <summary>
		/// Holds one callback per grid position. RegisterOnHoStateChangeEnded fills it and
		/// HoStateChangeEnded runs it.
		/// </summary>
		private Dictionary<int, Action> mOnHOStateChangeEnded = new Dictionary<int, Action>();
		private Action<TaskData> mHOAvailabilityChangedEvent = (TaskData a) => { };
		private Action<int> mCheatUnlockExoticHO = (int a) => { };
		private Action mOnUnlockLKTaskAvailable = () => {};

		public CrimeSceneModel() {}

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so hiddenObjectsScenes must not hold two
		/// entries with the same TaskName. Example: if the case is not completed and availables
		/// holds only scene A, A maps to true and every other scene maps to false.
		/// </summary>
		public CrimeSceneModel(IList<TaskData> hiddenObjectsScenes, IList<TaskData> availableHiddenObjectsScenes, IInvestigationMenuController controller)
		{
			mController = controller;

			mHiddenObjectsScenes.UnionWith(hiddenObjectsScenes);

			HashSet<TaskData> availables = new HashSet<TaskData> (availableHiddenObjectsScenes, new HiddenObjectNameComparator ());
			bool caseIsCompleted = TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).IsCompleted.Get();

			foreach(TaskData data in hiddenObjectsScenes)
			{
				mHiddenObjectAvailability.Add(data, (caseIsCompleted) ? true : availables.Contains(data));
			}
		}

		public event Action<TaskData, IList<TaskData>> OnHoTypeChanged
		{
			add { mOnHoTypeChanged += value; }
			remove{	mOnHoTypeChanged -= value; }
		}

		public event Action<TaskData> HOAvailabilityChangedEvent
		{
			add { mHOAvailabilityChangedEvent += value; }
			remove { mHOAvailabilityChangedEvent -= value; }
		}

		public event Action<int> CheatUnlockExoticHO
		{
			add { mCheatUnlockExoticHO += value; }
			remove { mCheatUnlockExoticHO -= value; }
		}

		public event Action OnUnlockLKTaskAvailable 
		{
			add { mOnUnlockLKTaskAvailable += value; }
			remove { mOnUnlockLKTaskAvailable -= value; }
		}

		public HashSet<TaskData> HiddenObjectsScenes
		{
			get
			{
				return mHiddenObjectsScenes;
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a task whose name was not passed to the constructor.
		/// </summary>
		public bool IsAvailable(TaskData ho)
		{
			return mHiddenObjectAvailability[ho];
		}
		
		/// <summary>
		/// Positions 2 and 5 are compared against the star total of the regular scenes, and
		/// position 8 against the LK star total; any other position returns false. Example: with
		/// HoExoticUnlockCost_2 at 20 and exactly 20 stars, position 5 is available because the
		/// test is less-or-equal.
		/// </summary>
		public bool IsExoticAvailable(HiddenObjectExoticSceneData ho)
		{
			int totalStars = TaldavexSingleton.Context.CurrentUser.Get().GetCaseDataStarsTotal(NavigationController.CurrentCase, mController.GetHoNames).Get();
			int totalLkStars = TaldavexSingleton.Context.CurrentUser.Get().countLKStars (NavigationController.CurrentCase, mController.GetLKHoNames).Get ();

			if(ho.Position == 2)
			{
				return SwrveConfig.Get<EconomyConfig>().HoExoticUnlockCost_1 <= totalStars;
			}
			else if(ho.Position == 5)
			{
				return SwrveConfig.Get<EconomyConfig>().HoExoticUnlockCost_2 <= totalStars;
			}
			else if(ho.Position == 8)
			{
				return SwrveConfig.Get<EconomyConfig>().HoExoticUnlockCost_3 <= totalLkStars;
			}

			return false;
		}

		public void Dispose()
		{
			mOnHOStateChangeEnded.Clear ();
			mController = null;

			mOnHoTypeChanged = null;
			mHOAvailabilityChangedEvent = null;
			mCheatUnlockExoticHO = null;
			mOnUnlockLKTaskAvailable = null;
		}

		/// <summary>
		/// Only a scene the model already knows is re-stored and made available. The event is
		/// raised for any data, known or not.
		/// </summary>
		public void ChangeHiddenObjectSceneType(TaskData data, IList<TaskData> tasks)
		{
			if(mHiddenObjectAvailability.ContainsKey(data))
			{
				ReplaceHiddenObjectByClue(data);

				mHiddenObjectAvailability[data] = true;
			}

			mOnHoTypeChanged(data, tasks);
		}

		public void PlayHO(IList<TaskData> tasks)
		{

			mController.StartTasks(tasks, () => { }, false);
		}

		/// <summary>
		/// The set compares by TaskName, so removing and re-adding swaps the stored object for the
		/// one passed in, under the same name.
		/// </summary>
		private void ReplaceHiddenObjectByClue(TaskData data)
		{
			HiddenObjectsScenes.Remove(data);
			HiddenObjectsScenes.Add(data);
		}

		/// <summary>
		/// Casts each scene to BaseHiddenObjectSceneData and raises the availability event for each
		/// one at the given position. The stored flag is left unchanged.
		/// </summary>
		public void UnlockLK(int position)
		{
			foreach(TaskData taskData in this.mHiddenObjectsScenes)
			{
				if(position == ((BaseHiddenObjectSceneData)taskData).Position)
				{
					mHOAvailabilityChangedEvent(taskData);
				}
			}
		}

		public void UnlockLKTaskAvailable()
		{
			mOnUnlockLKTaskAvailable();
		}

		/// <summary>
		/// Positions with no registered callback are ignored.
		/// </summary>
		public void HoStateChangeEnded(int position)
		{
			if(mOnHOStateChangeEnded.ContainsKey(position))
			{
				mOnHOStateChangeEnded[position]();
			}
		}

		/// <summary>
		/// Dictionary.Add throws if a callback is already registered for this position.
		/// </summary>
		public void RegisterOnHoStateChangeEnded(int position, Action callback)
		{
			mOnHOStateChangeEnded.Add(position, callback);
		}

		/// <summary>
		/// Only indices 0 to 8 do anything; any other index returns at once. Example: index 5
		/// raises CheatUnlockExoticHO(5) without looking up a scene, while index 4 scans the set
		/// for a clue or scene at position 4 and unlocks it.
		/// </summary>
		public void CheatUnlockHO(int index)
		{
			int tmpIndex = -1;
			bool exotic = false;

			switch(index)
			{
				case 0: case 1: case 3: case 4: case 6: case 7:
					tmpIndex = index;
					break;
				case 2: case 5: case 8:
					tmpIndex = index;
					exotic = true;
					break;
				default:
					return;
			}

			if(exotic)
			{
				mCheatUnlockExoticHO(tmpIndex);
			}
			else
			{
				foreach(TaskData data in mHiddenObjectsScenes)
				{
					HiddenCluesData hod = data as HiddenCluesData;
					if(hod != null && tmpIndex == hod.HiddenClue.Position)
					{
						CheatUnlockHO(hod);
					}

					HiddenObjectSceneData hosd = data as HiddenObjectSceneData;
					if(hosd != null && tmpIndex == hosd.HiddenObjectScene.Position)
					{
						CheatUnlockHO(hosd);
					}
				}
			}
		}

		/// <summary>
		/// Sets the flag, tells listeners, and clears UnlockAnimationViewed in this task's save
		/// data.
		/// </summary>
		private void CheatUnlockHO(HiddenCluesData ho)
		{
			mHiddenObjectAvailability[ho] = true;
			mHOAvailabilityChangedEvent(ho);

			TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(ho.TaskName).UnlockAnimationViewed.Set(false);
		}

		/// <summary>
		/// Does the same steps as the clue overload, for scene data.
		/// </summary>
		private void CheatUnlockHO(HiddenObjectSceneData ho) 
		{
			mHiddenObjectAvailability[ho] = true;
			mHOAvailabilityChangedEvent(ho);
			
			TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(ho.TaskName).UnlockAnimationViewed.Set(false);
		}

		/// <summary>
		/// Masters the clue or scene at the given position. When index is a multiple of three, each
		/// scene in the set also has the save entry named TaskName plus "_exotic" mastered.
		/// </summary>
		public void CheatMasterHO(int index)
		{
			foreach(TaskData data in mHiddenObjectsScenes)
			{
				HiddenCluesData hod = data as HiddenCluesData;
				if(hod != null && index == hod.HiddenClue.Position)
				{
					CheatMasterHO(data.TaskName);
				}

				HiddenObjectSceneData hosd = data as HiddenObjectSceneData;
				if(hosd != null && index == hosd.HiddenObjectScene.Position)
				{
					CheatMasterHO(data.TaskName);
				}

				if(index % 3 == 0)
				{
					CheatMasterHO(data.TaskName+"_exotic");
				}
			}
		}

		/// <summary>
		/// Writes straight to the current user's save data: five stars and the mastered flag.
		/// </summary>
		private void CheatMasterHO(string taskName)
		{
			UserData user = TaldavexSingleton.Context.CurrentUser.Get ();
			HiddenObjectData ho = user.GetHiddenObjectData (taskName);

			ho.TotalStars.Value = 5d;
			ho.IsMasterized.Value = true;
		}
	}

	/// <summary>
	/// Equality and hashing use only TaskName, so TaskName must not be null.
	/// </summary>
	public class HiddenObjectNameComparator : IEqualityComparer<TaskData>
	{
		public HiddenObjectNameComparator(){}

		public int GetHashCode(TaskData obj)
		{
			return obj.TaskName.GetHashCode();
		}
		
		public bool Equals(TaskData obj1, TaskData obj2)
		{
			return obj1.TaskName.Equals(obj2.TaskName);
		}
	}
}
