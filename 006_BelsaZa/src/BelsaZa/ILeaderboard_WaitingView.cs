/*
 * View contract for the leaderboard's waiting state, with no members of its own.
 */
namespace BelsaZa
{
    public interface ILeaderboard_WaitingView : IGUIView
    {
    }
}
