using System;
using UnityEngine;

/// <summary>
/// To manage an on screen reward model
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Reward shown on screen: a resource type and an amount.
    /// </summary>
    public interface IOnScreenRewardModel : IDisposable, IGUIModel
    {
        ResourceType GetResourceType ();
        int GetResourceAmount ();
        void OnComplete ();
        void LaunchRewardAnim (Sprite rewardIcon);
    }
}
