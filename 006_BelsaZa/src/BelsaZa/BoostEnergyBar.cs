using System;
using System.Collections;
using System.Collections.Generic;
using FenteRa.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    /// <summary>
    /// Sits on the resources view: buys the energy-bar boost. The n-th boost costs the n-th price of
    /// BoostEnergyBarConfig (the last price once past the table), and refills energy up to the
    /// expanded bar.
    /// </summary>
    public class BoostEnergyBar : MonoBehaviour
    {
        [SerializeField]
        private float mRewardAnimationDuration = 1f;

        private Button mBuyButton;
        private GameObject mCashIcon;

        public int GetBoostPrice()
        {
            int[] prices = SwrveConfig.Get<BoostEnergyBarConfig>().BoostPrices;
            int bought = TaldavexSingleton.Context.CurrentUser.Get().EnergyBoostsBought.Get();
            return prices[Mathf.Clamp(bought, 0, prices.Length - 1)];
        }

        /// <summary>
        /// Without enough cash the cash market opens instead, and the popup's window and
        /// background stay hidden until it closes.
        /// </summary>
        public bool SpendCash(IResourceTranslationController controller, GameObject rewardWindow, GameObject background)
        {
            SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
            int price = GetBoostPrice();
            if (user.Cash.Get() < price)
            {
                rewardWindow.SetActive(false);
                background.SetActive(false);
                MarketController.OpenMarket(ResourceType.Cash, () =>
                {
                    rewardWindow.SetActive(true);
                    background.SetActive(true);
                }, controller);
                return false;
            }

            ResourcesHelper.SpendResource(ResourceType.Cash, "BoostEnergyBar", price, 1, false);
            user.HasBoughtBoostEnergyBar.Set(true);
            user.EnergyBoostsBought.Value++;
            return true;
        }

        /// <summary>
        /// The buy button and its cash icon are off until the reward animation ends.
        /// </summary>
        public void ExpandEnergyBar(Button button, GameObject cashIcon)
        {
            mBuyButton = button;
            mCashIcon = cashIcon;
            button.interactable = false;
            cashIcon.SetActive(false);
            GetComponent<ResourcesView>().PulseEnergyBar();
        }

        public void RefillEnergy(bool logCurrencyGiven)
        {
            SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
            int expandedCap = user.Energy.RegenCap.Get() + SwrveConfig.Get<BoostEnergyBarConfig>().EnergyIncreasedByBoost;
            int missing = expandedCap - user.Energy.Get();
            if (missing > 0)
            {
                ResourcesHelper.GiveResource(ResourceType.Energy, missing, true, logCurrencyGiven);
            }
        }

        /// <summary>
        /// Moves the boost icon from start to end; then it shows the icon of the boosted bar and
        /// hides the days progress, which only leads to a first boost.
        /// </summary>
        public void InitializeRewardAnimation(GameObject icon, Vector3 start, Vector3 end, GameObject iconAfterBoost, GameObject daysProgressBar, Action onComplete)
        {
            StartCoroutine(RewardAnimation(icon, start, end, iconAfterBoost, daysProgressBar, onComplete));
        }

        private IEnumerator RewardAnimation(GameObject icon, Vector3 start, Vector3 end, GameObject iconAfterBoost, GameObject daysProgressBar, Action onComplete)
        {
            icon.SetActive(true);
            for (float elapsed = 0f; elapsed < mRewardAnimationDuration; elapsed += Time.deltaTime)
            {
                icon.transform.position = Vector3.Lerp(start, end, elapsed / mRewardAnimationDuration);
                yield return null;
            }
            icon.transform.position = start;
            icon.SetActive(false);
            iconAfterBoost.SetActive(true);
            if (daysProgressBar != null)
            {
                daysProgressBar.SetActive(false);
            }
            if (mBuyButton != null)
            {
                mBuyButton.interactable = true;
                mCashIcon.SetActive(true);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void UpdateMetrics()
        {
            FenteRaAnalytics.LogEvent("Markets;Energy;BoostYourEnergyBar;EnergyBarBoosted", new Dictionary<string, object>
            {
                { "BoostsBought", TaldavexSingleton.Context.CurrentUser.Get().EnergyBoostsBought.Get() }
            });
        }
    }
}
