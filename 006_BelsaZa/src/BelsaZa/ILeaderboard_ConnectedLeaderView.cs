/*
 * Leaderboard view contract that is handed only the leader's entry.
 */
namespace BelsaZa
{
    public interface ILeaderboard_ConnectedLeaderView : IGUIView, ILeaderboardView
    {
        void SetLeader(LeaderboardEntry leader);
    }
}
