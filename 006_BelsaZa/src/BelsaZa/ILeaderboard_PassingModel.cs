/*
 * Model contract for the leaderboard passing popup. Its two entries match
 * ILeaderboard_PassingView.Init's parameters, and Share takes a callback.
 */
using System;

namespace BelsaZa
{
    public interface ILeaderboard_PassingModel : IDisposable, IGUIModel
    {
        LeaderboardEntry UserEntry { get; set; }

        LeaderboardEntry OtherEntry { get; set; }

        void Share(System.Action callback);

        void Init();
    }
}
