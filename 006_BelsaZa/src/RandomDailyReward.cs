/*
 * Picks a random daily reward and packages it for showing and granting. PickRandomReward gets a
 * type and amount from RandomDailyRewardConfig, then GetRewardInfo maps the type to an icon sprite
 * loaded by asset name and a deferred grant action. Nothing is granted until the caller invokes
 * GiveReward, so displaying a reward and delivering it are separate steps.
 */
using System;
using Taldavex.Data;
using SaveData;
using CoreEngine;
using CoreEngine.BundleManager;
using UnityEngine;

public class RandomDailyReward
{
    /// <summary>
    /// Each name is passed to AssetLoader to load that reward type's icon texture.
    /// </summary>
    const string mMediumEnergyImageName = "gui_icon_food_2";
    const string mCashImageName = "gui_icon_cash_big";
    const string mBoosterx9ImageName = "gui_icon_tactical_booster_3_big";
    const string mBoosterHintImageName = "gui_icon_tactical_booster_2_big";
    const string mBoosterRewindImageName = "gui_icon_tactical_booster_1_big";
    const string mEnergyImageName = "gui_icon_energy_ultra_big";

    public struct Reward
    {
        public int RewardAmount;

        public Sprite Image;

        /// <summary>
        /// Stays null when the reward type matches no case below, so callers invoking it need a
        /// reward from a handled type.
        /// </summary>
        public Action GiveReward;
    }

    public static Reward PickRandomReward()
    {
        RandomDailyRewardConfig.DailyRewardTypes type; 
        int amount;
        SwrveConfig.Get<RandomDailyRewardConfig>().PickRandom(out type, out amount);

        return GetRewardInfo(type, amount);
    }

    /// <summary>
    /// An unhandled type falls through the switch, returning a reward with its amount set but Image
    /// and GiveReward left null.
    /// </summary>
    static Reward GetRewardInfo(RandomDailyRewardConfig.DailyRewardTypes type, int amount) 
    {
        Reward gift = new Reward ();
        gift.RewardAmount = amount;

        switch (type)
        {
            case RandomDailyRewardConfig.DailyRewardTypes.Cash:
                gift.Image = AssetLoader.LoadAsset<Texture2D>(mCashImageName).CreateSprite ();
                // The lambda captures gift and reads RewardAmount only when invoked; nothing
                // changes it after it is set, so it equals amount.
                gift.GiveReward = () => ResourcesHelper.GiveResource (ResourceType.Cash, gift.RewardAmount, true, true);
                break;

            case RandomDailyRewardConfig.DailyRewardTypes.Donut:
                gift.Image = AssetLoader.LoadAsset<Texture2D>(mMediumEnergyImageName).CreateSprite ();
                gift.GiveReward = () => SaveData.InventoryData.AddInventoryItem (EconomyConfig.EnergyPackType.Medium, gift.RewardAmount, true);
                break;

            case RandomDailyRewardConfig.DailyRewardTypes.X9:
                gift.Image = AssetLoader.LoadAsset<Texture2D>(mBoosterx9ImageName).CreateSprite ();
                gift.GiveReward = () => TacticalBooster.AddBoosterToInventory (BoosterInventory.TacticalBoosterType.Multiplier, gift.RewardAmount, true);
                break;

            case RandomDailyRewardConfig.DailyRewardTypes.Helper:
                gift.Image = AssetLoader.LoadAsset<Texture2D>(mBoosterHintImageName).CreateSprite ();
                gift.GiveReward = () => TacticalBooster.AddBoosterToInventory (BoosterInventory.TacticalBoosterType.Helper, gift.RewardAmount, true);
                break;

            case RandomDailyRewardConfig.DailyRewardTypes.Rewind:
                gift.Image = AssetLoader.LoadAsset<Texture2D>(mBoosterRewindImageName).CreateSprite ();
                gift.GiveReward = () => TacticalBooster.AddBoosterToInventory (BoosterInventory.TacticalBoosterType.Time, gift.RewardAmount, true);
                break;

            case RandomDailyRewardConfig.DailyRewardTypes.Energy:
                gift.Image = AssetLoader.LoadAsset<Texture2D>(mEnergyImageName).CreateSprite ();
                // The user is resolved when the reward is built, not when it is granted, so the
                // energy goes to whoever was current at pick time.
                UserData user = TaldavexSingleton.Context.CurrentUser.Get ();
                // Adds by reading then setting, e.g. energy 40 with amount 10 becomes 50.
                gift.GiveReward = () => user.Energy.Set (user.Energy.Get () + gift.RewardAmount);
                break;
        }

        return gift;
    }
}
