/*
 * Holds the rank and score shown in the top-3 leaderboard popup. It also provides a share hook
 * that runs its callback and a share-result handler that counts successful shares.
 */
using System;

namespace BelsaZa
{
	using Taldavex.Context.Collections;
	using Taldavex.Context.Datas;
	using CoreEngine.Social;

	public sealed class Leaderboard_Top3Model : IDisposable, IGUIModel, ILeaderboard_Top3Model
	{
		private int mRank;
		private long mScore;

		public Leaderboard_Top3Model() { }
		/// <summary>
		/// The long rank is narrowed to int with an unchecked cast, so values outside the int range
		/// wrap.
		/// </summary>
		public Leaderboard_Top3Model(long rank, long score) { mRank = (int)rank; mScore = score; }
		public int Rank { get { return mRank; } set { mRank = value; } }
		public long Score { get { return mScore; } set { mScore = value; } }

		public void Dispose()
		{

		}

		private void OnShareResult(CoreEngine.Social.SocialResult result)
		{
			// Success means an empty or null Error. Result itself must be non-null.
			bool success = string.IsNullOrEmpty(result.Error);
			if (success)
				TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().NumberOfFacebookShare.Value += 1;
		}

		/// <summary>
		/// Calls the callback exactly once, whether or not a SocialController exists.
		/// </summary>
		public void Share(Action callback)
		{
			if (!SocialController.HasInstance())
			{
				callback();
				return;
			}

			callback();
		}
	}
}
