using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AchievementsEntities;

namespace BelsaZa
{
	/// <summary>
	/// Builds the list of achievement families shown on the quest screen.
	/// </summary>
	public class AchievementQuestModel : IDisposable, IAchievementQuestModel, IGUIModel
    {
		/// <summary>
		/// Starts as an empty delegate so it can be invoked without a null check.
		/// </summary>
		protected Action<UpdateEvent> mOnEvent = delegate(UpdateEvent updateEvent){};

		public event Action<UpdateEvent> OnEvent
        {
			add
			{
				mOnEvent += value;
			}
			remove
			{
				mOnEvent -= value;
			}
		}

		// All the different achievement families of the current phase are merged into one list
        protected List<AchievementsFamily> mAchievementGroups = new List<AchievementsFamily>();
        public List<AchievementsFamily> AchievementGroups { get { return this.mAchievementGroups; } }

		/// <summary>
		/// This base class always reports the account as connected. Subclasses may override it.
		/// </summary>
		public virtual bool IsFacebookConnected()
		{
			return true;
		}

        // Also a static call so that the button can be disactivated when there is no achievement data
        public static bool IsAchievementQuestAvailable
		{
            get
			{
                bool areAchievementsAvailable = AchievementManager.Instance.GetAchievementFamilies().Count > 0;

		        // If we're in dev mode, we need some info.
                if (!areAchievementsAvailable && UnityEngine.Debug.isDebugBuild)
				{
                    UnityEngine.Debug.LogError("AchievementQuest :: Unavailable, no achievements families created, check data from Swrve");
				}
                return areAchievementsAvailable;
			}
		}

		public AchievementQuestModel()
		{
			InitializeModel();
		}

        protected virtual void InitializeModel()
		{
            // Takes a snapshot of the families. Families added to the manager later are not picked
            // up.
            this.mAchievementGroups = AchievementManager.Instance.GetAchievementFamilies().Values.ToList();
            // List.Sort is not stable, so the relative order of unfinished families is not
            // guaranteed.
            this.mAchievementGroups.Sort(CompareAchievementFamily);
		}

        /// <summary>
        /// Sort the quest screen elements.
        /// Push the completed one to the end of the list.
        /// </summary>
        private int CompareAchievementFamily(AchievementsFamily a, AchievementsFamily b)
        {
            // Completion means the third step has been claimed.
            if (a.ThirdStepHasClaimed && !b.ThirdStepHasClaimed)
            {
                return 1;
            }
            
            if (b.ThirdStepHasClaimed && !a.ThirdStepHasClaimed)
            {
                return -1;
            }
            
            return 0;
        }

		public void RefreshAchievements()
        {
			mOnEvent(UpdateEvent.RefreshAchievement);
		}
		
		public void Dispose()
		{
		}

	}
}
