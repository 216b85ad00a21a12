namespace BelsaZa
{
    /// <summary>
    /// Marks the leaderboard views shown at hidden-object launch.
    /// </summary>
    public interface ILeaderboardView
    {
    }
}
