/*
 * View contract for the leaderboard's not-connected state, with no members of its own.
 */
namespace BelsaZa
{
    public interface ILeaderboard_NotConnectedView : IGUIView
    {
    }
}
