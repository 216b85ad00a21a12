/*
 * Holds the GameAchievements instance passed to the constructor and exposes it through a read-only
 * property until Dispose clears it to null.
 */
using System;
using TaldavexFramework;
using TaldavexFramework.GUI;

namespace BelsaZa
{
	public sealed class CheatAchievementsModel : IDisposable, IGUIModel, ICheatAchievementsModel
	{
		public CheatAchievementsModel(GameAchievements gameAchievements)
		{
			mGameAchievements = gameAchievements;
		}

		public GameAchievements GameAchievements { get { return mGameAchievements; } }

		public void Dispose()
		{
			mGameAchievements = null;
		}

		private GameAchievements mGameAchievements;
	}
}
