namespace AchievementsEntities
{
	/// <summary>
	/// A platform leaderboard the achievement manager reports scores to. It keeps the best score
	/// reported, which is what the manager passes on. It lives in this namespace, not the global
	/// one, so that files naming Taldavex.Requests.Social.Leaderboard through a using keep it.
	/// </summary>
	public class Leaderboard
	{
		public Leaderboard(string id)
		{
			ID = id;
		}

		public string ID { get; private set; }

		public long Score { get; private set; }

		public void ReportScore(long score)
		{
			if (score > Score)
			{
				Score = score;
			}
		}

		public void Reset()
		{
			Score = 0;
		}

		public void Show()
		{
			UnityEngine.Debug.Log("Leaderboard " + ID + " score:" + Score);
		}
	}
}
