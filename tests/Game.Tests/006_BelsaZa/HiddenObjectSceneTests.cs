using System;
using System.Collections.Generic;
using System.IO;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The time-attack variant of a hidden-object scene: an exotic scene at a time-attack position
	/// plays as time attack, with as many objects to find and as many seconds as HO_TimeAttackConfig
	/// gives for the player's stars; the clock counts down to zero and then reports the time up.
	/// </summary>
	[Collection("Engine")]
	public class HiddenObjectSceneTests
	{
		private static readonly int[] Times = { 20, 12, 6, 5, 4, 3 };
		private static readonly int[] Counts = { 3, 4, 5, 6, 7, 8 };

		public HiddenObjectSceneTests()
		{
			TestEngine.Reset("HiddenObjectSceneTests");
			PlayMakerFSM.EventSent = null;
		}

		// The exotic scene of the case that the case screen queues (articy position 0 → time attack).
		private static TaskData ExoticTask()
		{
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
			var data = new ObjectData { ObjectId = 7, PrototypeId = BaseHiddenObjectScene.TemplateId, TechnicalName = "HO_Kitchen" };
			data.Properties["FragmentName"] = "HO_Kitchen";
			data.Properties["Position"] = (sbyte)0;
			ObjectStore.Add(data);
			return new HiddenObjectExoticSceneData(ArticyWrapper.FindFragmentsOfType<BaseHiddenObjectScene>()[0]);
		}

		// What the HiddenObjectScene holds: the room camera, the state machine with the controller and
		// its first state, the room prefab's object list and its roots.
		private static State_InitializeHiddenObjectScene BuildScene(int objectCount, out HiddenObjectSceneController controller)
		{
			var camera = new GameObject("HOCamera").AddComponent<Camera>();
			camera.orthographic = true;
			camera.gameObject.AddComponent<CameraZoom>();

			var room = new GameObject("HO_Kitchen").AddComponent<HiddenObjectList>();
			foreach (string root in new[] { "Clues", "Layers", "CoverObjects" })
			{
				new GameObject(root).transform.SetParent(room.transform);
			}
			var pool = new HiddenObjectPool();
			for (int i = 0; i < objectCount; i++)
			{
				var item = new GameObject("Object" + i);
				item.AddComponent<SpriteRenderer>();
				item.AddComponent<PolygonCollider2D>();
				item.transform.SetParent(room.transform);
				pool.mHiddenObjects.Add(item.AddComponent<HiddenObject>());
			}
			room.mHiddenObjectsPools.Add(pool);

			var fsm = new GameObject("HiddenObjectScene").AddComponent<PlayMakerFSM>();
			controller = fsm.gameObject.AddComponent<HiddenObjectSceneController>();
			TestGame.SetField(controller, "mHOCamera", camera);
			TestGame.SetField(controller, "mStateMachine", fsm);
			controller.mCurrentHOsName = "HO_Kitchen";

			var state = new GameObject("State_InitializeHiddenObjectScene").AddComponent<State_InitializeHiddenObjectScene>();
			state.transform.SetParent(fsm.transform);
			TestGame.SetField(state, "mHiddenObjectSceneController", controller);
			TestGame.SetField(state, "scene", room);
			return state;
		}

		[Fact]
		public void TimeAttackDrawsTheCountAndCountsDownTheTimeItsStarsGive()
		{
			var timeAttack = ScriptableObject.CreateInstance<HO_TimeAttackConfig>();
			for (int i = 0; i < 6; i++)
			{
				TestGame.SetField(timeAttack, "mHoTime" + (i + 1), Times[i]);
				TestGame.SetField(timeAttack, "mObjectsCount" + (i + 1), Counts[i]);
			}
			var economy = ScriptableObject.CreateInstance<EconomyConfig>();
			TestGame.SetField(economy, "mTimeAttackObjectScore", 5000);
			TestGame.SetField(economy, "mTimeAttackMultiplierScore", 1000);
			var hoConfig = ScriptableObject.CreateInstance<ho_config>();
			TestGame.SetField(hoConfig, "mMultiplicatorBarDecrease", 4f);
			var user = TestGame.Start(timeAttack, economy, hoConfig);
			FTUEUtils.FTUEData.FTUECompleted.Set(true);
			// Two stars on the scene and on its time attack.
			user.GetHiddenObjectData("HO_Kitchen").TotalStars.Set(2.5);
			user.GetHiddenObjectData("HO_Kitchen_exotic").TotalStars.Set(2.5);

			new GameObject("NavigationController").AddComponent<NavigationController>();
			var task = ExoticTask();
			NavigationController.CurrentTaskData = task;
			NavigationController.CurrentCase = "Case_A";
			new CaseFlowContext(task).SetCurrent();

			HiddenObjectSceneController controller;
			var state = BuildScene(8, out controller);
			var events = new List<string>();
			PlayMakerFSM.EventSent = (fsm, name) => events.Add(name);

			// The graph's first state: the room given in the inspector is initialised at once.
			state.EnterState();

			Assert.Equal(new[] { "FINISHED" }, events);
			Assert.Equal(HiddenObjectSceneController.GameType.TimeAttack, controller.mGameType);
			Assert.Equal(Counts[2], controller.GetHiddenObjectToFind());
			// Exactly that many of the room's objects were drawn to be found.
			Assert.Equal(0, controller.GetFoundObject());

			// The scene's model, as the scene view is shown; its presenter starts the time attack.
			HiddenObjectSceneController.ShowUI();
			var model = controller.SceneModel;
			model.InitializeTimeAttack();
			Assert.Equal(Times[2], model.TimeAttackTimeCap);

			// Each find scores the time-attack object score plus the multiplier score per step.
			model.StepUp();
			model.StepUp();
			Assert.Equal(5000 + 1000 * 2, model.GetWonPoints(1));

			bool timeUp = false;
			model.OnTimeEnd += () => { timeUp = true; model.StopTimer(); };
			model.StartTimer();
			EngineHost.RunFrames(30);
			Assert.InRange(model.CurrentTime, Times[2] - 1.1f, Times[2] - 0.9f);
			Assert.False(timeUp);

			Assert.True(EngineHost.RunUntil(() => timeUp, 10 * 30));
			Assert.Equal(0f, model.CurrentTime);
			Assert.False(model.IsTimerStarted);
			PlayMakerFSM.EventSent = null;
		}
	}
}
