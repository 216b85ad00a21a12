/*
 * Extension methods on GameContext that send challenge requests through ChallengeFriend and hand
 * back promises. One pushes a positive score to friends' highscores, and the other removes the
 * current user from both challenge entries of every tournament.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Taldavex.Requests;

using Taldavex.Collections;
using Taldavex;
using Taldavex.Promise;

using Taldavex.Requests.Game;
using Taldavex.Responses.Game;

using Taldavex.Requests.Social;
using Taldavex.Responses.Social;

public static class ChallengeExtension
{
	/// <summary>
	/// A score of zero or less returns a promise that has already succeeded, and no request is
	/// sent. Callers can therefore chain on the result in both cases.
	/// </summary>
	public static IPromise UpdateChallengeHighscore(this GameContext ctx,
		string hoName,
		int score,
		ICollection<string> friendsIdsToUpdate = null)
	{
		if (score <= 0){
			return Deferred<object>.Success(null);
		}

		// Get all friends user IDs if default
		if (friendsIdsToUpdate == null)
		{
			// Type inference don't seem to work right on p3/unity
            friendsIdsToUpdate =
                ctx.GetFriends(
                    (string userID, CoreEngine.Social.UserDetail userDetail, SaveData.FriendData friendData) => userID,
                    StringComparer.Ordinal
                );
        }
#pragma warning disable 612
        return ChallengeFriend.SendHighscoreRequest(ctx, ctx.CurrentSettings.Get().CurrentUserId.Get(), friendsIdsToUpdate, score, hoName);
#pragma warning restore 612
	}

	/// <summary>
	/// Remove all playing challenges, (deleting/removing the last friend in the challenge deletes the challenge)
	/// </summary>
	/// <param name="ctx">Context for Taldavex engine</param>
	public static IPromise RemoveChallenge(this GameContext ctx)
	{
		var promises = new List<IPromise>();

		// Each tournament key produces two removal requests, both lowercased and both naming only
		// the current user. For example, key "Park" gives "ho_park" and "ho_park_cummulated".
		foreach (KeyValuePair<string, object> challenge in ctx.CurrentUser.Get().Tournaments)
		{
			promises.Add(ChallengeFriend.SendRemoveRequest(ctx,
															ctx.CurrentSettings.Get().CurrentUserId.Get(),
															"ho_" + challenge.Key.ToLower(),
															new []{ctx.CurrentSettings.Get().CurrentUserId.Get()}));

			promises.Add(ChallengeFriend.SendRemoveRequest(ctx,
															ctx.CurrentSettings.Get().CurrentUserId.Get(),
															"ho_" + challenge.Key.ToLower() + "_cummulated",
															new []{ctx.CurrentSettings.Get().CurrentUserId.Get()}));
		}

		// Deferred.When joins all removal promises into one. With no tournaments, the array passed
		// to it is empty.
		return Deferred<object>.When(promises.ToArray());
	}
}
