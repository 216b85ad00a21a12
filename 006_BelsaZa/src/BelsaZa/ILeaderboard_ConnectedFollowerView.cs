/*
 * Leaderboard view contract initialized with the player's entry and the leader's entry.
 */
namespace BelsaZa
{
    public interface ILeaderboard_ConnectedFollowerView : IGUIView, ILeaderboardView
    {
        void Init(LeaderboardEntry player, LeaderboardEntry leader);
    }
}
