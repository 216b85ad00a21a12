/*
 * Connects an achievement quest view to its model: once connected, the view is initialized and
 * subscribed to model events, and on dispose it is unsubscribed.
 */
using System;
using System.Collections.Generic;
using AchievementsEntities;

using Object = UnityEngine.Object;

namespace BelsaZa
{
	public class AchievementQuestPresenter : GUIPresenter
    {
        private IAchievementQuestView View
        {
            get
            {
                // The as casts yield null when the stored view or model does not implement the
                // interface.
                return mView as IAchievementQuestView;
            }
        }

		private IAchievementQuestModel Model
		{
			get
            {
				return mModel as IAchievementQuestModel;
			}
		}

        public List<AchievementsFamily> AchievementGroups { get { return Model.AchievementGroups; } }

		public bool IsFacebookConnected{get{return Model.IsFacebookConnected();}}

		public override void OnViewConnected()
        {
			base.OnViewConnected();
			View.InitView();
			Model.OnEvent += View.OnEvent;
		}

		protected override void Dispose(bool disposing)
        {
			// Removes the same handler that OnViewConnected added.
			Model.OnEvent -= View.OnEvent;
		}
	}
}
