using System;
using System.IO;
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
			return root;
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
	}
}
