using System;
using System.Runtime.CompilerServices;
using GameServer;

namespace Game.Tests
{
	// Points the game's server setting at one local game-server stand-in for the whole test run, so no test reaches the host the game names.
	static class LocalServerSetting
	{
		internal static readonly LocalGameServer Server = new LocalGameServer();

		[ModuleInitializer]
		internal static void Init()
		{
			Server.Start(0);
			Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + Server.Port);
		}
	}
}
