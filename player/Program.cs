using System;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Plays the engine's part: the data root, the game's server, the boot scenes and the frame loop;
	/// the game's own start does the rest. Exits with 1 if the main menu is not up within the frame limit.
	/// </summary>
	public static class Program
	{
		const int FrameLimit = 3000;

		public static int Main()
		{
			EngineHost.Reset();
			Console.WriteLine("Data root: " + EngineHost.DataRoot);

			GameServer.LocalGameServer server = new GameServer.LocalGameServer();
			server.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + server.Port);
			Console.WriteLine("Game server: 127.0.0.1:" + server.Port);

			bool reached = BootScenes.Run(FrameLimit);
			server.Stop();

			Console.WriteLine(reached
				? "Main menu reached at frame " + Time.frameCount + "."
				: "Main menu not reached within " + FrameLimit + " frames (scene: " + Application.loadedLevelName + ").");
			return reached ? 0 : 1;
		}
	}
}
