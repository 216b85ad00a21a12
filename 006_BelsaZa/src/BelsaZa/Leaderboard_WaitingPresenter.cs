/*
 * Presenter tied to the waiting leaderboard view by that view's GUIAttribute. It gives typed View
 * and Model casts, and its view-connected hook only runs the base behaviour.
 */
using System;
using CoreEngine;
using CoreEngine.LogEvent;
using CoreEngine.Online.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelsaZa
{
	public class Leaderboard_WaitingPresenter : GUIPresenter
	{

		private ILeaderboard_WaitingView View { get { return mView as ILeaderboard_WaitingView; } }
		private ILeaderboard_Model Model { get { return mModel as ILeaderboard_Model; } }

		#region GUIPresenter override

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			
		}
		#endregion
	}
}
