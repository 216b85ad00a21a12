using System;
using System.IO;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Case progression: each dialog of a chapter brings its share of the chapter (recorded for the
	/// progress panel in the user's CurrentProgressionType); once the chapter's star wall is passed
	/// the case's save moves to the next chapter when the case scene loads again. The case scene's
	/// bottom menu shakes its daily quest button while a new daily quest waits.
	/// </summary>
	[Collection("Engine")]
	public class CaseProgressionTests : IDisposable
	{
		public CaseProgressionTests()
		{
			TestEngine.Reset("CaseProgressionTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		static ObjectData Add(uint id, ushort template, params uint[] outputs)
		{
			var data = new ObjectData { ObjectId = id, PrototypeId = template, TechnicalName = "Obj" + id };
			data.Outputs.AddRange(outputs);
			ObjectStore.Add(data);
			return data;
		}

		[Fact]
		public void DialogsFillTheChapterAndThePassedWallMovesTheCaseToTheNextChapter()
		{
			// Chapter 1: two dialogs, then the wall; chapter 2 starts with a third dialog.
			Add(1, BaseDialogue.TemplateId, 2);
			Add(2, BaseDialogue.TemplateId, 3);
			Add(3, BaseStarsWall.TemplateId, 4);
			Add(4, BaseDialogue.TemplateId);
			ArticyWrapper.SetupRepository("Case_A", true);

			var user = TestGame.Start();
			new GameObject("NavigationController").AddComponent<NavigationController>();
			NavigationController.CurrentCase = "Case_A";
			CaseProgressionUtils.CurrentProgress = 0f;
			CaseProgressionUtils.IsDirty = true;
			CaseProgressionUtils.CalculProgressionPercent();

			CaseProgressionUtils.CurrentProgress += CaseProgressionUtils.ProgressPadding;
			Assert.Equal(50f, CaseProgressionUtils.CurrentProgress);
			Assert.Equal((int)CaseProgressType.ChapterInProgress, user.CurrentProgressionType.Get());

			CaseProgressionUtils.CurrentProgress += CaseProgressionUtils.ProgressPadding;
			Assert.Equal((int)CaseProgressType.ChapterCompleted, user.CurrentProgressionType.Get());

			foreach (uint id in new uint[] { 1, 2, 3 })
			{
				ArticyWrapper.CompleteFragment(new Entity(new Access.Interop.Native.Reference(id)));
			}
			CaseProgressionUtils.IsDirty = true;
			CaseProgressionUtils.CalculProgressionPercent();

			Assert.Equal(2, user.GetCaseData("Case_A").CurrentChapter.Get());
			Assert.Equal(0f, CaseProgressionUtils.CurrentProgress);
			Assert.Equal(100f, CaseProgressionUtils.ProgressPadding);
		}

		[Fact]
		public void TheDailyQuestButtonShakesWhileANewQuestWaitsAndIdlesOnceItIsTaken()
		{
			// Three daily quests of one step each; the first two are the player's.
			var quests = ScriptableObject.CreateInstance<QuestItem>();
			foreach (string action in new[] { "PlayTask", "CollectClue", "UseHint" })
			{
				var quest = (QuestItem.Quest)quests.GetInstance(action);
				quest.mUID = action;
				quest.mQuestAction = action;
				quest.mRewardType = "XP";
				quest.mSpawnRate = 1;
			}
			TestGame.Start(quests, ScriptableObject.CreateInstance<NotificationTypeConfig>());
			FTUEUtils.SkipFTUE();
			FTUEUtils.FTUEData.TacticalBoosterLearned.Set(true);

			// Yesterday the player finished the first quest: today its cooldown is over and a new
			// quest waits.
			TaldavexSingleton.DebugOffset = -24 * 60 * 60;
			QuestController.Init();
			QuestController.SendAddEvent(QuestController.QuestAction.PlayTask);
			TaldavexSingleton.DebugOffset = 0;

			// The case scene's bottom menu, its prefab with the market and daily quest buttons.
			GameObject prefab = ScoreScreenTests.LoadGuiBundle("InvestigationBottomMenuView");
			var menu = prefab.GetComponent<InvestigationBottomMenuView>();
			TestGame.SetField(menu, "mMarketButton", TestGame.Child(prefab, "MarketButton").AddComponent<Button>());
			TestGame.SetField(menu, "mDailyQuestButton", TestGame.Child(prefab, "DailyQuestButton").AddComponent<Button>());
			TestGame.SetField(menu, "mDailyQuestAnimator", TestGame.Child(prefab, "DailyQuestAnimator").AddComponent<Animator>());
			InvestigationBottomMenuView view = null;
			GUIManager.ShowUI<InvestigationBottomMenuView>(new InvestigationBottomMenuModel(null)).Then(v => { view = v; }).Done();
			Assert.True(EngineHost.RunUntil(() => view != null && view.CurrentState() == "Opened", 100));

			// Opened with the new quest waiting, the button shakes.
			var animator = view.GetComponentInChildren<Animator>();
			Assert.True(animator.GetBool("Shake"));
			// The animator takes the opening Idle trigger on its way to shaking.
			animator.ResetTrigger("Idle");

			// The case scene, once populated, puts the new quest in place of the finished one: the
			// next check sets the button idle again.
			QuestController.ForceQuestUpdate();
			Assert.False(QuestController.HasNewQuest());
			Assert.True(EngineHost.RunUntil(() => animator.GetBool("Idle"), 200));
		}
	}
}
