/*
 * Drives the top-3 leaderboard popup. LoadTop3UI creates the model from the new rank and score and
 * shows the view. On connection the view gets the rank, the score and the current task data, and
 * both close and share end in CloseGui.
 */
namespace BelsaZa
{
	using System;
	using Taldavex;
	using Taldavex.Unity;
	using CoreEngine;
	using Taldavex.Promise;
	using Taldavex.Context;
	using Taldavex.Context.Presenters;
	using Taldavex.Context.DataFactories;
	using Taldavex.Context.Collections;
	using Taldavex.Context.Datas;
	using Taldavex.Context.Core;
	using Taldavex.Context.Messages;
	using Taldavex.IO;
	using CoreEngine.Social;

	public class Leaderboard_Top3Presenter : GUIPresenter
	{
		private ILeaderboard_Top3View View { get { return mView as ILeaderboard_Top3View; } }
		private ILeaderboard_Top3Model Model { get { return mModel as ILeaderboard_Top3Model; } }

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			// The task data is read from NavigationController at connection time, not when the
			// model is built.
			View.Init(Model.Rank, Model.Score, NavigationController.CurrentTaskData);
		}

		private void CloseGUI()
		{
			(View as GUIBaseView).CloseGui();
		}

		public void Close()
		{
			CloseGUI();
		}

		public void Share()
		{
			// Passing CloseGUI as the callback makes sharing close the popup.
			Model.Share(CloseGUI);
		}

		public static IPromise LoadTop3UI(Leaderboard_Highscore.LeaderboardData data, Action OnClose)
		{
			var Top3Model = new Leaderboard_Top3Model(data.NewRank, data.Score);
			// Takes the same ShowUI flags as the passing popup, so the two are shown the same way.
			return GUIManager.ShowUI<Leaderboard_Top3View>(Top3Model, OnClose, true, null, true, false, true);
		}

	}
}
