using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Access;
using Access.Interop.Native;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using CoreEngine.Social;
using Taldavex.Promise;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Leaderboards and tournaments: scores go to the game server (the local stand-in the setting
	/// names) and come back ranked among the player's Facebook friends; the current tournament is
	/// the one its config's loop gives for today.
	/// </summary>
	[Collection("Engine")]
	public class LeaderboardTournamentTests
	{
		// Unique per run: the server stand-in is shared by the whole test run.
		readonly string mRun = Guid.NewGuid().ToString("N").Substring(0, 8);

		public LeaderboardTournamentTests()
		{
			TestEngine.Reset("LeaderboardTournamentTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
		}

		[Fact]
		public void HighscoresComeBackRankedAndANewScoreGetsItsRank()
		{
			var data = new ObjectData { ObjectId = 1, PrototypeId = BaseHiddenObjectScene.TemplateId, TechnicalName = "Obj1" };
			data.Properties["FragmentName"] = "HO_Kitchen_" + mRun;
			ObjectStore.Add(data);
			TestGame.Start();
			new GameObject("NavigationController").AddComponent<NavigationController>();
			NavigationController.CurrentCase = "Case_A";
			NavigationController.CurrentTaskData = new HiddenObjectSceneData(new BaseHiddenObjectScene(new Reference(1)));
			string board = NavigationController.CurrentTaskData.TaskName.ToLower();
			string me = ConnectFacebook(mRun);
			GameContext ctx = TaldavexSingleton.Context;

			// The friends' games send their highscores.
			Wait(Taldavex.Requests.Social.Leaderboard.SendHighscoreRequest(ctx, "bob" + mRun, new[] { me }, 9000, board, false));
			Wait(Taldavex.Requests.Social.Leaderboard.SendHighscoreRequest(ctx, "cy" + mRun, new[] { me }, 5000, board, false));
			// The player's first highscore, and the ranks the case screen loads.
			Wait(ctx.UpdateHighscore(board, 4000));
			Wait(Leaderboard_Highscore.LoadSingleHoHighscore(board));

			Leaderboard_Highscore.LeaderboardData ranking = null;
			Leaderboard_Highscore.GetLeaderboardData(board, 7000).Then(result => { ranking = result; }).Done();
			Assert.True(EngineHost.RunUntil(() => ranking != null, 300));

			Assert.Equal(new[] { "Bob Ray:9000", "Cy Moe:5000", "Ann Lee:4000" }, ranking.LeaderboardEntryArray.Select(e => e.FacebookName + ":" + e.Score).ToArray());
			Assert.Equal(new long[] { 0, 1, 2 }, ranking.LeaderboardEntryArray.Select(e => e.Rank).ToArray());
			Assert.Equal(3, ranking.CurrentRank);
			// 7000 passes Cy's 5000 but not Bob's 9000.
			Assert.Equal(2, ranking.NewRank);

			Wait(ctx.UpdateHighscore(board, 7000));
			BelsaZa.LeaderboardEntry[] entries = null;
			Leaderboard_Highscore.GetLeaderboard(board).Then(result => { entries = result; }).Done();
			Assert.True(EngineHost.RunUntil(() => entries != null, 300));
			Assert.Equal(new[] { "Bob Ray", "Ann Lee", "Cy Moe" }, entries.Select(e => e.FacebookName).ToArray());
		}

		[Fact]
		public void TheCurrentTournamentComesFromTheLoopAndItsScoresComeBackRanked()
		{
			var global = ScriptableObject.CreateInstance<TournamentGlobalConfig>();
			// The loop began ten days ago; with 7-day tournaments the second one runs now.
			TestGame.SetField(global, "mAutonomyBeginningStr", DateTime.UtcNow.AddDays(-10).ToString("d-M-yyyy"));
			var config = ScriptableObject.CreateInstance<TournamentConfig>();
			TestGame.SetField(config, "mTournaments", new List<TournamentConfig.Tournament>
			{
				new TournamentConfig.Tournament { mUID = "B", mOrderInLoop = 5, mTournamentName = "Park" + mRun },
				new TournamentConfig.Tournament { mUID = "A", mOrderInLoop = 2, mTournamentName = "Bank" + mRun },
				new TournamentConfig.Tournament { mUID = "Old", mOrderInLoop = -1, mTournamentName = "Old" + mRun, mStartDateStr = "1-1-2015", mEndDateStr = "8-1-2015" },
			});
			TestGame.Start(global, config, ScriptableObject.CreateInstance<NotificationTypeConfig>());
			new GameObject("NavigationController").AddComponent<NavigationController>();
			string me = ConnectFacebook(mRun);
			FTUEUtils.SkipFTUE();
			FTUEUtils.FTUEData.ResourceCashLearned.Set(true);
			// A story of one case for the world map.
			var caseData = new ObjectData { ObjectId = 1, PrototypeId = BaseCase.TemplateId, TechnicalName = "Obj1" };
			caseData.Properties["CaseName"] = "Case_A";
			ObjectStore.Add(caseData);
			var order = new ObjectData { ObjectId = 2, PrototypeId = WorldMapOrderedCases.TemplateId, TechnicalName = "Obj2" };
			order.Properties["OrderedCases"] = "Case_A";
			ObjectStore.Add(order);

			// The world map picks the current tournament once its cases are known.
			new GameObject("WorldMapController").AddComponent<WorldMapController>();
			Assert.True(EngineHost.RunUntil(() => TournamentUtils.CurrentTournament != null && TournamentUtils.CurrentTournament.mTournamentName == "Park" + mRun, 300));

			TournamentConfig.Tournament current = TournamentUtils.CurrentTournament;
			Assert.NotNull(current);
			Assert.Equal("Park" + mRun, current.mTournamentName);
			Assert.Equal(1, current.UniqueID);
			Assert.True(current.IsAvailable);
			Assert.Equal("ho_park" + mRun + "_1", current.LeaderboardName);

			// A friend's game posts to the same tournament, then the player's run ends.
			Wait(Taldavex.Requests.Social.ChallengeFriend.SendHighscoreRequest(TaldavexSingleton.Context, "bob" + mRun, new[] { me }, 15000, current.LeaderboardName));
			TournamentUtils.UpdateScore(current.mTournamentName, 12000);
			EngineHost.RunFrames(300);

			BelsaZa.LeaderboardEntry[] entries = null;
			current.Leaderboard(result => entries = result);
			int cumulated = -1;
			current.CumulatedScore(result => cumulated = result);
			Assert.True(EngineHost.RunUntil(() => entries != null && cumulated >= 0, 300));

			Assert.Equal(new[] { "Bob Ray:15000", "Ann Lee:12000" }, entries.Select(e => e.FacebookName + ":" + e.Score).ToArray());
			Assert.Same(entries, current.mLeaderboardEntries);
			Assert.Equal(12000, cumulated);
		}

		[Fact]
		public void ANewTournamentScoreAddsToTheGroupsCumulatedScore()
		{
			TestGame.Start();
			string me = ConnectFacebook(mRun);
			var tournament = new TournamentConfig.Tournament { mTournamentName = "Park" + mRun };

			// A friend's runs already put 3000 on the group's cumulated board.
			Wait(Taldavex.Requests.Social.ChallengeFriend.SendHighscoreRequest(TaldavexSingleton.Context, "bob" + mRun, new[] { me }, 3000, tournament.CummulatedLeaderboardName));
			tournament.UpdateScore(12000);
			EngineHost.RunFrames(300);

			// The group progress the tournament popup shows holds both players' scores.
			Assert.Equal(15000, tournament.mCumulatedScore);
		}

		/// <summary>
		/// The player becomes a Facebook user, with the profile and friends a Facebook log-in gives
		/// (the sign-in stand-in logs nobody in, so the test hands them over); returns the user ID.
		/// </summary>
		internal static string ConnectFacebook(string mRun)
		{
			var social = new GameObject("SocialController").AddComponent<SocialController>();
			social.m_IsFacebookEnabled = true;
			EngineHost.Step();
			var facebook = social.GetComponentInChildren<FacebookImpl>();
			string me = "ann" + mRun;
			facebook.MyUser = new UserDetail(me, "Ann", "Lee", "", "", "", false, SocialNetwork.Facebook);
			facebook.FriendList = new Dictionary<string, UserDetail>
			{
				{ "bob" + mRun, new UserDetail("bob" + mRun, "Bob", "Ray", "", "", "", false, SocialNetwork.Facebook) },
				{ "cy" + mRun, new UserDetail("cy" + mRun, "Cy", "Moe", "", "", "", false, SocialNetwork.Facebook) },
			};
			Wait(TaldavexSingleton.Context.BecomeUser(me, null, true, false));
			Assert.True(TaldavexSingleton.Context.IsFacebook);
			return me;
		}

		internal static void Wait(IPromise promise)
		{
			bool settled = false;
			promise.Then(() => { settled = true; }).Catch(ex => { settled = true; }).Done();
			Assert.True(EngineHost.RunUntil(() => settled, 300));
		}
	}
}
