using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using CoreEngine.BundleManager;
using Minigames.FindObject;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// A minigame task: the minigame scene's MinigameSceneController loads the level the task names
	/// (a find-object level whose preset comes from the remote config), opens the top panel, plays
	/// the intro and the countdown, then the gameplay; finding the object completes the minigame,
	/// which gives the energy reward and shows the score screen; leaving it hands on to the next task.
	/// </summary>
	[Collection("Engine")]
	public class MinigameTests
	{
		const int EnergyReward = 12;

		public MinigameTests()
		{
			TestEngine.Reset("MinigameTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
		}

		[Fact]
		public void AFindObjectLevelRunsIntroGameplayAndCompletionThenHandsOn()
		{
			var knife = new ObjectData { ObjectId = 5, TechnicalName = "Obj_Knife", Name = "Knife" };
			ObjectStore.Add(knife);
			var level = new ObjectData { ObjectId = 10, PrototypeId = Minigame.TemplateId, TechnicalName = "Mg_Knife" };
			level.Properties["FragmentName"] = "FindObject_Knife";
			level.Properties["MinigameType"] = (int)MinigameData.MinigameType.FindObject;
			level.Properties["OutputObjects"] = new uint[] { 5 };
			level.Outputs.Add(11);
			ObjectStore.Add(level);
			var next = new ObjectData { ObjectId = 11, PrototypeId = BaseDialogue.TemplateId, TechnicalName = "Dlg_After" };
			next.Properties["FragmentName"] = "Dialog_After";
			next.Properties["DialogType"] = 2;
			ObjectStore.Add(next);

			// The remote config: the energy reward, and the level's preset that places no decoy
			// around or over the object.
			var economy = ScriptableObject.CreateInstance<EconomyConfig>();
			SetField(economy, "mMinigameEnergyMaxReward", EnergyReward);
			var presets = ScriptableObject.CreateInstance<FindObjectPresets>();
			SetField(presets, "mPresets", new List<FindObjectPresets.Preset> { new FindObjectPresets.Preset { mUID = "Minigame.FindObject.Easy", _numberOfDecoys = 0, _answerDepth = 0 } });
			var user = TestGame.Start(economy, presets);
			var energy = user.Energy.Get();

			var navigationEvents = new List<string>();
			var previousHook = PlayMakerFSM.EventSent;
			var prefabs = new Prefabs();
			try
			{
				var navigation = new GameObject("NavigationController").AddComponent<NavigationController>();
				var navigationFsm = navigation.gameObject.AddComponent<PlayMakerFSM>();
				SetField(navigation, "mPlayMakerFSM", navigationFsm);
				PlayMakerFSM.EventSent = (fsm, name) => { if (fsm == navigationFsm) navigationEvents.Add(name); };
				AssetLoader.RegisterAssetLoaderHandler(prefabs);

				NavigationController.CurrentCase = "Case_Knife";
				ArticyWrapper.SetupRepository("Case_Knife", true);
				var tasks = GameData.Instance.GetAllTaskData();
				tasks.Reverse();
				NavigationController.SetupQueuedTasks(tasks);
				Assert.True(NavigationController.LoadNextQueuedScene());
				var task = Assert.IsType<MinigameData>(NavigationController.CurrentTaskData);

				MinigameSceneController controller = null;
				EngineHost.RegisterScene("MinigameScene", () => controller = BuildScene());
				// The navigation graph (scene data) loads the scene the task names.
				Scenes.MinigameScene.LoadLevel().Done();

				// The level is loaded with the remote preset; the top panel opens and the intro and
				// the countdown play; the gameplay starts once the countdown has closed.
				Assert.True(EngineHost.RunUntil(() => controller != null && GUIManager.IsUITypeActive(typeof(WhiteCountdownView)), 100));
				var minigame = Assert.IsType<FindObjectMinigame>(Minigames.Internal.BaseMinigame.Instance);
				Assert.Equal(0, minigame.RLDData._numberOfDecoys);
				Assert.Empty(minigame.RLDData.objectsForHidePosList);
				Assert.False(minigame.objectToFind.GetComponent<Image>().enabled);
				// The engine's part: the countdown clip ends and closes its view.
				UnityEngine.Object.FindObjectOfType<WhiteCountdownView>().CloseGui();
				Assert.True(EngineHost.RunUntil(() => !GUIManager.IsUITypeActive(typeof(WhiteCountdownView)), 100));
				Assert.True(minigame.objectToFind.GetComponent<Image>().enabled);

				// Nothing covers the object: it can be picked up, and tapping it completes the level.
				Assert.True(EngineHost.RunUntil(() => minigame.objectToFind.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CanPickUp"), 30));
				minigame.OnDownObjectToFind();
				Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(ScoreScreen_MinigameView)), 100));
				Assert.Equal(energy + EnergyReward, user.Energy.Get());
				var score = UnityEngine.Object.FindObjectOfType<ScoreScreen_MinigameView>();
				// The score screen shows the level's output object.
				Assert.Same(prefabs.Load<Texture2D>("asset_output_knife"), score.ClueSprite.texture);

				// Leaving the score screen loads the next queued task.
				score.OnCloseClicked();
				Assert.Equal("Dialog_After", NavigationController.CurrentTaskData.TaskName);
				Assert.True(ArticyWrapper.IsFragmentCompleted(task.Minigame));
				Assert.True(EngineHost.RunUntil(() => navigationEvents.Count == 2, 60));
				Assert.Equal(new[] { "OnCheckForDownload", "OnCheckForDownload" }, navigationEvents);
			}
			finally
			{
				PlayMakerFSM.EventSent = previousHook;
				AssetLoader.UnregisterAssetLoaderHandler(prefabs);
			}
		}

		/// <summary>
		/// The objects of the minigame scene: its controller with the containers of its screens.
		/// </summary>
		internal static MinigameSceneController BuildScene()
		{
			var root = new GameObject("MinigameScene");
			root.SetActive(false);
			var controller = Child(root, "MinigameSceneController").AddComponent<MinigameSceneController>();
			foreach (string field in new[] { "mMinigameTopPanelContainer", "mCountdownContainer", "mScorescreenContainer", "mBackgroundBlackFilter", "mBackgroundWhiteFilter" })
			{
				SetField(controller, field, Child(root, field));
			}
			root.SetActive(true);
			return controller;
		}

		/// <summary>
		/// The prefabs of the case and GUI bundles this level uses, with their serialized values,
		/// served by name as the bundle loader serves them.
		/// </summary>
		internal sealed class Prefabs : IAssetLoaderHandler
		{
			internal readonly Dictionary<string, UnityEngine.Object> mAssets = new Dictionary<string, UnityEngine.Object>();
			readonly GameObject mHolder = new GameObject("Prefabs");

			public Prefabs()
			{
				mHolder.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(mHolder);
				mAssets["asset_output_knife"] = new Texture2D(8, 8);
				Level();
				TopPanel();
				Countdown();
				ScoreScreen();
			}

			public int Priority { get { return 100; } }

			public T Load<T>(string name) where T : UnityEngine.Object
			{
				return (T)mAssets[name];
			}

			public bool TryLoadAsset<T>(string assetName, out T asset) where T : UnityEngine.Object
			{
				UnityEngine.Object found;
				asset = mAssets.TryGetValue(assetName, out found) ? found as T : null;
				return asset != null;
			}

			public bool TryInstantiateAsset<T>(string assetName, out T asset) where T : UnityEngine.Object
			{
				asset = TryLoadAsset(assetName, out asset) ? UnityEngine.Object.Instantiate(asset) : null;
				return asset != null;
			}

			public bool TryLoadAssetAsync<T>(string assetName, out AsyncResourceRequest assetRequest) where T : UnityEngine.Object
			{
				T asset;
				assetRequest = TryLoadAsset(assetName, out asset) ? new Loaded(asset) : null;
				return assetRequest != null;
			}

			sealed class Loaded : AsyncResourceRequest
			{
				readonly UnityEngine.Object mAsset;
				public Loaded(UnityEngine.Object asset) { mAsset = asset; }
				public override UnityEngine.Object Asset { get { return mAsset; } }
				public override bool IsDone { get { return true; } }
				public override float Progress { get { return 1f; } }
				public override int Priority { get; set; }
			}

			public GameObject Prefab(string name)
			{
				var prefab = Child(mHolder, name);
				mAssets[name] = prefab;
				return prefab;
			}

			// The level: a FindObjectInstance holding its minigame and level data.
			void Level()
			{
				var prefab = Prefab("FindObject_Knife");
				var game = Child(prefab, "Game");
				game.AddComponent<Canvas>();
				var minigame = game.AddComponent<FindObjectMinigame>();
				minigame.objectToFindParent = Child(game, "Frame");
				((RectTransform)minigame.objectToFindParent.transform).sizeDelta = new Vector2(1000f, 800f);
				var target = Child(minigame.objectToFindParent, "Knife");
				target.AddComponent<Image>();
				target.AddComponent<Animator>();
				target.AddComponent<UIFX.Flash>();
				minigame.objectToFind = target.AddComponent<ObjectToFind>();
				minigame.objectToFind.ringParticleSystem = Child(target, "Ring").AddComponent<ParticleSystem>();
				minigame.objectsForHideParent = Child(game, "Decoys").transform;
				// The object's drawing is see-through, so no decoy is laid over it.
				var drawing = new Texture2D(64, 64);
				drawing.SetPixels32(new Color32[64 * 64]);
				var instance = prefab.AddComponent<FindObjectInstance>();
				SetField(instance, "mMinigame", game);
				SetField(instance, "mRLD", new FindObjectMinigame.RLD
				{
					mUID = "Minigame.FindObject.Easy",
					_answerObject = Sprite.Create(drawing, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)),
					_decoysObjects = new[] { Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f)) },
					objectsForHidePosList = new List<Vector3>(),
					objectsForHideRotationList = new List<float>(),
				});
			}

			void TopPanel()
			{
				var view = Prefab("MinigameTopPanelView").AddComponent<MinigameTopPanelView>();
				var bar = Child(view.gameObject, "RewardBar").AddComponent<SimpleProgressBar>();
				SetField(bar, "mProgressSprite", Child(bar.gameObject, "Fill").AddComponent<Image>());
				SetField(view, "mRewardProgressBar", bar);
				var rewardUpdate = Child(view.gameObject, "RewardUpdate").AddComponent<Animation>();
				rewardUpdate.clip = new AnimationClip { name = "MinigameRewardUpdate", length = 0.3f };
				SetField(view, "mRewardUpdateAnimation", rewardUpdate);
				var reward = Child(view.gameObject, "Reward");
				reward.AddComponent<Canvas>();
				SetField(view, "mRewardText", reward.AddComponent<Text>());
				SetField(view, "_titleText", Child(view.gameObject, "Title").AddComponent<Text>());
				SetField(view, "mStateMachine", view.gameObject.AddComponent<PlayMakerFSM>());
				view.mBackground = Child(view.gameObject, "Background");
			}

			void Countdown()
			{
				Prefab("WhiteCountdownView").AddComponent<WhiteCountdownView>();
			}

			void ScoreScreen()
			{
				var view = Prefab("ScoreScreen_MinigameView").AddComponent<ScoreScreen_MinigameView>();
				SetField(view, "mEnergyTextDummy", Child(view.gameObject, "EnergyDummy"));
				SetField(view, "mClueName", Child(view.gameObject, "ClueName").AddComponent<Text>());
				SetField(view, "mClue", Child(view.gameObject, "Clue").AddComponent<Image>());
				SetField(view, "mCloseButton", Child(view.gameObject, "Close").AddComponent<Button>());
				SetField(view, "mShareButton", Child(view.gameObject, "Share").AddComponent<Button>());
				SetField(view, "mStarParticles", Child(view.gameObject, "Stars"));
				SetField(view, "mEnergyIcon", Child(view.gameObject, "EnergyIcon"));
			}
		}
	}
}
