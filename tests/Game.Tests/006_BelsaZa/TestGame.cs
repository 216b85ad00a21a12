using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The part of the start the jobs below need: the remote configs they read (their defaults, or
	/// the instance a test gives) in SwrveDataManager, then TaldavexSingleton with the user.
	/// </summary>
	static class TestGame
	{
		// The configs the user's save reads when it is made and saved.
		static readonly Type[] StartConfigs = { typeof(FtueFixerConfig), typeof(AchievementsConfig), typeof(HappyHoursConfig), typeof(EconomyConfig) };

		public static SaveData.UserData Start(params SwrveConfig[] configs)
		{
			var all = new List<SwrveConfig>(configs);
			foreach (Type type in StartConfigs)
			{
				if (!all.Any(config => config.GetType() == type))
				{
					all.Add((SwrveConfig)ScriptableObject.CreateInstance(type));
				}
			}
			new GameObject("SwrveWrapper").AddComponent<SwrveWrapper>();
			new GameObject("SwrveDataManager").AddComponent<SwrveDataManager>().SwrveConfigs = all;
			Assert.True(EngineHost.RunUntil(SwrveDataManager.IsDataReceived, 100));

			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			return TaldavexSingleton.Context.CurrentUser.Get();
		}

		/// <summary>
		/// The game writes the user's save on a pool thread (GameContext.SaveUser), reading the
		/// current context there: a test lets those writes end before the engine is reset.
		/// </summary>
		public static void WaitForSaves()
		{
			SpinWait.SpinUntil(() => ThreadPool.PendingWorkItemCount == 0, 5000);
			Thread.Sleep(100);
		}

		public static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
