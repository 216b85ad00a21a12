/*
 * Leaderboard view whose GUIAttribute ties it to Leaderboard_WaitingPresenter. It adds no display
 * logic and only reports IsRoot as true.
 */
using UnityEngine;
using CoreEngine;
using DG.Tweening;
using CoreEngine.Online.Common;



namespace BelsaZa
{
	[GUIAttribute(typeof(Leaderboard_WaitingPresenter))]
	public class Leaderboard_WaitingView : GUIBaseView, IGUIView, ILeaderboardView, ILeaderboard_WaitingView
	{
		private Leaderboard_WaitingPresenter Presenter { get { return mPresenter as Leaderboard_WaitingPresenter; } }

		#region GUIBaseView overrides

		public override bool IsRoot
		{
			get
			{
				return true;
			}
		}

		#endregion
	}
}
