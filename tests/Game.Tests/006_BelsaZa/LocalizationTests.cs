using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Localisation as the splash scene starts it: LanguageManager picks the language (saved choice,
	/// else the device's), LocalizationManager takes it and loads that language's embedded table
	/// from StreamingAssets/Locales; GetLocal looks keys up there and gives back the key itself
	/// (lower-cased) when no table has it.
	/// </summary>
	[Collection("Engine")]
	public class LocalizationTests
	{
		public LocalizationTests()
		{
			TestEngine.Reset("LocalizationTests");
			// LocalLoader reads the folder once per process (Unity's streaming-assets path never
			// changes within one), so the tables go where it reads.
			string folder = (string)typeof(LocalLoader).GetField("mLocalPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "EmbeddedLocal_en.txt"), "SPLASH_LOADING=Loading...\nSPLASH_TIP=Look closely@@and find\n");
			File.WriteAllText(Path.Combine(folder, "EmbeddedLocal_fr.txt"), "SPLASH_LOADING = Chargement...\nno key on this line\nSPLASH_TIP=Regardez=bien\n");
		}

		// The splash scene's objects, then its Start loading the embedded locales.
		private static void StartSplash()
		{
			var go = new GameObject("Localization");
			go.AddComponent<LanguageManager>();
			go.AddComponent<LocalizationManager>();
			EngineHost.Step();
			var loaded = false;
			LocalizationManager.LoadEmbeddedLocals(() => loaded = true);
			Assert.True(EngineHost.RunUntil(() => loaded, 10));
		}

		[Fact]
		public void KeysComeFromTheDeviceLanguagesTableAndAMissingKeyGivesItsName()
		{
			Application.systemLanguage = SystemLanguage.French;
			StartSplash();

			Assert.Equal("fr", LocalizationManager.CurrentLanguage);
			Assert.Equal("Chargement...", LocalizationManager.GetLocal("SPLASH_LOADING"));
			Assert.Equal("Regardez=bien", LocalizationManager.GetLocal("splash_tip"));
			Assert.Equal("splash_missing", LocalizationManager.GetLocal("SPLASH_MISSING"));
		}

		[Fact]
		public void ASavedChoiceWinsAndAnUnsupportedDeviceLanguageGivesEnglish()
		{
			Application.systemLanguage = SystemLanguage.Japanese;
			StartSplash();
			Assert.Equal("en", LocalizationManager.CurrentLanguage);
			Assert.Equal("Look closely\nand find", LocalizationManager.GetLocal("SPLASH_TIP"));

			// The language the player chose last time, kept in PlayerPrefs.
			UnityEngine.Object.Destroy(GameObject.Find("Localization"));
			EngineHost.Step();
			PlayerPrefs.SetString("Language", "fr");
			StartSplash();
			Assert.Equal("fr", LocalizationManager.CurrentLanguage);
			Assert.Equal("Chargement...", LocalizationManager.GetLocal("SPLASH_LOADING"));
		}
	}
}
