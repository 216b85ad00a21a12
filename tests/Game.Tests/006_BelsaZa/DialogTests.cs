using System;
using System.Collections.Generic;
using System.IO;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using CoreEngine.BundleManager;
using Dialog;
using Game.Tests.CoreEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// A dialog task: the story gives the dialog's lines, the case's locale table (from the case
	/// bundle) their texts; the dialog scene's DialogController shows them one tap at a time through
	/// the dialog state machines and, after the last, hands on to the next queued task.
	/// </summary>
	[Collection("Engine")]
	public class DialogTests
	{
		const string Case = "Case_Station";

		public DialogTests()
		{
			TestEngine.Reset("DialogTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
			Write("BMConfiger.json", "{\"bundleSuffix\":\"unity3d\",\"downloadThreadsCount\":1,\"downloadRetryTime\":1}");
			Write("BundleData.json", "{\"" + Case + "_Core\":{\"size\":10,\"version\":{\"maj\":1,\"min\":0,\"rev\":0},\"resourceType\":\"Cases\"}}");
			Write("Cases/" + Case + "_Core.unity3d", Case + "_en\tchr_rita=Rita Bennett\\nchr_deb=Debra\\n" +
				"line_rita_1=Where were you last night?\\nline_deb_1=At the station.\\nline_rita_2=Until midnight?\n");
		}

		static ObjectData Add(uint id, ushort template, string technicalName, uint parent = Access.Interop.Native.Reference.EmptyId, params uint[] outputs)
		{
			var data = new ObjectData { ObjectId = id, PrototypeId = template, TechnicalName = technicalName, ParentId = parent };
			data.Outputs.AddRange(outputs);
			ObjectStore.Add(data);
			return data;
		}

		static void AddLine(uint id, string technicalName, uint speaker, uint listener, params uint[] outputs)
		{
			var line = Add(id, SubDialogDialogueFragment.TemplateId, technicalName, 10, outputs);
			line.Properties["Speaker"] = speaker;
			line.Properties["Listeners"] = new[] { listener };
		}

		[Fact]
		public void TheDialogShowsItsLinesInOrderAndThenHandsOnToTheNextTask()
		{
			// The story: two characters, a place, the dialog with three lines, then a second dialog.
			Add(1, 0, "Chr_Rita").Properties["CharacterName"] = "Rita";
			Add(2, 0, "Chr_Deb").Properties["CharacterName"] = "Deb";
			Add(5, 0, "Place_Station").Name = "Police_Station";
			var dialog = Add(10, BaseDialogue.TemplateId, "Dlg_Station", Access.Interop.Native.Reference.EmptyId, 11);
			dialog.Properties["FragmentName"] = "Dialog_Station";
			dialog.Properties["DialogType"] = 2;
			dialog.Properties["Backgrounds"] = new uint[] { 5 };
			Add(11, BaseDialogue.TemplateId, "Dlg_Next").Properties["FragmentName"] = "Dialog_Next";
			AddLine(101, "Line_Rita_1", 1, 2, 102);
			AddLine(102, "Line_Deb_1", 2, 1, 103);
			AddLine(103, "Line_Rita_2", 1, 2);

			TestGame.Start();
			var events = new List<string>();
			var previousHook = PlayMakerFSM.EventSent;
			PlayMakerFSM.EventSent = (fsm, name) => events.Add(name);
			try
			{
				StartCase();
				var first = Assert.IsType<DialogData>(NavigationController.CurrentTaskData);
				Assert.True(EngineHost.RunUntil(() => events.Count == 1, 60));
				Assert.Equal(new[] { "OnCheckForDownload" }, events);

				// The navigation graph (scene data) loads the scene the task names.
				DialogScene scene = null;
				EngineHost.RegisterScene("DialogScene", () => scene = new DialogScene());
				Scenes.DialogScene.LoadLevel().Done();
				Assert.True(EngineHost.RunUntil(() => scene != null, 20));

				// Rita (left) and Debra (right) take turns; each line is written out, then a tap moves on.
				scene.ShowsThenTap(scene.Left, "Rita Bennett", "Where were you last night?");
				scene.ShowsThenTap(scene.Right, "Debra", "At the station.");
				scene.ShowsThenTap(scene.Left, "Rita Bennett", "Until midnight?");

				// After the last line the dialog finishes: its fragment is completed and the next
				// queued task is loaded.
				Assert.True(EngineHost.RunUntil(() => NavigationController.CurrentTaskData != first, 60));
				Assert.Equal("Dialog_Next", NavigationController.CurrentTaskData.TaskName);
				Assert.True(ArticyWrapper.IsFragmentCompleted(first.Dialog));
				Assert.True(EngineHost.RunUntil(() => events.Count == 2, 60));
				Assert.Equal(new[] { "OnCheckForDownload", "OnCheckForDownload" }, events);
				Assert.False(scene.NextButton.interactable);
			}
			finally
			{
				PlayMakerFSM.EventSent = previousHook;
			}
		}

		[Fact]
		public void AKillDialogRunsItsLinesThenTheStabThenItsScoreScreen()
		{
			// The story: the killer and the victim, the kill dialog (a line, then the kill), the
			// object the kill leaves as its clue.
			Add(1, 0, "Chr_Rita").Properties["CharacterName"] = "Rita";
			Add(2, 0, "Chr_Deb").Properties["CharacterName"] = "Deb";
			Add(5, 0, "Place_Station").Name = "Police_Station";
			Add(6, 0, "Obj_Rope");
			var dialog = Add(10, KillDialog.TemplateId, "Kill_Station", Access.Interop.Native.Reference.EmptyId, 11);
			dialog.Properties["FragmentName"] = "PD_Rope_Kill";
			dialog.Properties["Backgrounds"] = new uint[] { 5 };
			dialog.Properties["TodoReference"] = 6u;
			Add(11, BaseDialogue.TemplateId, "Dlg_Next").Properties["FragmentName"] = "Dialog_Next";
			AddLine(101, "Line_Rita_1", 1, 2, 102);
			var kill = Add(102, KillAnimDialogueFragment.TemplateId, "Kill_Rope", 10);
			kill.Properties["Speaker"] = 1u;
			kill.Properties["Listeners"] = new[] { 2u };

			var economy = ScriptableObject.CreateInstance<EconomyConfig>();
			SetField(economy, "mMinigameEnergyMaxReward", 12);
			var user = TestGame.Start(economy);
			// A player past the first tutorials, who gets no stab tutorial.
			FTUEUtils.FTUEData.FTUECompleted.Set(true);
			var energy = user.Energy.Get();
			var prefabs = new MinigameTests.Prefabs();
			prefabs.mAssets["vg_rope"] = new Texture2D(8, 8);
			// The score screen's title, which a kill's reward replaces.
			var title = Child(Child((GameObject)prefabs.mAssets["ScoreScreen_MinigameView"], "Bande Titre"), "Title");
			title.AddComponent<Localizer>();
			title.AddComponent<Text>();
			AddStabLevel(prefabs);
			AssetLoader.RegisterAssetLoaderHandler(prefabs);
			try
			{
				StartCase();
				var task = Assert.IsType<KillDialogData>(NavigationController.CurrentTaskData);

				// The dialog scene also holds the minigame's controller, which loads the dialog's level.
				DialogScene scene = null;
				EngineHost.RegisterScene("DialogScene", () => { scene = new DialogScene(); MinigameTests.BuildScene(); });
				Scenes.DialogScene.LoadLevel().Done();
				Assert.True(EngineHost.RunUntil(() => scene != null, 20));
				var stab = Assert.IsType<Minigames.KillStab.KillStabMinigame>(Minigames.Internal.BaseMinigame.Instance);

				scene.ShowsThenTap(scene.Left, "Rita Bennett", "Where were you last night?");

				// The kill line starts the stab: its panel and countdown open; the countdown's
				// animation closes it (the engine's part), and the cursor runs.
				Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(WhiteCountdownView)), 100));
				UnityEngine.Object.FindObjectOfType<WhiteCountdownView>().CloseGui();
				Assert.True(EngineHost.RunUntil(() => stab.MiniGame.MiniGameStarted, 100));
				Assert.Contains(stab.MiniGame.mFields, field => field is BonusKillingField);

				// The player taps too early, with the cursor short of both zones: a miss, which
				// turns the bonus zone into a normal one. The bar holds each of its two zones once.
				Assert.DoesNotContain(stab.MiniGame.mFields, field => field.Selected);
				stab.MiniGame.ClickAction();
				Assert.Equal(2, stab.MiniGame.mFields.Count);
				Assert.All(stab.MiniGame.mFields, field => Assert.IsType<NormalKillingField>(field));

				Assert.True(EngineHost.RunUntil(() => stab.MiniGame.mFields[0].Selected, 200));
				// The player taps while the cursor is on the zone.
				stab.MiniGame.ClickAction();

				// The stab's end moves the dialog past its last line: the minigame pays out its
				// reward and shows its score screen, with the kill's clue.
				Assert.True(EngineHost.RunUntil(() => GUIManager.IsUITypeActive(typeof(ScoreScreen_MinigameView)), 200));
				Assert.Equal(energy + 12, user.Energy.Get());
				var score = UnityEngine.Object.FindObjectOfType<ScoreScreen_MinigameView>();
				Assert.Same(prefabs.Load<Texture2D>("vg_rope"), score.ClueSprite.texture);
				Assert.Equal(LocalizationManager.GetLocal("KILL_KNIFE_MAIN_TITLE"), score.transform.FindChild("Bande Titre").FindChild("Title").GetComponent<Text>().text);
				Assert.True(ArticyWrapper.IsFragmentCompleted(task.Kill));

				// A further tap past the last line leaves it at that: the reward is paid once and
				// one score screen is up.
				MonoSingletonPrefab<DialogController>.Instance.ShowNextDialog();
				EngineHost.RunFrames(60);
				Assert.Equal(energy + 12, user.Energy.Get());
				Assert.Single(UnityEngine.Object.FindObjectsOfType<ScoreScreen_MinigameView>());

				// Closing the score screen finishes the dialog, which locks its buttons.
				score.OnCloseClicked();
				Assert.False(scene.NextButton.interactable);
			}
			finally
			{
				AssetLoader.UnregisterAssetLoaderHandler(prefabs);
			}
		}

		/// <summary>
		/// As the case starts: the scene singletons, the case bundle, the story, the case's locales,
		/// its tasks queued in order and the first one loaded.
		/// </summary>
		static void StartCase()
		{
			var navigation = new GameObject("NavigationController").AddComponent<NavigationController>();
			SetField(navigation, "mPlayMakerFSM", navigation.gameObject.AddComponent<PlayMakerFSM>());
			new GameObject("LanguageManager").AddComponent<LanguageManager>();
			new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
			BundleJobTests.StartBundleScene();
			new GameObject("Loader").AddComponent<DownlodAssetLoader>();
			var downloaded = false;
			DownloadManager.FetchAssetBundle(Case + "_Core", d => downloaded = true);
			Assert.True(EngineHost.RunUntil(() => downloaded, 300));
			NavigationController.CurrentCase = Case;
			ArticyWrapper.SetupRepository(Case, true);
			LocalizationManager.LoadLocalesForCase(Case);
			var tasks = GameData.Instance.GetAllTaskData();
			tasks.Reverse();
			NavigationController.SetupQueuedTasks(tasks);
			Assert.True(NavigationController.LoadNextQueuedScene());
		}

		/// <summary>
		/// The kill dialog's level from the case bundle: a stab bar with one zone mid-way, a bonus
		/// zone near its end that a miss turns into a normal zone, and its cursor, and the level data.
		/// </summary>
		static void AddStabLevel(MinigameTests.Prefabs prefabs)
		{
			var level = prefabs.Prefab("PD_Rope_Kill");
			level.AddComponent<Canvas>();
			var game = Child(level, "Game");
			var minigame = game.AddComponent<Minigames.KillStab.KillStabMinigame>();
			var bar = Child(game, "Bar").AddComponent<KillingBar>();
			((RectTransform)bar.transform).sizeDelta = new Vector2(100f, 600f);
			bar.mFields = new List<KillingField>();
			bar.mAnimator = bar.gameObject.AddComponent<Animator>();
			SetField(bar, "mParticleSystem", bar.gameObject.AddComponent<ParticleSystem>());
			var cursor = Child(bar.gameObject, "Cursor").AddComponent<KillingCursor>();
			SetField(cursor, "mImage", cursor.gameObject.AddComponent<Image>());
			SetField(cursor, "mKillingBar", bar);
			SetField(bar, "mCursor", cursor);
			SetField(minigame, "mCursor", cursor);
			SetField(minigame, "mParentForFields", Child(bar.gameObject, "Fields"));
			var field = prefabs.Prefab("KillingField").AddComponent<NormalKillingField>();
			SetField(field, "mImage", field.gameObject.AddComponent<Image>());
			SetField(minigame, "mFieldPrefab", field.gameObject);
			var bonus = prefabs.Prefab("BonusKillingField").AddComponent<BonusKillingField>();
			SetField(bonus, "mImage", bonus.gameObject.AddComponent<Image>());
			SetField(minigame, "mBonusFieldPrefab", bonus.gameObject);
			var instance = level.AddComponent<Minigames.KillStab.KillStabInstance>();
			SetField(instance, "mMinigame", game);
			SetField(instance, "mRLD", new Minigames.KillStab.KillStabMinigame.RLD
			{
				mUID = "Minigame.KillStab.Easy",
				mAmountOfKillingZone = 1,
				mAmountOfBonusKillingZone = 1,
				mBonusDestroyable = false,
				mSizeOfKillingZone = 20f,
				mCursorSpeed = 50,
				// The bonus zone's place first, then the zone's.
				mFieldsPosition = new[] { 90, 50 },
				mStepLengthInSeconds = 100f,
			});
		}

		/// <summary>
		/// The objects of the dialog scene with their serialized values: the controller, the
		/// settings, the fade, the two state machines and a character on each side.
		/// </summary>
		sealed class DialogScene
		{
			public readonly CharacterSide Left;
			public readonly CharacterSide Right;
			public readonly Button NextButton;

			public DialogScene()
			{
				var root = new GameObject("DialogScene", typeof(RectTransform));
				root.SetActive(false);

				var settings = Child(root, "DialogSettings").AddComponent<DialogSettings>();
				SetField(settings, "_fadeTime", 0.1f);
				SetField(settings, "_maxScreenWidth", 2730f);
				SetField(settings, "_characterTweenTime", 0.1f);
				SetField(settings, "_characterLeaveTweenTime", 0.1f);
				SetField(settings, "_emotionTweenTime", 0.1f);
				SetField(settings, "_vignetteOutTweenTime", 0.1f);
				SetField(settings, "_harryName", "Harry");
				SetField(settings, "_dexterNames", new List<string> { "Dexter_Morgan" });
				SetField(settings, "_defaultName", "CH_Default");
				SetField(settings, "_genericCharactersNames", new List<string>());
				Child(root, "Fade").AddComponent<FadeController>();

				Left = new CharacterSide(root, "Left", -1f);
				Right = new CharacterSide(root, "Right", 1f);

				var machine = Child(root, "DialogStateMachine").AddComponent<DialogStateMachine>();
				SetField(machine, "startingState", DialogStates.Invalid);
				machine.states = new List<DialogStates> { DialogStates.Base, DialogStates.Kill };
				machine.statesValues = new List<DialogState> { Child(machine.gameObject, "Base").AddComponent<BaseDialogState>(), Child(machine.gameObject, "Kill").AddComponent<KillDialogState>() };
				machine.OnAfterDeserialize();
				SetField(machine, "mBackgroundCamera", Child(root, "BackgroundCamera").AddComponent<Camera>());
				var background = Child(root, "Background").AddComponent<MeshRenderer>();
				background.sharedMaterial = new Material((Shader)null);
				SetField(machine, "_background", background);
				SetField(machine, "mBackgroundRawImage", Child(root, "BackgroundImage").AddComponent<RawImage>());
				SetField(machine, "_taskDarkSide", Child(root, "DarkSide"));
				SetField(machine, "_leftCharacterController", Left.Controller);
				SetField(machine, "_rightCharacterController", Right.Controller);
				SetField(machine, "_leftVignettesController", Left.Vignettes);
				SetField(machine, "_rightVignettesController", Right.Vignettes);

				var subMachine = Child(root, "SubDialogStateMachine").AddComponent<SubDialogStateMachine>();
				SetField(subMachine, "startingState", SubDialogStates.Invalid);
				subMachine.states = new List<SubDialogStates> { SubDialogStates.SubDialog };
				subMachine.statesValues = new List<DialogState> { Child(subMachine.gameObject, "SubDialog").AddComponent<SubDialogState>() };
				subMachine.OnAfterDeserialize();

				var controller = Child(root, "DialogController").AddComponent<DialogController>();
				foreach (string label in new[] { "mDescription", "mLabel_Type", "mLabel_DialogType", "mLabel_BackgroundName" })
				{
					SetField(controller, label, Child(root, label).AddComponent<Text>());
				}
				NextButton = Child(root, "Next").AddComponent<Button>();
				SetField(controller, "mNextButton", NextButton);
				SetField(controller, "mRightSkipButton", Child(root, "RightSkip").AddComponent<Button>());
				SetField(controller, "mLeftSkipButton", Child(root, "LeftSkip").AddComponent<Button>());
				var skip = Child(root, "SkipIndicator").AddComponent<SkipIndicator>();
				SetField(skip, "mMobileCursor", Child(skip.gameObject, "Mobile"));
				SetField(skip, "mDesktopCursor", Child(skip.gameObject, "Desktop"));
				SetField(controller, "mSkipIndicator", skip);

				root.SetActive(true);
			}

			/// <summary>
			/// Waits until the side shows the speaker's name and the whole line, then taps it.
			/// </summary>
			public void ShowsThenTap(CharacterSide side, string name, string line)
			{
				Assert.True(EngineHost.RunUntil(() => side.Line.text == line && !side.Controller.isRevealing, 150), "line shown: " + side.Line.text);
				Assert.Equal(name, side.Name.text);
				EngineHost.RunFrames(2);
				side.Controller.OnNext();
			}
		}

		sealed class CharacterSide
		{
			public readonly CharacterCtrl Controller;
			public readonly VignettesController Vignettes;
			public readonly Text Name;
			public readonly Text Line;

			public CharacterSide(GameObject root, string side, float screenSide)
			{
				var slot = Child(root, side);
				var go = Child(slot, side + "Character");
				Controller = go.AddComponent<CharacterCtrl>();
				foreach (string layer in new[] { "_body", "_emotion", "_emotionTransition", "_eyes", "_arm", "_red" })
				{
					var image = Child(go, layer).AddComponent<RawImage>();
					SetField(Controller, layer == "_red" ? "_redPosition" : layer + "Position", image.rectTransform);
					SetField(Controller, layer == "_red" ? "_redOverlay" : layer == "_emotionTransition" ? layer : layer + "Graphic", image);
				}
				var bubble = Child(go, "Bubble").AddComponent<Animation>();
				bubble.clip = new AnimationClip { name = "BubbleOpen", length = 0.2f };
				bubble.gameObject.SetActive(false);
				SetField(Controller, "_textBubble", bubble);
				Name = Child(bubble.gameObject, "Name").AddComponent<Text>();
				Line = Child(bubble.gameObject, "Text").AddComponent<Text>();
				SetField(Controller, "_characterName", Name);
				SetField(Controller, "_text", Line);
				Vignettes = Child(go, "Vignettes").AddComponent<VignettesController>();
				SetField(Vignettes, "vignettesPrefabs", new Dialog.Vignette[0]);
				SetField(Controller, "_vignettesController", Vignettes);
				SetField(Controller, "_screenSide", screenSide);
				SetField(Controller, "mFacingEmotionFX", new GameObject[6]);
				SetField(Controller, "mBackEmotionFX", new GameObject[6]);
			}
		}
	}
}
