/*
 * View contract for the passing popup, initialized with the user's and the other entries.
 */
namespace BelsaZa
{
    public interface ILeaderboard_PassingView : IGUIView
    {
        void Init(LeaderboardEntry UserEntry, LeaderboardEntry OtherEntry);

        void OnCloseClicked();
    }
}
