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
	/// Launching a hidden-object scene from a case (LaunchTaskUtil.StartHo, as the case screen calls
	/// it): with enough energy the scene's cost is taken from the user's energy and the launch is
	/// queued; without enough, the low-energy branch runs and nothing is taken. A task paid in social
	/// coins is charged and started once.
	/// </summary>
	[Collection("Engine")]
	public class EnergyTests : IDisposable
	{
		private const int HoCost = 5;

		public EnergyTests()
		{
			TestEngine.Reset("EnergyTests");
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		// One hidden-object scene of the case, the task the player starts.
		private static List<TaskData> HoTask()
		{
			Access.ObjectStore.Clear();
			ArticyWrapper.Init(false);
			var data = new ObjectData { ObjectId = 7, PrototypeId = BaseHiddenObjectScene.TemplateId, TechnicalName = "HO_Kitchen" };
			data.Properties["FragmentName"] = "HO_Kitchen";
			ObjectStore.Add(data);
			return new List<TaskData> { new HiddenObjectSceneData(ArticyWrapper.FindFragmentsOfType<BaseHiddenObjectScene>()[0]) };
		}

		private static SaveData.UserData Start(int energy)
		{
			var economy = ScriptableObject.CreateInstance<EconomyConfig>();
			TestGame.SetField(economy, "mHoEnergyCost", HoCost);
			var user = TestGame.Start(economy, ScriptableObject.CreateInstance<InvestigationConfig>());
			FTUEUtils.FTUEData.FTUECompleted.Set(true);
			user.Energy.Set(energy);
			// The click that started the launch.
			UIEventManager.LogEvent(new GameObject("PlayButton"), Vector2.zero);
			return user;
		}

		[Fact]
		public void EnoughEnergySpendsTheCostAndQueuesTheLaunch()
		{
			var user = Start(12);
			new GameObject("NavigationController").AddComponent<NavigationController>();
			bool started = false, lowEnergy = false;
			var tasks = HoTask();

			new LaunchTaskUtil(type => Vector3.zero, (type, amount) => { }).StartHo(() => started = true, tasks, 0, false, () => lowEnergy = true);

			Assert.True(started);
			Assert.False(lowEnergy);
			Assert.Equal(12 - HoCost, user.Energy.Get());
			// The launch of the scene is what navigation loads next.
			Assert.True(EngineHost.RunUntil(() => NavigationController.CurrentTaskData is HoLaunchTask, 100));
		}

		[Fact]
		public void TooLittleEnergyRunsTheLowEnergyBranchAndSpendsNothing()
		{
			var user = Start(HoCost - 1);
			bool started = false, lowEnergy = false;

			new LaunchTaskUtil(type => Vector3.zero, (type, amount) => { }).StartHo(() => started = true, HoTask(), 0, false, () => lowEnergy = true);

			Assert.True(lowEnergy);
			Assert.False(started);
			Assert.Equal(HoCost - 1, user.Energy.Get());
		}

		[Fact]
		public void ATaskPaidInSocialCoinsIsChargedAndStartedOnce()
		{
			var user = Start(12);
			new GameObject("NavigationController").AddComponent<NavigationController>();
			user.SocialCoins.Set(10);
			int started = 0;

			new LaunchTaskUtil(type => Vector3.zero, (type, amount) => { }).StartTaskWithSocialCoin(() => started++, HoTask(), 3);

			Assert.Equal(1, started);
			Assert.Equal(7, user.SocialCoins.Get());
			Assert.True(EngineHost.RunUntil(() => NavigationController.CurrentTaskData is HiddenObjectSceneData, 100));
		}
	}
}
