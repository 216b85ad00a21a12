/*
 * Extension methods on GameContext that persist the current user. Save updates the play-day streak
 * and connection achievements, then writes locally. SaveP is a throttled remote save that settles
 * version conflicts. MergeSaveGame calls SaveP and, when SaveP left a UserUpgrade on the context,
 * switches to that data. Because SaveP calls Save on its first attempt, every remote save also
 * refreshes the streak. Day counting uses TaldavexSingleton.CurrentTime, the synced clock.
 */
using Taldavex;
using SaveData;
using Taldavex.Logger;
using Taldavex.Requests.Entity;
using Taldavex.Functional;
using Taldavex.Promise;
using Taldavex.Data;
using System;

public static class TaldavexSaveExtensions
{
	public static void Save(this GameContext ctx, bool sync = false)
	{
		// The streak and last-played date are updated before the user is read, so the saved data
		// includes them.
		UpdateConsecutiveDays(ctx);

		var data = ctx.CurrentUser.Get();
        ctx.SaveUser(ctx.CurrentSettings.Get().CurrentUserId.Get(), data, sync);
	}

	public static void UpdateConsecutiveDays(GameContext ctx)
	{
        // Nothing is counted until the cash-resource tutorial step is learned. Until then the
        // streak, total days and LastPlayedDate stay unchanged.
        if (!FTUEUtils.FTUEData.ResourceCashLearned.Get())
        {
            return;
        }
        var data = ctx.CurrentUser.Get();
        DateTime lastDT = new DateTime(data.LastPlayedDate.Get());
        DateTime currentDT = TaldavexSingleton.CurrentTime;
        int diffDate = 0;
		// With the ReduceNotificationTimer toggle on, minutes stand in for days. Seconds are
		// dropped and the gap is counted in minutes, so a one-minute gap extends the streak.
		if (CheatMenu.ToggleVal("ReduceNotificationTimer"))
		{
			currentDT = currentDT.AddSeconds(-currentDT.Second);
			diffDate = Convert.ToInt32((currentDT - lastDT).TotalMinutes);
		}
		else
		{
			// Truncating to midnight makes diffDate count calendar days. Last play stored at
			// Monday 00:00 and now Tuesday 23:50 gives 1, which extends the streak. Wednesday
			// gives 2, which resets it to 1. A same-day save gives 0 and leaves it unchanged.
			currentDT = currentDT.AddSeconds(-currentDT.Second).AddMinutes(-currentDT.Minute).AddHours(-currentDT.Hour);
			diffDate = Convert.ToInt32((currentDT - lastDT).TotalDays);
		}

		if (diffDate == 1)
		{
			data.ConsecutivePlayedDays.Value++;
        }
		else if (diffDate > 1)
		{
			data.ConsecutivePlayedDays.Value = 1;
        }
        WorldMapController.ShouldShowDailyReward |= diffDate > 0;
        // This compares against the same synced clock used for the streak, so the two counters
        // agree on day boundaries.
        if (lastDT.Date != currentDT.Date)
        {
            data.TotalPlayedDays.Value++;
        }
        UpdateConnectionAchievements(diffDate);

        // The truncated time is stored, so the next comparison is between two midnights, or two
        // whole minutes in toggle mode.
        data.LastPlayedDate.Set(currentDT.Ticks);
    }

    /// <summary>
    /// Each achievement is looked up by id and skipped when absent. The three streak triggers fire
    /// at most once because each checks trigerred first.
    /// </summary>
    private static void UpdateConnectionAchievements(int daysFromLastPlay)
    {
        if (AchievementManager.Instance == null)
        {
            return;
        }
        CountAchievement connectXDaysAfterFirstConnection = AchievementManager.Instance.Get<CountAchievement>("connectxdaysafterfirstconnection");
        if (connectXDaysAfterFirstConnection != null)
        {
            // Adds the number of elapsed days, which is zero for a same-day save.
            connectXDaysAfterFirstConnection.AddToCount(daysFromLastPlay);
            connectXDaysAfterFirstConnection.ReportProgress();
        }

        var daysOfConnectionInARow = TaldavexSingleton.Context.CurrentUser.Value.ConsecutivePlayedDays.Value;

        if (daysOfConnectionInARow >= SwrveConfig.Get<AchievementsConfig>().ConnectXDaysInARow)
        {
            SingleTrigger connectxdayinarow = AchievementManager.Instance.Get<SingleTrigger>("connectxdaysinarow");
            if (connectxdayinarow != null && !connectxdayinarow.trigerred)
            {
                connectxdayinarow.Trigger();
                connectxdayinarow.ReportProgress();
            }
        }

        if (daysOfConnectionInARow >= SwrveConfig.Get<AchievementsConfig>().ConnectXDaysInARowStep2)
        {
            SingleTrigger connectxdayinarowStep2 = AchievementManager.Instance.Get<SingleTrigger>("connectxdaysinarow_step2");
            if (connectxdayinarowStep2 != null && !connectxdayinarowStep2.trigerred)
            {
                connectxdayinarowStep2.Trigger();
                connectxdayinarowStep2.ReportProgress();
            }
        }

        if (daysOfConnectionInARow >= SwrveConfig.Get<AchievementsConfig>().ConnectXDaysInARowHard)
        {
            SingleTrigger connectxdayinarowHard = AchievementManager.Instance.Get<SingleTrigger>("connectxdaysinarowhard");
            if (connectxdayinarowHard != null && !connectxdayinarowHard.trigerred)
            {
                connectxdayinarowHard.Trigger();
                connectxdayinarowHard.ReportProgress();
            }
        }
    }

	public static IPromise SaveP(this GameContext ctx, int iterCount = 0, bool bypassDelay = false)
	{
		// Remote saves are limited to one per five seconds of device time, and a throttled call
		// resolves successfully without saving. Retries pass bypassDelay to skip this check.
		var willTest = bypassDelay || ctx.NextSync <= DateTime.Now;
        if (!willTest)
        {
            return Deferred<object>.Success (null);
        }

        ctx.NextSync = DateTime.Now.AddSeconds (5);

        // Only the first attempt runs the local Save; the retry reuses the data it already
        // updated.
        if (iterCount == 0)
        {
            ctx.Save ();
        }

        var data = ctx.CurrentUser.Get();

        if ( ctx.IsFacebook )
        {
            // The response either reports Saved or carries the stored entity; a failed request
            // goes to the first Match branch.
            return Storage.SendTrySaveRequest( ctx, data, 1L ).ThenAsync( (Response<Storage.TrySaveResponse> resp) => {
                return resp.Result.Match( (exn) =>
                {
                    TaldavexSingleton.Context.Logger.Verbose( "Merge Savegame" );
                    // On failure, the current user is looked up remotely. If no entry exists, the
                    // save is forced; otherwise the original error is passed on.
                    return ctx.FriendProvider.GetAsync( ctx,false, new[] { ctx.CurrentSettings.Get().CurrentUserId.Get() } ).ThenAsync( ( users ) =>
                    {
                        var userFriend = users[ctx.CurrentSettings.Get().CurrentUserId.Get()];

                        if (userFriend == null)
                        {
                            TaldavexSingleton.Context.Logger.Info("Savegame Did not exist, Overwriting");
                            return Storage.SendForceSaveRequest( ctx, data, 1L ).Catch();
                        }
                        return Deferred<object>.Failure( exn );
                    } );
                    
                }, (result) => {
                    if (result.Saved)
                    {
                        // The local version is increased only after the save is accepted.
                        data.Version.Value++;

                        TaldavexSingleton.Context.Logger.Verbose( "Saved Successfully, at version: " + data.Version.Get() );
                        return Deferred<object>.Success(null);
                    }
                    else
                    {
                        var remoteData = DataEntity.Deserialize<UserData>(ctx.CurrentSettings.Get().CurrentUserId.Get(), result.Entity);

                        int compResult = data.CompareTo(remoteData);
                        TaldavexSingleton.Context.Logger.Silly( "Savegame Comparison: " + compResult + "  exp: " + data.Experience.Get() + " vs " + remoteData.Experience.Get() );

                        // When CompareTo gives zero or less, the local data is kept. It takes the
                        // remote version number and retries once (iterCount 0 to 1) with the
                        // throttle bypassed. A second conflict falls through to success without
                        // saving.
                        if ( compResult <= 0 )
                        {
                            TaldavexSingleton.Context.Logger.Verbose( "Local Savegame was better, upgrading " + data.Version.Get() + " -> " + remoteData.Version.Get() );
                            data.Version.Set( remoteData.Version.Get() );

                            if ( iterCount < 1 )
                            {
                                return ctx.SaveP( ++iterCount, true );
                            }
                        }
                        else
                        {
                            TaldavexSingleton.Context.Logger.Verbose( "Remote Savegame Was Better, Should swap and restart asap" );

                            // Otherwise the remote data is left on the context for MergeSaveGame
                            // to apply.
                            ctx.UserUpgrade = remoteData;
                        }

                        return Deferred<object>.Success(null);
                    }
                });
                
            }).Catch( (ex) => {
                Taldavex.F.IgnoreException(ex);
            } );
        }
        else
        {
            return Storage.SendForceSaveRequest( ctx, data, 1L ).Catch( (ex) => {
                Taldavex.F.IgnoreException(ex);
            } );
        }
	}

	public static IPromise MergeSaveGame(this GameContext ctx, IPromise alt = null)
	{
        if (alt == null)
        {
            alt = Deferred<object>.Success(null); //dummy pass through
        }

        return ctx.SaveP().ThenAsync( () => {
		    if( ctx.UserUpgrade != null )
		    {
			    TaldavexSingleton.Context.Logger.Info( "Returning to AppInit because of a savegame merge" );
			    var data = ctx.UserUpgrade;
			    // Cleared before BecomeUser so a later merge does not apply the same data twice.
			    ctx.UserUpgrade = null;
				return ctx.BecomeUser(ctx.CurrentSettings.Get().CurrentUserId.Get(), data, ctx.IsFacebook, true).Then(() => {
                    ctx.Save();
                });
		    }
            else
            {
                return alt;
            }

        });
	}
}
