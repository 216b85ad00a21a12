using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using CoreEngine.BundleManager;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The world map: the story gives the cases in order, the save says which are reached (new),
	/// which have their wall passed (unlocked) and how many stars each holds; WorldMapController
	/// gives each case's marker that state. Arriving on the map, the player gets the server's
	/// notifications in the mailbox, a finished tournament round's result and, on a new day of the
	/// streak, the daily reward.
	/// </summary>
	[Collection("Engine")]
	public class WorldMapTests : IDisposable
	{
		// The views the map shows, as the GUI bundle holds them.
		static readonly string[] MapViews = { "WorldmapMarkerView", "ResourcesView", "WorldmapMenuBarView", "FortuneWheelButtonView", "TournamentIconView", "AdsTheaterView", "TournamentResultView", "DailyRewardPopupView" };

		public WorldMapTests()
		{
			TestEngine.Reset("WorldMapTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		/// <summary>
		/// The remote configs the map's views read, their defaults unless given.
		/// </summary>
		static SaveData.UserData Start(params SwrveConfig[] configs)
		{
			var tournaments = ScriptableObject.CreateInstance<TournamentGlobalConfig>();
			TestGame.SetField(tournaments, "mAutonomyBeginningStr", DateTime.UtcNow.AddDays(-10).ToString("d-M-yyyy"));
			var loop = ScriptableObject.CreateInstance<TournamentConfig>();
			TestGame.SetField(loop, "mTournaments", new System.Collections.Generic.List<TournamentConfig.Tournament> { new TournamentConfig.Tournament { mUID = "A", mOrderInLoop = 1, mTournamentName = "Park" } });
			var all = configs.ToList();
			foreach (SwrveConfig config in new SwrveConfig[] { tournaments, loop }.Concat(new[] { typeof(XpLevelConfig), typeof(BoostEnergyBarConfig), typeof(VideoAdsConfig), typeof(ToggleConfig), typeof(StarterPackBundlePackConfig), typeof(MailboxAdsConfig), typeof(FeedDataConfig), typeof(FriendReferralConfig), typeof(FortuneWheelConfig), typeof(NotificationTypeConfig), typeof(InvestigationConfig) }.Select(type => (SwrveConfig)ScriptableObject.CreateInstance(type))))
			{
				if (!all.Any(given => given.GetType() == config.GetType()))
				{
					all.Add(config);
				}
			}
			// A fresh process: nothing pending for the map from other tests.
			TournamentUtils.ShowTournamentViewOnWorldMap = false;
			WorldMapController.ShouldShowDailyReward = false;
			return TestGame.Start(all.ToArray());
		}

		static void AddStory(uint id, ushort template, string property, string value)
		{
			var data = new ObjectData { ObjectId = id, PrototypeId = template, TechnicalName = "Obj" + id };
			data.Properties[property] = value;
			ObjectStore.Add(data);
		}

		/// <summary>
		/// The world map scene's views: their prefabs hold an object for each field the views name.
		/// </summary>
		static void LoadMapViews()
		{
			ScoreScreenTests.LoadGuiBundle(MapViews.Append("ResourceTranslator").ToArray());
			foreach (string view in MapViews)
			{
				FillMapView(AssetLoader.LoadAsset<GameObject>(view).GetComponent(view));
			}
			foreach (var state in AssetLoader.LoadAsset<GameObject>("WorldmapMarkerView").GetComponentsInChildren<WorldmapMarkerState>(true))
			{
				var icon = (GameObject)typeof(WorldmapMarkerState).GetField("mCurrentCaseIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(state);
				icon.AddComponent<ActionAnimEnd>();
				icon.AddComponent<Animation>();
			}
			AssetLoader.LoadAsset<GameObject>("WorldmapMarkerView").GetComponent<WorldmapMarkerView>().MarkerNode.AddComponent<ActionAnimEnd>().gameObject.AddComponent<Animation>();
			FillResourceTranslator(AssetLoader.LoadAsset<GameObject>("ResourceTranslator"));
			new GameObject("NavigationController").AddComponent<NavigationController>();
		}

		/// <summary>
		/// The resource flight's prefab, its flying icon included.
		/// </summary>
		internal static void FillResourceTranslator(GameObject prefab)
		{
			var translator = prefab.AddComponent<ResourceTranslationFXGenerator>();
			FillPrefab(translator, translator.gameObject, 0);
			var flight = ((GameObject)typeof(ResourceTranslationFXGenerator).GetField("mTranslatorGeneric", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(translator)).AddComponent<ResourceTranslationFX>();
			FillPrefab(flight, flight.gameObject, 0);
		}

		/// <summary>
		/// A map view's prefab: an object for each field the view names, the resource bar's canvas, animations
		/// and energy boost, the ads theater's halo material, the daily reward's days.
		/// </summary>
		internal static void FillMapView(Component view)
		{
			FillPrefab(view, view.gameObject, 4);
			if (view is ResourcesView)
			{
				view.gameObject.AddComponent<Canvas>();
				view.gameObject.AddComponent<BoostEnergyBar>();
				foreach (var bar in view.GetComponentsInChildren<ProgressBar>(true))
				{
					bar.gameObject.AddComponent<Animation>();
				}
			}
			else if (view is AdsTheaterView)
			{
				TestGame.SetField(view, "mMaterial", new Material((Shader)null));
			}
			else if (view is DailyRewardPopupView)
			{
				FillDailyRewardPopup((DailyRewardPopupView)view);
			}
		}

		/// <summary>
		/// The daily reward popup's prefab: a gift, a day label and a helper section for each of the five days.
		/// </summary>
		static void FillDailyRewardPopup(DailyRewardPopupView popup)
		{
			TestGame.SetField(popup, "Rewards", Enumerable.Range(1, 5).Select(i => new DailyRewardPopupView.DailyGiftGUI
			{
				ActivateAnimator = TestGame.Child(popup.gameObject, "Gift" + i).AddComponent<Animator>(),
				GiftImage = TestGame.Child(popup.gameObject, "GiftImage" + i).AddComponent<UnityEngine.UI.Image>(),
				GiftQuantity = TestGame.Child(popup.gameObject, "GiftQuantity" + i).AddComponent<UnityEngine.UI.Text>()
			}).ToList());
			foreach (string list in new[] { "DayLabels", "HelperSections" })
			{
				TestGame.SetField(popup, list, Enumerable.Range(1, 5).Select(i => TestGame.Child(popup.gameObject, list + i).AddComponent<Animation>().gameObject).ToList());
			}
		}

		/// <summary>
		/// The world map scene: the controller with its containers, and the camera the loading screens draw with.
		/// </summary>
		internal static WorldMapController MapScene()
		{
			var map = new GameObject("WorldMapController").AddComponent<WorldMapController>();
			foreach (string container in new[] { "mMarkersContainer", "mMenuBarContainer", "mResourcesContainer" })
			{
				TestGame.SetField(map, container, TestGame.Child(map.gameObject, container));
			}
			TestGame.SetField(map, "mAdsTheaterContainer", TestGame.Child(map.gameObject, "AdsTheaterLeft").transform);
			var fxCamera = new GameObject("GUI_FX_Camera");
			fxCamera.tag = "FxCamera";
			fxCamera.AddComponent<Camera>();
			return map;
		}

		/// <summary>
		/// The world map scene; returns once its views are up.
		/// </summary>
		static WorldMapController StartMap()
		{
			var map = MapScene();
			Assert.True(EngineHost.RunUntil(() => map.ResourcesView != null && (!FTUEUtils.IsFtueCompleted || map.MenuBarView != null), 600));
			EngineHost.RunFrames(5);
			return map;
		}

		/// <summary>
		/// What a prefab holds: each empty object or component field gets a child carrying it (a
		/// behaviour or serializable class of the game's own filled the same way), each array an
		/// empty one.
		/// </summary>
		static void FillPrefab(object owner, GameObject host, int depth)
		{
			for (Type type = owner.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type fieldType = field.FieldType;
					if (field.GetValue(owner) != null || (!field.IsPublic && !field.IsDefined(typeof(SerializeField))))
					{
						continue;
					}
					if (fieldType == typeof(Sprite))
					{
						field.SetValue(owner, Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
					}
					else if (fieldType.IsArray)
					{
						field.SetValue(owner, Array.CreateInstance(fieldType.GetElementType(), 0));
					}
					else if (fieldType.IsDefined(typeof(SerializableAttribute), false) && fieldType.IsClass && depth > 0)
					{
						object value = Activator.CreateInstance(fieldType);
						field.SetValue(owner, value);
						FillPrefab(value, host, depth - 1);
					}
					else if (fieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract))
					{
						var child = TestGame.Child(host, field.Name);
						Component component = typeof(Transform).IsAssignableFrom(fieldType) ? child.transform : fieldType == typeof(GameObject) ? null : child.AddComponent(fieldType);
						field.SetValue(owner, (object)component ?? child);
						if (component != null && depth > 0 && fieldType.Assembly == typeof(WorldMapController).Assembly)
						{
							FillPrefab(component, child, depth - 1);
						}
					}
				}
			}
		}

		[Fact]
		public void EachCaseMarkerTakesTheStateItsSaveGives()
		{
			AddStory(1, BaseCase.TemplateId, "CaseName", "Case_A");
			AddStory(2, BaseCase.TemplateId, "CaseName", "Case_B");
			AddStory(3, BaseCase.TemplateId, "CaseName", "Case_C");
			// The order names a case the story doesn't hold: it has no marker and no number.
			AddStory(4, WorldMapOrderedCases.TemplateId, "OrderedCases", "Case_A\r\nCase_B\r\nCase_Gone\r\nCase_C");

			var user = Start();
			user.GetCaseData("Case_A").IsNewCase.Set(true);
			user.GetCaseData("Case_A").IsUnlockedCase.Set(true);
			user.GetCaseData("Case_A").CachedStarsTotal.Set(45);
			user.GetCaseData("Case_B").IsNewCase.Set(true);
			user.CurrentCase.Set("Case_B");

			LoadMapViews();
			StartMap();
			var markers = UnityEngine.Object.FindObjectsOfType<WorldmapMarkerView>().Select(view => view.Model).ToDictionary(marker => marker.Name);
			Assert.Equal(3, markers.Count);
			// Reached with its wall passed: unlocked, and mastered with every star.
			Assert.True(markers["Case_A"].New);
			Assert.False(markers["Case_A"].Locked);
			Assert.True(markers["Case_A"].Mastered);
			// Reached, wall still standing, the user's current case: new.
			Assert.True(markers["Case_B"].New);
			Assert.True(markers["Case_B"].Locked);
			Assert.True(markers["Case_B"].Current);
			// Not reached: locked.
			Assert.False(markers["Case_C"].New);
			Assert.True(markers["Case_C"].Locked);
			Assert.Equal(new[] { 1, 2, 3 }, new[] { "Case_A", "Case_B", "Case_C" }.Select(name => markers[name].Number).ToArray());
		}

		[Fact]
		public void OnANewDayTheDailyRewardOfTheStreakDayIsGivenOnce()
		{
			var rewards = ScriptableObject.CreateInstance<DailyRewardConfig>();
			var days = new System.Collections.Generic.List<DailyRewardConfig.DailyRewardData>();
			foreach (int quantity in new[] { 10, 20, 30, 40, 50 })
			{
				var day = new DailyRewardConfig.DailyRewardData();
				TestGame.SetField(day, "mRewardType", "Cash");
				TestGame.SetField(day, "mRewardImageName", "tinyCash");
				TestGame.SetField(day, "mQuantity", quantity);
				days.Add(day);
			}
			TestGame.SetField(rewards, "mItems", days);
			var boost = ScriptableObject.CreateInstance<BoostEnergyBarConfig>();
			TestGame.SetField(boost, "mDaysRequiredForFreeBoost", 7);
			var user = Start(rewards, boost, ScriptableObject.CreateInstance<CashImageMapping>());
			FTUEUtils.SkipFTUE();
			FTUEUtils.FTUEData.ResourceCashLearned.Set(true);
			AddStory(1, WorldMapOrderedCases.TemplateId, "OrderedCases", "Case_A");
			LoadMapViews();

			// Played yesterday and today: the second day of the streak.
			TaldavexSingleton.DebugOffset = -24 * 60 * 60;
			TaldavexSingleton.Context.Save(true);
			TaldavexSingleton.DebugOffset = 0;
			TaldavexSingleton.Context.Save(true);
			int cash = user.Cash.Get();

			var map = StartMap();
			var view = UnityEngine.Object.FindObjectOfType<DailyRewardPopupView>();
			Assert.NotNull(view);
			view.ApplyReward();
			Assert.Equal(cash + 20, user.Cash.Get());

			// Back on the map the same day: no second reward.
			view.Close();
			UnityEngine.Object.Destroy(map.gameObject);
			EngineHost.RunFrames(2);
			StartMap();
			Assert.Null(UnityEngine.Object.FindObjectOfType<DailyRewardPopupView>());
			Assert.Equal(cash + 20, user.Cash.Get());
		}

		[Fact]
		public void AFinishedTournamentRoundGivesItsResultAndRewardOnTheMap()
		{
			// The loop began ten days ago with 7-day rounds: Bank's round is over, Park's runs now.
			var loop = ScriptableObject.CreateInstance<TournamentConfig>();
			TestGame.SetField(loop, "mTournaments", new System.Collections.Generic.List<TournamentConfig.Tournament>
			{
				new TournamentConfig.Tournament { mUID = "A", mOrderInLoop = 0, mTournamentName = "Bank" },
				new TournamentConfig.Tournament { mUID = "B", mOrderInLoop = 1, mTournamentName = "Park" },
			});
			var user = Start(loop);
			FTUEUtils.SkipFTUE();
			FTUEUtils.FTUEData.ResourceCashLearned.Set(true);
			AddStory(1, WorldMapOrderedCases.TemplateId, "OrderedCases", "Case_A");
			// Bank's round as the tournament screen saved it: ranked second, its target passed.
			var bank = user.GetTournamentData("Bank");
			bank.PlayerRank.Set(2);
			bank.PlayersCount.Set(6);
			bank.Progress.Set(5000);
			bank.Target.Set(4000);
			bank.RewardType.Set("Coins");
			bank.RewardAmmount.Set(300);
			int coins = user.SocialCoins.Get();

			LoadMapViews();
			StartMap();
			var result = UnityEngine.Object.FindObjectOfType<TournamentResultView>();
			Assert.NotNull(result);
			result.OnClaimClicked();
			Assert.Equal(coins + 300, user.SocialCoins.Get());
			Assert.Equal(0, bank.LastIDRewarded.Get());
			// A second tap while the reward still flies pays nothing more.
			result.OnClaimClicked();
			Assert.Equal(coins + 300, user.SocialCoins.Get());
		}

		[Fact]
		public void ANotificationSentThroughNotifyShowsInTheMailboxOnTheMap()
		{
			string run = Guid.NewGuid().ToString("N").Substring(0, 8);
			// A friend's gift is worth 5 cash in the mailbox.
			var gifts = CashMessageReward("DailyGiftToFriend", 5);
			var images = ScriptableObject.CreateInstance<CashImageMapping>();
			TestGame.SetField(images, "mImageMapping", new System.Collections.Generic.List<ImageMapping.ImageMap> { new ImageMapping.ImageMap { imageName = "tinyCash", sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) } });
			Start(gifts, images);
			string me = LeaderboardTournamentTests.ConnectFacebook(run);
			FTUEUtils.SkipFTUE();
			FTUEUtils.FTUEData.ResourceCashLearned.Set(true);
			AddStory(1, WorldMapOrderedCases.TemplateId, "OrderedCases", "Case_A");
			GameContext ctx = TaldavexSingleton.Context;
			LoadMapViews();

			// Nothing sent yet: the mailbox opens empty.
			var map = StartMap();
			Assert.True(EngineHost.RunUntil(() => ctx.Notifications != null, 300));
			Assert.Empty(new MessagesPopupModel().GetMessageList());
			Assert.Equal("0", Badge(map));

			// Bob's game sends his daily gift, then the player comes back to the map.
			ctx.CurrentSettings.Get().CurrentUserId.Value = "bob" + run;
			LeaderboardTournamentTests.Wait(ctx.Notify("DailyGiftToFriend", "FromSwrve", me));
			ctx.CurrentSettings.Get().CurrentUserId.Value = me;
			UnityEngine.Object.Destroy(map.gameObject);
			EngineHost.RunFrames(2);
			map = StartMap();
			Assert.True(EngineHost.RunUntil(() => Badge(map) == "1", 300));
			var message = Assert.Single(new MessagesPopupModel().GetMessageList());
			Assert.Equal("bob" + run, message.Friend.UserId);
			Assert.Equal(5, message.ResourcesData.MessageResourcesQuantity);
		}

		[Fact]
		public void AcceptingAllInTheMailboxGivesTheReferralRewardOnce()
		{
			// The referral reward is worth 50 cash in the mailbox.
			var user = Start(CashMessageReward("RefereeReward", 50));
			// A referred player who has reached the reward level; the server holds no notifications.
			user.GetFriendReferralData().HasReachedLevel.Set(true);
			bool refreshed = false;
			GameContext.RefreshNotifications(() => refreshed = true);
			Assert.True(EngineHost.RunUntil(() => refreshed, 300));
			int cash = user.Cash.Get();

			var mailbox = new MessagesPopupModel();
			Assert.True(Assert.Single(mailbox.GetMessageList()).IsReferral);
			mailbox.OnAllMessagesAccepted();
			Assert.Equal(cash + 50, user.Cash.Get());

			// Opened again, the mailbox no longer offers it.
			Assert.Empty(new MessagesPopupModel().GetMessageList());
		}

		// The mailbox's reward config with one message type worth the given cash.
		static MessageResourcesConfig CashMessageReward(string uid, int quantity)
		{
			var config = ScriptableObject.CreateInstance<MessageResourcesConfig>();
			var data = (MessageResourcesConfig.MessageResourcesData)config.GetInstance(uid);
			data.mUID = uid;
			data.mType = "cash";
			data.mQuantity = quantity;
			data.mImageName = "tinyCash";
			return config;
		}

		static string Badge(WorldMapController map)
		{
			return ((UnityEngine.UI.Text)typeof(WorldmapMenuBarView).GetField("mMessagesAmountLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map.MenuBarView)).text;
		}
	}
}
