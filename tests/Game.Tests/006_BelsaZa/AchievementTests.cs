using System;
using System.Collections.Generic;
using System.IO;
using BelsaZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Achievements on an editor platform: AchievementManager runs its local backend, a counted
	/// event adds to a CountAchievement's count, and reaching the goal completes it once, in the
	/// user's save too. On the achievements screen a completed step is claimed for its reward.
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

		[Fact]
		public void AClaimedStepSendsTheClaimPopupBackToIdleAfterTheBadgeFlight()
		{
			var user = TestGame.Start();
			var manager = new GameObject("AchievementManager").AddComponent<AchievementManager>();
			manager.Init(new AchievementSerializerImpl());
			// A family of three steps rewarding cash, its first step done.
			var first = new CountAchievement("playhos_step1", false, 1);
			var second = new CountAchievement("playhos_step2", false, 2);
			var third = new CountAchievement("playhos_step3", false, 3);
			manager.SetAchievements(new Dictionary<string, Achievement> { { first.ID, first }, { second.ID, second }, { third.ID, third } });
			var family = new AchievementsFamily(first, second, third, "playhos", null, null, (int)AchievementsFamily.AchievementReward.Cash, 100, 200, 300);
			manager.SetAchievementFamilies(new Dictionary<string, AchievementsFamily> { { "playhos", family } });
			EngineHost.RunFrames(1);
			AchievementManager.ReportCountAchievementById("playhos_step1", 1);
			// The screen was opened before: its one-time reward for earlier achievements is taken.
			user.HasClaimedRetroAchievementRewards.Set(true);
			int cash = user.Cash.Get();

			// The screen's prefab: a row of the list with its claim section, the popup's animator.
			var view = ScoreScreenTests.LoadGuiBundle("AchievementQuestView").GetComponent<AchievementQuestView>();
			var row = Child(view.gameObject, "AchievementPrefab").AddComponent<AchievementGroupEntry>();
			var claim = Child(row.gameObject, "ClaimSection").AddComponent<ClaimButtonHandler>();
			SetField(claim, "mEntry", row);
			SetField(row, "mClaimButtonHandler", claim);
			SetField(row, "mAnimator", Child(row.gameObject, "RowAnimator").AddComponent<Animator>());
			row.gameObject.AddComponent<LayoutElement>().minHeight = 100;
			SetField(view, "mAchievementPrefab", row);
			WorldMapTests.FillMapView(claim);
			WorldMapTests.FillMapView(row);
			WorldMapTests.FillMapView(view);
			view.transform.Find("mPooledScroll").GetComponent<PooledScrollList>().content.gameObject.AddComponent<VerticalLayoutGroup>();

			AchievementQuestView screen = null;
			GUIManager.ShowUI<AchievementQuestView>(new AchievementQuestModel(), null, true).Then(v => { screen = v; }).Done();
			Assert.True(EngineHost.RunUntil(() => screen != null && screen.CurrentState() == "Opened", 100));

			// The player presses the row's claim button; the popup's gift and badge animations
			// end, then the badge flies to the row.
			var entry = screen.transform.Find("mPooledScroll").GetComponent<PooledScrollList>().content.GetChild(0).GetComponent<AchievementGroupEntry>();
			entry.OnRewardClaimClick();
			screen.OnGiftAnimationEnd();
			screen.OnClaimAnimationEnd();
			var rowAnimator = entry.transform.Find("RowAnimator").GetComponent<Animator>();
			Assert.True(EngineHost.RunUntil(() => rowAnimator.GetBool("UserHasClaimed"), 100));

			Assert.Equal(cash + 100, user.Cash.Get());
			// The popup is told to go back to idle, and the trigger stays set for its animator.
			Assert.True(screen.transform.Find("mPopupAnimator").GetComponent<Animator>().GetBool("GoToIdle"));
		}
	}
}
