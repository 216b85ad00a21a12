using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Achievements on an editor platform: AchievementManager runs its local backend, a counted
	/// event adds to a CountAchievement's count, and reaching the goal completes it once, in the
	/// user's save too.
	/// </summary>
	[Collection("Engine")]
	public class AchievementTests : IDisposable
	{
		public AchievementTests()
		{
			TestEngine.Reset("AchievementTests");
			Application.platform = RuntimePlatform.WindowsEditor;
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		[Fact]
		public void CountedEventsMoveTheCounterAndReachingTheGoalCompletesItOnce()
		{
			var user = TestGame.Start();
			var manager = new GameObject("AchievementManager").AddComponent<AchievementManager>();
			manager.Init(new AchievementSerializerImpl());
			var achievement = new CountAchievement("playhos", false, 3);
			manager.SetAchievements(new Dictionary<string, Achievement> { { "playhos", achievement } });
			int completions = 0;
			manager.AchievementCompleted += id => completions++;
			EngineHost.RunFrames(1);

			Assert.True(AchievementManager.ReportCountAchievementById("playhos", 2));
			Assert.Equal(2, achievement.GetCurrentAmount());
			Assert.False(achievement.Completed);

			AchievementManager.ReportCountAchievementById("playhos", 1);
			AchievementManager.ReportCountAchievementById("playhos", 1);

			Assert.True(achievement.Completed);
			Assert.Equal(1, completions);
			Assert.True(user.GetAchievementData("Ach_playhos").Completed.Get());
		}
	}
}
