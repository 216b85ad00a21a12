using System;

/// <summary>
/// For the Daily Reward Popup
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Model for the daily reward popup; it also hands out the resource controller and the
    /// resources view that the popup uses.
    /// </summary>
    public interface IDailyRewardPopupModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// Applies the reward in parameter to the player
        /// </summary>
        /// <param name="data">Data.</param>
        void ApplyReward (DailyRewardConfig.DailyRewardData data);

        RandomDailyReward.Reward GetRandomReward ();

        IResourceTranslationController GetController ();

        ResourcesView GetResourcesView ();

        /// <summary>
        /// Call this after ApplyReward so that the save and the achievements match the reward just
        /// given.
        /// </summary>
        void SaveAndUpdateAchievements ();
    }
}
