using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The user's save as the game keeps it: TaldavexSingleton's GameContext writes the current user
	/// to the encrypted usr_ file under the persistent data path, and the context of a new start
	/// reads it back.
	/// </summary>
	[Collection("Engine")]
	public class SaveLoadTests
	{
		public SaveLoadTests()
		{
			TestEngine.Reset("SaveLoadTests");
		}

		// Ends that start (its objects go, its files stay): the next one reads the files again.
		static void Quit()
		{
			TestEngine.WaitForSaves();
			EngineHost.Reset(EngineHost.DataRoot);
		}

		static string SaveFile(GameContext ctx)
		{
			return Path.Combine(Application.persistentDataPath, "usr_" + ctx.CurrentSettings.Get().CurrentUserId.Get());
		}

		static void SaveLevelCashAndCase(GameContext ctx, int level, int cash, string progression)
		{
			var user = ctx.CurrentUser.Get();
			user.Level.Set(level);
			user.Cash.Set(cash);
			user.GetCaseData("Case_01").Progression.Set(progression);
			ctx.Save(true);
		}

		[Fact]
		public void SavedUserIsReadBackEncryptedByTheNextStart()
		{
			var ctx = TestGame.Context();
			SaveLevelCashAndCase(ctx, 7, 120, "Chapter_2");
			string file = SaveFile(ctx);
			Quit();

			Assert.True(File.Exists(file));
			Assert.DoesNotContain("Chapter_2", File.ReadAllText(file));

			var user = TestGame.Context().CurrentUser.Get();
			Assert.Equal(7, user.Level.Get());
			Assert.Equal(120, user.Cash.Get());
			Assert.Equal("Chapter_2", user.GetCaseData("Case_01").Progression.Get());
		}

		[Fact]
		public void DamagedSaveFallsBackToItsBackupThenToANewUser()
		{
			var ctx = TestGame.Context();
			SaveLevelCashAndCase(ctx, 5, 40, "Chapter_1");
			string file = SaveFile(ctx);
			Quit();

			// A save cut short leaves the previous file as ".bak"; the damaged file is skipped for it.
			File.Copy(file, file + ".bak");
			File.WriteAllText(file, "not a save");
			var user = TestGame.Context().CurrentUser.Get();
			Assert.Equal(5, user.Level.Get());
			Assert.Equal("Chapter_1", user.GetCaseData("Case_01").Progression.Get());
			Quit();

			// With both unreadable the game starts over with a new user.
			File.WriteAllText(file, "not a save");
			File.WriteAllText(file + ".bak", "not a save either");
			user = TestGame.Context().CurrentUser.Get();
			Assert.Equal(1, user.Level.Get());
			Assert.Equal(0, user.Cash.Get());
			Assert.Equal(string.Empty, user.GetCaseData("Case_01").Progression.Get());
		}
	}
}
