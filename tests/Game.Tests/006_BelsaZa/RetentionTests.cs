using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Come-back gift (DynamicRetentionSystem): the days since the last launch add up toward the
	/// configured milestones, and on the return the gift of the milestone reached is given once.
	/// Days played in a row, counted by the save, make the player active, and an active player's
	/// first DaysToBecomeInactive days away don't count. Days pass through the game's own clock
	/// offset (the Time Machine's).
	/// </summary>
	[Collection("Engine")]
	public class RetentionTests
	{
		private const int Day = 24 * 60 * 60;
		private static readonly int[] Milestones = { 3, 7, 14, 21, 30 };
		private static readonly int[] CashAmounts = { 50, 100, 150, 200, 250 };

		public RetentionTests()
		{
			TestEngine.Reset("RetentionTests");
		}

		private static SaveData.UserData Start()
		{
			var config = ScriptableObject.CreateInstance<DynamicRetentionConfig>();
			string[] order = { "First", "Second", "Third", "Fourth", "Fifth" };
			for (int i = 0; i < order.Length; i++)
			{
				TestGame.SetField(config, "m" + order[i] + "RetentionDay", Milestones[i]);
				TestGame.SetField(config, "m" + order[i] + "RetentionCashAmount", CashAmounts[i]);
				TestGame.SetField(config, "m" + order[i] + "RetentionSteakAmount", 1);
			}
			TestGame.SetField(config, "mSteakGiftPercentage", 0);
			TestGame.SetField(config, "mDaysToBecomeActive", 3);
			TestGame.SetField(config, "mDaysToBecomeInactive", 2);
			TestGame.SetField(config, "mDaysToClaimReward", 2);
			var user = TestGame.Start(config, ScriptableObject.CreateInstance<NotificationTypeConfig>());
			new GameObject("NavigationController").AddComponent<NavigationController>();
			// Still in the tutorial, past its cash step: days are counted, gifts come without popup.
			FTUEUtils.FTUEData.ResourceCashLearned.Set(true);
			return user;
		}

		// The player comes back to the game on the given day and plays (the save counts the day).
		private static void PlayOnDay(int day)
		{
			TaldavexSingleton.DebugOffset = day * Day;
			EngineHost.SendApplicationFocus(true);
			TaldavexSingleton.Context.Save(true);
		}

		// A gift's own save runs on a pool thread and reads the context: let it run before the
		// next test's reset takes the context away.
		private static void WaitForQueuedSave()
		{
			using (var queued = new System.Threading.ManualResetEventSlim())
			{
				System.Threading.ThreadPool.QueueUserWorkItem(_ => queued.Set());
				Assert.True(queued.Wait(2000));
			}
			TaldavexSingleton.Context.Save(true);
		}

		[Fact]
		public void DaysCountTowardTheMilestonesAndEachGiftIsGivenOnce()
		{
			var user = Start();
			int cash = user.Cash.Get();

			// Day 0 the game starts (AppInit), then the player comes back each day: each day since the
			// last launch counts.
			DynamicRetentionSystem.SetInactiveDays();
			TaldavexSingleton.Context.Save(true);
			PlayOnDay(1);
			PlayOnDay(2);
			Assert.Equal(3, user.ConsecutivePlayedDays.Get());
			Assert.False(user.IsActivePlayer.Get());
			Assert.Equal(cash, user.Cash.Get());

			// Day 3: the first milestone, given; three days in a row make the player active.
			PlayOnDay(3);
			Assert.Equal(3, PlayerPrefs.GetInt("DynamicRetentionInactiveDays"));
			Assert.True(user.IsActivePlayer.Get());
			Assert.Equal(cash + CashAmounts[0], user.Cash.Get());
			Assert.Equal(1, PlayerPrefs.GetInt("DynamicRetentionNotificationsReceived"));

			// Back again the same day: that milestone was given already.
			PlayOnDay(3);
			Assert.Equal(cash + CashAmounts[0], user.Cash.Get());

			// Five days away: an active player's first two don't count, so 6, short of 7; the
			// absence ends the activity and the streak.
			PlayOnDay(8);
			Assert.Equal(6, PlayerPrefs.GetInt("DynamicRetentionInactiveDays"));
			Assert.False(user.IsActivePlayer.Get());
			Assert.Equal(1, user.ConsecutivePlayedDays.Get());
			Assert.Equal(cash + CashAmounts[0], user.Cash.Get());

			// One more day reaches the second milestone.
			PlayOnDay(9);
			Assert.Equal(cash + CashAmounts[0] + CashAmounts[1], user.Cash.Get());
			Assert.Equal(2, PlayerPrefs.GetInt("DynamicRetentionNotificationsReceived"));
			WaitForQueuedSave();
		}
	}
}
