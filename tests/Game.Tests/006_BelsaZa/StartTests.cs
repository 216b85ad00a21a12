using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The game's start as the player runs it: splash, PreInit, AppInit (boot bundles from the local
	/// bundle folder), then the main menu with its view, on a fresh data root.
	/// </summary>
	[Collection("Engine")]
	public class StartTests
	{
		public StartTests()
		{
			TestEngine.Reset("StartTests");
		}

		[Fact]
		public void StartReachesTheMainMenuAndWritesTheSave()
		{
			Assert.True(Player.BootScenes.Run(1000));

			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(BelsaZa.GUIManager.IsUITypeActive(typeof(BelsaZa.MainMenuView)));
			string userId = TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get();
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "usr_" + userId)));
			Assert.True(FTUEUtils.IsFtueCompleted);
		}
	}
}
