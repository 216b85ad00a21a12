using System;
using System.IO;
using BelsaZa;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The local energy notification: TaldavexSingleton follows the user's energy and, through
	/// SystemNotification, schedules one notification for the moment regeneration fills it again;
	/// turning notifications off in the options cancels it.
	/// </summary>
	[Collection("Engine")]
	public class NotificationTests
	{
		private const int Cap = 20;
		private const int PerLoop = 2;
		private const int LoopSeconds = 180;

		public NotificationTests()
		{
			TestEngine.Reset("NotificationTests");
			// A fresh device: nothing scheduled yet.
			ELANManager.CancelAllNotifications();
		}

		private static SaveData.UserData Start()
		{
			var economy = ScriptableObject.CreateInstance<EconomyConfig>();
			TestGame.SetField(economy, "mGeneratedEnergyCap", Cap);
			TestGame.SetField(economy, "mEnergyGeneratorAmountByLoop", PerLoop);
			TestGame.SetField(economy, "mEnergyGeneratorLoopLenght", LoopSeconds);
			TestGame.SetField(economy, "mStartingEnergy", Cap);
			var types = ScriptableObject.CreateInstance<NotificationTypeConfig>();
			TestGame.SetField(types, "mEnergyFull", 1);
			var user = TestGame.Start(economy, types);
			// The notification manager of the start scene.
			new GameObject("SystemNotification").AddComponent<SystemNotification>();
			// The first frame gives the starting energy, a full bar: nothing to announce.
			EngineHost.Step();
			Assert.Equal(Cap, user.Energy.Get());
			Assert.Empty(ELANManager.Scheduled);
			return user;
		}

		[Fact]
		public void SpendingEnergySchedulesTheNotificationForWhenItIsFullAgain()
		{
			var user = Start();

			ResourcesHelper.SpendResource(ResourceType.Energy, "HO_Kitchen", 7);

			// 7 missing at 2 per 180 s loop: 4 loops, 720 s.
			var scheduled = Assert.Single(ELANManager.Scheduled);
			Assert.Equal(4 * LoopSeconds, scheduled.delay);

			// Spending more moves the one notification later: 5 loops, 900 s, which the game works
			// out in float ticks (a little under 900 s) and truncates to whole seconds.
			ResourcesHelper.SpendResource(ResourceType.Energy, "HO_Kitchen", 2);
			scheduled = Assert.Single(ELANManager.Scheduled);
			Assert.Equal(5 * LoopSeconds - 1, scheduled.delay);

			// Energy back to full: nothing left to announce.
			ResourcesHelper.GiveResource(ResourceType.Energy, 9);
			Assert.Equal(Cap, user.Energy.Get());
			Assert.Empty(ELANManager.Scheduled);
		}

		[Fact]
		public void TurningNotificationsOffCancelsItAndSchedulesNoMore()
		{
			Start();
			ResourcesHelper.SpendResource(ResourceType.Energy, "HO_Kitchen", 7);
			Assert.Single(ELANManager.Scheduled);

			new OptionsModel().ToggleNotifications(false);
			Assert.Empty(ELANManager.Scheduled);

			ResourcesHelper.SpendResource(ResourceType.Energy, "HO_Kitchen", 2);
			Assert.Empty(ELANManager.Scheduled);
		}
	}
}
