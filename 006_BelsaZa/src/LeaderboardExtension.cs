/*
 * Extension methods on GameContext send the current user's hidden-object scores to the leaderboard
 * service and remove them again. Each method reads the user id from the current settings, hands it
 * to Leaderboard, and returns the promise from that request. When no friend ids are given, the
 * list falls back to every friend id that GetFriends returns.
 */
using System;
using System.Collections.Generic;
using Taldavex.Requests.Social.Models;
using System.Linq;
using System.Collections;
using Taldavex;
using Taldavex.Promise;
using Taldavex.Requests;
using CoreEngine.Social;
using Taldavex.Requests.Social;



public static class LeaderboardExtension {

	public static IPromise UpdateHighscore(this GameContext ctx, string hoName, int score, ICollection<string> friendsIdsToUpdate = null) {
		// A score of zero or less sends no request and resolves at once with null.
		if(score <= 0) {
			return Deferred<object>.Success(null);
		}
		if (friendsIdsToUpdate == null) {
            friendsIdsToUpdate = ctx.GetFriends((userID, userDetail, friendData) => userID, StringComparer.Ordinal);
        }
        return Leaderboard.SendHighscoreRequest(
			ctx, 
			ctx.CurrentSettings.Get().CurrentUserId.Get(), 
			friendsIdsToUpdate, 
			score, 
			hoName,
			false
		);
	}

	public static IPromise UpdateAllHighscore(this GameContext ctx, params string[] friendsIdsToUpdate) {
		if (friendsIdsToUpdate.Length == 0) {
			friendsIdsToUpdate = ctx.GetFriends((userID, userDetail, friendData) => userID, StringComparer.Ordinal).ToArray();
		}
		//Request all the highscore
		List<Dictionary<string, object>> requestArgs = new List<Dictionary<string, object>>();
        // Each played board adds one batch entry with that board's stored high score and the same
        // friend list.
        foreach (KeyValuePair<string, object> HOData in ctx.CurrentUser.Get().PlayedHOs) {
            int highScore = ((SaveData.HiddenObjectData)HOData.Value).HighScore.Get();
			requestArgs.Add(new Dictionary<string, object> () {
				{ "friendIds", friendsIdsToUpdate },
				{ "score", highScore },
				{ "boardId", HOData.Key },
				{ "reverse", false }
			});
		}
		return Leaderboard.SendHighscoreBatchRequest(
			ctx, 
			ctx.CurrentSettings.Get().CurrentUserId.Get(), 
			requestArgs
		);
	}

	public static IPromise ResetAllHighscores(this GameContext ctx) {
		List<IPromise> promises = new List<IPromise>();
		foreach (KeyValuePair<string, object> HOData in ctx.CurrentUser.Get().PlayedHOs) {
			// Each request removes only the current user's own entry from one played board, and
			// the returned promise combines all of them.
			promises.Add(Leaderboard.SendRemoveRequest(
				ctx,
				ctx.CurrentSettings.Get().CurrentUserId.Get(),
				HOData.Key,
				new string[] { ctx.CurrentSettings.Get().CurrentUserId.Get() }
			));
		}
		return Deferred<object>.When(promises.ToArray());
	}
}
