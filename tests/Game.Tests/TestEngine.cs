using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
	// The start of every test class: the game's saves end, then the engine starts again on a data root of its own.
	static class TestEngine
	{
		public static string Reset(string testName)
		{
			string root = Path.Combine(Path.GetTempPath(), "GameTests", testName, Guid.NewGuid().ToString("N"));
			WaitForSaves();
			EngineHost.Reset(root);
			// A new process: the achievements the game keeps in statics are made again, and no music plays yet.
			typeof(AchievementManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(GameAchievements).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Scenes.CurrentMusic = string.Empty;
			sGameFlow.Value = sGameFlow.Value ?? new object();
			return root;
		}

		/// <summary>
		/// The game writes the user's save on a pool thread (GameContext.SaveUser), reading the
		/// current context there: a test lets those writes end before the engine is reset. Work the
		/// game queues carries the test's execution context, so a pool thread is saving while it
		/// runs in that context.
		/// </summary>
		public static void WaitForSaves()
		{
			int self = Environment.CurrentManagedThreadId;
			SpinWait.SpinUntil(() =>
			{
				lock (sSaving)
				{
					return ThreadPool.PendingWorkItemCount == 0 && !sSaving.Exists(thread => thread != self);
				}
			}, 5000);
		}

		static readonly List<int> sSaving = new List<int>();

		static readonly AsyncLocal<object> sGameFlow = new AsyncLocal<object>(change =>
		{
			if (change.ThreadContextChanged)
			{
				lock (sSaving)
				{
					sSaving.Remove(Environment.CurrentManagedThreadId);
					if (change.CurrentValue != null && Thread.CurrentThread.IsThreadPoolThread)
					{
						sSaving.Add(Environment.CurrentManagedThreadId);
					}
				}
			}
		});
	}
}
