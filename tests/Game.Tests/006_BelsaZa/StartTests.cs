using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Access;
using ArticyEngine.Structures;
using BelsaZa;
using CoreEngine.BundleManager;
using CoreEngine.Social;
using CoreEngine.TimeTracker;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The game's start as the player runs it: splash, PreInit, AppInit (boot bundles from the local
	/// bundle folder), then the main menu with its view, on a fresh data root; then what the boot
	/// scenes hold: the load-time tracker (timing a scene change after the start behind the loading
	/// screen), the audio object, the local notifications, the error popup.
	/// </summary>
	[Collection("Engine")]
	public class StartTests
	{
		public StartTests()
		{
			TestEngine.Reset("StartTests");
			// A fresh device: nothing scheduled yet.
			ELANManager.CancelAllNotifications();
		}

		[Fact]
		public void StartReachesTheMainMenuWithTheTrackerAudioAndNotificationsOfItsScenes()
		{
			Assert.True(Player.BootScenes.Run(1000));

			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(GUIManager.IsUITypeActive(typeof(MainMenuView)));
			string userId = TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get();
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "usr_" + userId)));
			Assert.True(FTUEUtils.IsFtueCompleted);

			// The tracker is active with the app's version, and its first report goes out after 45 s.
			TimeTrackerUtil.StartTracking("MainMenu");
			TimeTrackerUtil.StopTracking("MainMenu");
			var tag = (Dictionary<string, object>)Assert.Single((List<object>)MiniJSON.Json.Deserialize(TimeTracker.GetJsonReport()));
			Assert.Equal("MainMenu", tag["Tag"]);
			Assert.Equal(AppInfos.FullVersionNumber, tag["Version"]);
			EngineHost.RunFrames((int)(46 / EngineHost.FrameDeltaTime));
			Assert.Equal("[]", TimeTracker.GetJsonReport());

			// The Sounds scene's audio object outlived the loads: the menu music pauses with the
			// app's focus and comes back a second after it returns.
			Assert.True(AudioSettingsManager.IsInitialized);
			var music = PlaylistController.InstanceByName("PlaylistController_Main");
			Assert.Equal("Menu_Music", music.PlaylistName);
			EngineHost.SendApplicationFocus(false);
			Assert.False(music.HasPlaylist);
			EngineHost.SendApplicationFocus(true);
			EngineHost.RunFrames((int)(1.5f / EngineHost.FrameDeltaTime));
			Assert.Equal("Menu_Music", music.PlaylistName);

			// Spent energy is announced when it is full again, until the options turn notifications off.
			Assert.Empty(ELANManager.Scheduled);
			ResourcesHelper.SpendResource(ResourceType.Energy, "HO_Kitchen", 1);
			Assert.Single(ELANManager.Scheduled);
			new OptionsModel().ToggleNotifications(false);
			Assert.Empty(ELANManager.Scheduled);

			// The rounds last a week from 1-1-2016: the clock moves to half way through a round's
			// third day, so the day later below stays in that round whatever today is.
			var rounds = SwrveConfig.Get<TournamentGlobalConfig>();
			double roundSeconds = rounds.TournamentLengthInDays * 24 * 60 * 60;
			double intoRound = (TaldavexSingleton.CurrentTime - rounds.AutonomyBeginning).TotalSeconds % roundSeconds;
			TaldavexSingleton.DebugOffset = roundSeconds - intoRound + 2.5 * 24 * 60 * 60;

			// Play goes to the world map (its scene holds the controller, the story one case) on the
			// shipped configs, behind the loading screen, which the tracker times.
			ObjectStore.Clear();
			ObjectStore.Add(new ObjectData { ObjectId = 1, PrototypeId = WorldMapOrderedCases.TemplateId, Properties = { { "OrderedCases", "Case_A" } } });
			AssetLoader.RegisterAssetLoaderHandler(WorldMapViews());
			EngineHost.RegisterScene("WorldMap", () => WorldMapTests.MapScene());
			var user = TaldavexSingleton.Context.CurrentUser.Get();
			int cash = user.Cash.Get();
			Object.FindObjectOfType<MainMenuView>().PlayClicked();
			// The loading view opens the screen the transition table gives a change from the menu to the map.
			Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(LoadingView)) && Object.FindObjectOfType<Loading_GenericView>() != null, 100));
			// Once the map is populated the loading ends: both close, and the report holds the change.
			Assert.True(EngineHost.RunUntil(() => !LoadingController.IsLoading && Object.FindObjectOfType<LoadingView>() == null && Object.FindObjectOfType<Loading_GenericView>() == null, 1000));
			Assert.Equal("WorldMap", Application.loadedLevelName);
			var transition = (Dictionary<string, object>)Assert.Single((List<object>)MiniJSON.Json.Deserialize(TimeTracker.GetJsonReport()));
			Assert.Equal("MainMenu-WorldMap", transition["Tag"]);

			// The first arrival opens the daily reward of the streak's first day; accepting and
			// closing it gives that day's cash once and unlocks the map.
			var map = Object.FindObjectOfType<WorldMapController>();
			Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(DailyRewardPopupView)), 100));
			var daily = Object.FindObjectOfType<DailyRewardPopupView>();
			Assert.False(map.CanOpenPopup);
			daily.ApplyReward();
			daily.Close();
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<DailyRewardPopupView>() == null && map.CanOpenPopup, 100));
			Assert.Equal(cash + SwrveConfig.Get<DailyRewardConfig>().GetDailyGiftData(1).RewardQuantity, user.Cash.Get());

			// A day later the round before the current one has ended with the player ranked: back
			// on the map behind the loading screen, its result comes first, and once claimed and
			// closed, the daily reward of the streak's second day follows.
			TaldavexSingleton.DebugOffset += 24 * 60 * 60;
			TaldavexSingleton.Context.Save(true);
			var ended = SwrveConfig.Get<TournamentConfig>().Tournaments.Single(tournament => tournament != TournamentUtils.CurrentTournament);
			var round = user.GetTournamentData(ended.mTournamentName);
			round.PlayerRank.Set(1);
			round.PlayersCount.Set(5);
			round.RewardType.Set("Coins");
			round.RewardAmmount.Set(100);
			int coins = user.SocialCoins.Get();
			NavigationController.LoadScenePromise(Scenes.WorldMap).Done();
			Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(TournamentResultView)), 1000));
			Assert.False(LoadingController.IsLoading);
			Object.FindObjectOfType<TournamentResultView>().OnClaimClicked();
			Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(DailyRewardPopupView)) && !GUIManager.IsUITypeActive(typeof(TournamentResultView)), 100));
			Assert.Equal(coins + 100, user.SocialCoins.Get());
		}

		/// <summary>
		/// The world map's views as the GUI bundle's prefabs hold them.
		/// </summary>
		static MinigameTests.Prefabs WorldMapViews()
		{
			var prefabs = new MinigameTests.Prefabs();
			foreach (System.Type type in new[] { typeof(ResourcesView), typeof(FortuneWheelButtonView), typeof(WorldmapMenuBarView), typeof(TournamentIconView), typeof(AdsTheaterView), typeof(DailyRewardPopupView), typeof(TournamentResultView) })
			{
				WorldMapTests.FillMapView(prefabs.Prefab(type.Name).AddComponent(type));
			}
			WorldMapTests.FillResourceTranslator(prefabs.Prefab("ResourceTranslator"));
			return prefabs;
		}

		[Fact]
		public void AFailedDownloadOpensTheErrorPopupAndItsButtonClosesIt()
		{
			Assert.True(Player.BootScenes.Run(1000));

			// The navigation's download watcher hears that a bundle failed, as its wait state reports it.
			GameObject.Find("NavigationController").GetComponent<DownloadWatcher>().SendEvent("onDownloadFailed");
			Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(GenericMessageView)), 100));
			var popup = Object.FindObjectOfType<GenericMessageView>();
			Assert.Equal("Error", popup.Title);
			Assert.Equal("The game could not be loaded.", popup.Message);

			popup.OnCloseClicked();
			Assert.True(EngineHost.RunUntil(() => !GUIManager.IsUITypeActive(typeof(GenericMessageView)), 100));
			Assert.True(GUIManager.IsUITypeActive(typeof(MainMenuView)));
		}

		[Fact]
		public void AFailedBootBundleDownloadShowsTheRetryPopupAndStaysOffTheMainMenu()
		{
			// The boot scenes, with the scene bundle missing from the app's bundle folder.
			Player.BootScenes.Register();
			string bundle = Path.Combine(Application.streamingAssetsPath, "Bundles", "Common", "BaseScenes.unity3d");
			byte[] content = File.ReadAllBytes(bundle);
			File.Delete(bundle);
			Application.LoadLevel(Player.BootScenes.FirstScene);
			Player.BootScenes.SeedFinishedTutorial();

			// The retry popup comes up (again after each failed retry), and the start never goes on
			// to the menu meanwhile.
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<AndroidMessage>() != null, 1000));
			Assert.False(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 300));

			// With the bundle back, the popup's retry reaches the menu.
			File.WriteAllBytes(bundle, content);
			Assert.True(EngineHost.RunUntil(Player.BootScenes.MainMenuIsUp, 1000));
		}

		[Fact]
		public void AStartOnAFrenchDeviceShowsTheFrenchSplashText()
		{
			Application.systemLanguage = SystemLanguage.French;
			// LocalLoader reads the folder of the first data root of the process (the app's own never
			// changes): the shipped locales go there too.
			string folder = (string)typeof(LocalLoader).GetField("mLocalPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets", "Locales")))
			{
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
			}

			Assert.True(Player.BootScenes.Run(1000));

			Assert.Equal("fr", LocalizationManager.CurrentLanguage);
			Assert.Equal("Tous droits réservés.", GameObject.Find("LegalNotifA").GetComponent<Text>().text);
			// Not signed in to Facebook: once shown, the menu offers play as a guest.
			EngineHost.RunFrames(2);
			Assert.Equal("Jouer en invité", GameObject.Find("PlayButton").GetComponentInChildren<Text>().text);
		}

		[Fact]
		public void AfterTheStartALevelUpCompletesItsAchievementAndFacebookConnectLeavesTheUserUnconnected()
		{
			// An editor run: the achievements keep their progress locally.
			Application.platform = RuntimePlatform.WindowsEditor;
			Assert.True(Player.BootScenes.Run(1000));
			var user = TaldavexSingleton.Context.CurrentUser.Get();
			int cash = user.Cash.Get();

			// Level 1's experience takes the player to level 2, the easy reach-level step's goal.
			var easy = AchievementManager.Instance.Get<CountAchievement>("reachlevelxeasy");
			Assert.False(easy.Completed);
			user.Experience.Value += XpLevelManager.GetMaxXpForLevel(1);
			Assert.Equal(2, user.Level.Get());
			Assert.True(easy.Completed);
			Assert.False(AchievementManager.Instance.Get<CountAchievement>("reachlevelxmedium").Completed);

			// The Facebook sign-in answers that nobody logged in: one answer, no connection, no reward.
			var answers = new List<SocialResult>();
			new FacebookConnectModel(answers.Add).Connect();
			EngineHost.RunFrames(3);
			Assert.Single(answers);
			Assert.False(SocialController.IsLoggedIn(SocialNetwork.Facebook));
			Assert.False(TaldavexSingleton.Context.IsFacebook);
			Assert.False(user.FacebookConnectRewardBeenGranted.Get());
			Assert.Equal(cash, user.Cash.Get());
		}
	}
}
