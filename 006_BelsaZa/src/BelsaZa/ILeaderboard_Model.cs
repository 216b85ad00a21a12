/*
 * Leaderboard model contract exposing the user's entry and another entry, plus an invite-friend
 * action.
 */
using System;

namespace BelsaZa
{
    public interface ILeaderboard_Model : IDisposable, IGUIModel
    {
        LeaderboardEntry User { get; }

        LeaderboardEntry Other { get; }

        void ShowInviteFriend ();
    }
}
