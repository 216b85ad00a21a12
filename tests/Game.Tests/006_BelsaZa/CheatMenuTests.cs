using System;
using System.IO;
using BelsaZa;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// A cheat the game registers with CheatMenu, run as the menu's button runs it: "Clear user + FTUE 2"
	/// replaces the save with a new user that has the first tutorial done and starts the second at level 2.
	/// </summary>
	[Collection("Engine")]
	public class CheatMenuTests
	{
		public CheatMenuTests()
		{
			TestEngine.Reset("CheatMenuTests");
		}

		[Fact]
		public void ClearUserCheatResetsTheSaveAsItSays()
		{
			// The menu object of the boot scene, up before the singletons register their cheats.
			new GameObject("CheatMenu").AddComponent<CheatMenu>();
			SaveData.UserData before = TestGame.Start();
			before.Level.Set(7);
			before.Cash.Set(120);

			// The menu view lists the model's actions as buttons; pressing one runs its delegate.
			var model = (CheatMenuModel)typeof(CheatMenu).GetProperty("Model", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(CheatMenu.Instance);
			CheatActionEntry clear = model.Actions["taldavexClearFTUE1"];
			clear.mActionDelegate();
			Assert.True(EngineHost.RunUntil(() => EngineHost.QuitRequested, 300));

			SaveData.UserData after = TaldavexSingleton.Context.CurrentUser.Get();
			Assert.NotSame(before, after);
			Assert.Equal(2, after.Level.Get());
			Assert.NotEqual(120, after.Cash.Get());
			Assert.True(FTUEUtils.FTUEData.FTUECompleted.Get());
			Assert.Equal(1, PlayerPrefs.GetInt("FTUECompleted"));
			TestEngine.WaitForSaves();
		}
	}
}
