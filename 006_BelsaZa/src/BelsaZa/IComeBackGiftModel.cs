/*
 * Model contract for a comeback gift popup. It reports whether the gift is an achievement reward,
 * gives the resource texture and amount, lets the gift be accepted and returns its Reward info.
 */
using UnityEngine;
using System;
using static DynamicRetentionSystem;

namespace BelsaZa
{
    public interface IComeBackGiftModel : IDisposable, IGUIModel
    {
        bool IsAchievementReward { get; }

        Texture ResourceTexture { get; }

        int ResourceAmount { get; }

        void AcceptGift ();

        Reward GetRewardInfo ();
    }
}
