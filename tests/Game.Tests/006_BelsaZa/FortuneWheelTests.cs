using System;
using System.IO;
using System.Linq;
using BelsaZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The world map's fortune wheel button: a free spin gives one of the wheel's configured prizes,
	/// and the next free spin comes only once the configured delay has passed; a press before that
	/// opens the paid wheel, which gives nothing until bought.
	/// </summary>
	[Collection("Engine")]
	public class FortuneWheelTests
	{
		public FortuneWheelTests()
		{
			TestEngine.Reset("FortuneWheelTests");
		}

		[Fact]
		public void AFreeSpinGivesAConfiguredPrizeAndTheNextComesAfterTheDelay()
		{
			var wheel = ScriptableObject.CreateInstance<FortuneWheelConfig>();
			TestGame.SetField(wheel, "mPrizes", ScoreScreenTests.Prizes);
			TestGame.SetField(wheel, "mWorldmap", ScoreScreenTests.MasteredWheel);
			TestGame.SetField(wheel, "mWorldmapMegaReward", ScoreScreenTests.MasteredWheel);
			TestGame.SetField(wheel, "mWorldmapWheelDelayInHours", 22);
			TestGame.SetField(wheel, "mShowTimer", 1);
			SaveData.UserData user = TestGame.Start(wheel);
			FTUEUtils.SkipFTUE();
			FTUEUtils.FTUEData.TacticalBoosterLearned.Set(true);

			// The button's prefab: its lights, labels and ticket.
			GameObject prefab = ScoreScreenTests.LoadGuiBundle("FortuneWheelButtonView");
			var button = prefab.GetComponent<FortuneWheelButtonView>();
			TestGame.SetField(button, "mFlashingLights", Child(prefab, "FlashingLights"));
			TestGame.SetField(button, "mConstantLights", Child(prefab, "ConstantLights"));
			TestGame.SetField(button, "mTimerLabel", Child(prefab, "TimerLabel").AddComponent<Text>());
			TestGame.SetField(button, "mSpinLabel", Child(prefab, "SpinLabel").AddComponent<Text>());
			TestGame.SetField(button, "mFreeTicket", Child(prefab, "FreeTicket").AddComponent<Animator>());

			FortuneWheelButtonView view = null;
			GUIManager.ShowUI<FortuneWheelButtonView>(new FortuneWheelButtonModel(null)).Then(v => { view = v; }).Done();
			Assert.True(EngineHost.RunUntil(() => view != null, 100));
			// Never used before: the free spin is there.
			Assert.True(EngineHost.RunUntil(() => view.IsTimerDone, 10));

			var before = ScoreScreenTests.Holdings(user);
			view.OnPress();
			var gained = ScoreScreenTests.Holdings(user).Where(pair => pair.Value != before[pair.Key]).Select(pair => pair.Key + "+" + (pair.Value - before[pair.Key])).ToList();
			Assert.Single(gained);
			Assert.Contains(gained[0], new[] { "Coffee+1", "Donut+2", "Steak+3", "TimeBooster+4", "HelperBooster+5", "MultiplierBooster+6" });
			long usedAt = user.WorldmapFortuneWheelLastUseTime.Get();
			Assert.True(Math.Abs((TaldavexSingleton.CurrentTime - new DateTime(usedAt)).TotalMinutes) < 1);
			Assert.False(view.IsTimerDone);

			// Pressed again an hour later: the paid wheel, no prize, the free spin's time kept.
			TaldavexSingleton.DebugOffset += 3600;
			EngineHost.Step();
			var afterFirst = ScoreScreenTests.Holdings(user);
			view.OnPress();
			Assert.Equal(afterFirst, ScoreScreenTests.Holdings(user));
			Assert.Equal(usedAt, user.WorldmapFortuneWheelLastUseTime.Get());

			// 22 hours after the free spin the next one is free again.
			TaldavexSingleton.DebugOffset += 21 * 3600 + 1;
			Assert.True(EngineHost.RunUntil(() => view.IsTimerDone, 10));
			view.OnPress();
			Assert.Single(ScoreScreenTests.Holdings(user).Where(pair => pair.Value != afterFirst[pair.Key]));
			Assert.True(user.WorldmapFortuneWheelLastUseTime.Get() > usedAt);
		}

		static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
