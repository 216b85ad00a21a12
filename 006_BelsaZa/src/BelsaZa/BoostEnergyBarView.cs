/*
 * Handles the boost popup's buy and close buttons. A buy first asks the bar to spend the cash, and
 * only if that succeeds does it expand the bar, refill energy, refresh the price label and fly the
 * reward icon to the HUD's boost icon. isBoosting stays set until that animation's completion
 * callback clears it. While it is set, further buys and closing are both ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    /// <summary>
    /// Offers to expand the energy bar for cash; the expansion itself is BoostEnergyBar's, on the
    /// resources view.
    /// </summary>
    [GUI(typeof(BoostEnergyBarPresenter))]
    public class BoostEnergyBarView : GUIBaseView, IBoostEnergyBarView
    {
        [SerializeField] Button mBuyButton;
        [SerializeField] Text mBuyButtonText;
        [SerializeField] GameObject mCashIcon;
        [SerializeField] GameObject mRewardWindow;
        [SerializeField] GameObject mBackground;
        [SerializeField] GameObject mEnergyBoostIcon;
        [SerializeField] GameObject mEnergyBoostIconAfterBoost;

        bool isBoosting;

        BoostEnergyBarPresenter Presenter { get { return mPresenter as BoostEnergyBarPresenter; } }

        BoostEnergyBar Bar { get { return Presenter.GetResourcesView().GetComponent<BoostEnergyBar>(); } }

        public void ChangeButtonText()
        {
            // The price is read from the bar on each call, so calling this again after a boost
            // shows whatever price the bar reports at that point.
            mBuyButtonText.text = Bar.GetBoostPrice().ToStringWithThousandsSeparator();
        }

        // Called by button
        public void OnBuyClicked()
        {
            BoostEnergyBar bar = Bar;
            // isBoosting is checked before SpendCash, so no cash is spent while a boost animation
            // is still running.
            if (isBoosting || !bar.SpendCash(Presenter.GetController(), mRewardWindow, mBackground))
                return;

            isBoosting = true;
            bar.ExpandEnergyBar(mBuyButton, mCashIcon);
            bar.RefillEnergy(true);
            ChangeButtonText();
            bar.InitializeRewardAnimation(mEnergyBoostIcon,
                                          mEnergyBoostIcon.transform.position,
                                          Presenter.GetResourcesView().mHUD.BoostEnergyIcon.position,
                                          mEnergyBoostIconAfterBoost,
                                          null, () => isBoosting = false);
            bar.UpdateMetrics();
        }

        // Called by button
        public void Close()
        {
            if (isBoosting == false)
                Presenter.Close();
        }
    }
}
