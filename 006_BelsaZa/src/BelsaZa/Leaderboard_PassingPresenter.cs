/*
 * Drives the leaderboard "passed someone" popup. LoadPassingUI builds the model from highscore
 * data and shows the view. On connection the model is initialized, which grants cash, before the
 * view gets both entries. Closing and sharing both end in CloseGui.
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
	using Taldavex.Context.Core;
	using CoreEngine.Social;

	public class Leaderboard_PassingPresenter : GUIPresenter
	{
		private ILeaderboard_PassingView View { get { return mView as ILeaderboard_PassingView; } }
		private ILeaderboard_PassingModel Model { get { return mModel as ILeaderboard_PassingModel; } }

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			Model.Init();
			View.Init(Model.UserEntry, Model.OtherEntry);
		}

		public void Close()
		{
			(View as GUIBaseView).CloseGui();
		}

		public void Share()
		{
			// Close is passed as the callback, so sharing always closes the popup.
			Model.Share(Close);
		}

		/// <summary>
		/// The player entry uses the current user id, the new rank and score, and an empty name.
		/// The other entry is read at index NewRank - 1, so NewRank 3 reads element 2. NewRank must
		/// be between 1 and the array length.
		/// </summary>
		public static IPromise LoadPassingUI(Leaderboard_Highscore.LeaderboardData data, Action OnClose)
		{
			var UserEntry = new LeaderboardEntry(TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get(), data.NewRank, data.Score, string.Empty);
			var OtherEntry = data.LeaderboardEntryArray[data.NewRank - 1];
			var PassingModel = new Leaderboard_PassingModel(UserEntry, OtherEntry);

			return GUIManager.ShowUI<Leaderboard_PassingView>(PassingModel, OnClose, true, null, true, false, true);
		}

	}
}
