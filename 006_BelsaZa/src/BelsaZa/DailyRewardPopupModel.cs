using System;

namespace BelsaZa
{
    /// <summary>
    /// The daily reward popup's model on the world map: the map is the resource controller and
    /// its resource bar the resources view; rewards go to the current user and are saved.
    /// </summary>
    public sealed class DailyRewardPopupModel : IDailyRewardPopupModel
    {
        private WorldMapController mController;

        public DailyRewardPopupModel(WorldMapController controller)
        {
            mController = controller;
        }

        public void ApplyReward(DailyRewardConfig.DailyRewardData data)
        {
            ResourceType type = (ResourceType)Enum.Parse(typeof(ResourceType), data.RewardType, true);
            ResourcesHelper.GiveResource(type, data.RewardQuantity, true);
        }

        public RandomDailyReward.Reward GetRandomReward()
        {
            return RandomDailyReward.PickRandomReward();
        }

        public IResourceTranslationController GetController()
        {
            return mController;
        }

        public ResourcesView GetResourcesView()
        {
            return mController.ResourcesView;
        }

        /// <summary>
        /// The last day's gift counts toward the daily gifts achievement.
        /// </summary>
        public void SaveAndUpdateAchievements()
        {
            AchievementManager.ReportCountAchievementById("getxdailygiftslvl5", 1);
            TaldavexSingleton.Context.Save();
        }

        public void Dispose()
        {
            mController = null;
        }
    }
}
