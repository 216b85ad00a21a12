/*
 * Model contract for a top-three popup holding rank and score, with sharing.
 */
using System;

namespace BelsaZa
{
    public interface ILeaderboard_Top3Model : IDisposable, IGUIModel
    {
        int Rank { get; set; }

        long Score { get; set; }

        void Share(System.Action callback);
    }
}
