/*
 * Shows a conversion deal popup. Init fills in the title, cards, quantities and price, and picks
 * one of two banner layouts. If the deal has a duration, it starts a countdown from the
 * presenter's remaining time, and Update refreshes that countdown until it runs out, then denies
 * the offer and closes. Without a timer, the first close press asks for confirmation through a
 * OneTimeDealConfirmationView and a second press denies directly. All actions go through the
 * presenter, reached by casting the base mPresenter.
 */
using DarkTonic.MasterAudio;
using DexterUtils;
using Taldavex;
using ResourcesManager;
using Taldavex.Promise;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [MockModel(typeof(MockLimitedTimeDealModel))]
    [GUI(typeof(LimitedTimeDealPresenter))]
    public class LimitedTimeDealView : GUIBaseView, ILimitedTimeDealView
    {
        private const string Promo1SpriteName = "rubypromo1";
        private const string SkipButtonText = "LIMITED_TIME_DEAL_SKIP";
        private const string LaterButtonText = "LIMITED_TIME_DEAL_LATER";

        /// <summary>
        /// Null until SetupTimer runs; a null value is what marks the deal as an instant offer.
        /// </summary>
        private CountdownTimer mRemainingTime;

        /// <summary>
        /// Set once the confirmation popup has been requested, so a later close press skips the
        /// popup and denies straight away.
        /// </summary>
        private bool mDeclinedOnce;
        /// <summary>
        /// Guards Update so DenyOffer and Close run only once after the timer ends.
        /// </summary>
        private bool mClosing;

        [SerializeField]
        private Text mDealTitle;
        [SerializeField]
        private Text mRegularPriceLabel;
        [SerializeField]
        private Text mOldQuantityLabel;
        [SerializeField]
        private Text mQuantityGainLabel;
        [SerializeField]
        private Text mRemainingTimeLabel;
        [SerializeField]
        private GameObject mTimedOffer;
        [SerializeField]
        private GameObject mTimedText;
        [SerializeField]
        private MarketItemCardView mNewCard;
        [SerializeField]
        private MarketItemCardView mOldCard;
        [SerializeField]
        private GameObject mDeal1;
        [SerializeField]
        private GameObject mDeal2;
        [SerializeField]
        private Text mLaterButtonText;
        // Canvas to put over the gui background.
        [SerializeField]
        private Canvas mCenterContent;

        private LimitedTimeDealPresenter Presenter
        {
            get
            {
                // The as cast yields null if mPresenter is of another type.
                return mPresenter as LimitedTimeDealPresenter;
            }
        }

        public override string SortingLayerName
        {
            get
            {
                return "GUI";
            }
        }

        public void Init(ConversionDeal.DealItem deal)
        {
            MasterAudio.PlaySoundAndForget("SpecialOffer_Stinger");
            mDealTitle.text = deal.Title;
            var marketItem = new MarketItemCardBannerModel(deal);
            mNewCard.InitView(ResourceType.Cash, marketItem, 0);
            mOldCard.SetProperImage(deal.OldPictureName);

            SetupResources(deal);
            SetupPrices(deal);
            // Exactly one of the two layouts is active: mDeal1 when the image name matches the
            // promo sprite ignoring case, mDeal2 otherwise.
            mDeal1.SetActive(deal.ImageName.Equals(Promo1SpriteName, StringComparison.OrdinalIgnoreCase));
            mDeal2.SetActive(!deal.ImageName.Equals(Promo1SpriteName, StringComparison.OrdinalIgnoreCase));

            // A zero or negative duration makes the deal an instant offer: no timer is created,
            // and the button reads as skip instead of later.
            SetupTimedOffer(deal.Duration.TotalSeconds > 0);
        }

        public override void OnOpenCompleted()
        {
            base.OnOpenCompleted();

            // Set content above background (instant offer sometimes lose his content).
            mCenterContent.sortingOrder = GetComponent<Canvas>().sortingOrder + 5;
        }

        private void SetupResources(ConversionDeal.DealItem deal)
        {
            // Icons are already set trough MarketItemCardView::InitView
            mOldQuantityLabel.text = deal.Quantity_1_original.ToString();
            mQuantityGainLabel.text = deal.Quantity_1.ToString();
            // Overwrites the previous assignment, so the label shows only the gain; for example,
            // original 100 and new 150 shows 50.
            mQuantityGainLabel.text = string.Format("{0}", (deal.Quantity_1 - deal.Quantity_1_original).ToString());
        }

        private void SetupTimedOffer(bool activated)
        {
            mTimedOffer.SetActive(activated);
            mTimedText.SetActive(activated);
            // Timed offer
            if(activated)
            {
                SetupTimer();
                mLaterButtonText.text = LocalizationManager.GetLocal(LaterButtonText);
            }
            else
            {
                mLaterButtonText.text = LocalizationManager.GetLocal(SkipButtonText);
            }
        }

        private void SetupTimer()
        {
            // The countdown starts from the presenter's remaining time; the deal's duration only
            // decides whether a timer exists.
            mRemainingTime = new CountdownTimer((float)Presenter.RemainingTime.TotalSeconds);
        }

        private void SetupPrices(ConversionDeal.DealItem deal)
        {
            // Formatted as currency using the price table's culture, from the deal's discounted
            // price.
            mRegularPriceLabel.text = deal.DiscountPrice.ToString("C", PriceTableManager.GetCultureInfo());
        }

        private void Update()
        {
            // Nothing happens for instant offers, after closing has begun or while a purchase is
            // in progress, so the timer cannot close the view mid-purchase.
            if(mRemainingTime != null && !mClosing && !Presenter.IsBuying())
            {
                if(mRemainingTime.IsTimerDone())
                {
                    mClosing = true;
                    Presenter.DenyOffer();
                    Presenter.Close();
                    return;
                }
                mRemainingTimeLabel.text = mRemainingTime.GetTimerDisplayTimeTotalHours();
            }
        }

        /// <summary>
        /// Called by Unity.
        /// Displays payment window for selected offer.
        /// </summary>
        public void OnBuyClicked()
        {
            Presenter.Buy();
        }

        /// <summary>
        /// Called by Unity.
        /// Notifies offer conrtoller that deal has been denied
        /// and closes the view.
        /// </summary>
        public void OnCloseClicked()
        {
            // Timed offers close without denying; only instant offers go through the decline path.
            if(IsInstantOffer())
            {
                DeclineOffer();
            }
            else
                Presenter.Close();
        }

        private bool IsInstantOffer()
        {
            return mRemainingTime == null;
        }

        private void DeclineOffer()
        {
            if(!mDeclinedOnce)
            {
                // Confirming in the popup denies the offer and closes this view. The flag below is
                // set as soon as the popup is requested, not when the user answers.
                var declineModel = new OneTimeDealConfirmationModel(() =>
                    {
                        Presenter.DenyOffer();
                        Presenter.Close();
                    });
                // forced layer..
                PromiseExtensions.Done(GUIManager.ShowUI<OneTimeDealConfirmationView>(declineModel, () => { }, true, null, true, false, true).Then(delegate(OneTimeDealConfirmationView view)
                {
                    // Runs once the popup's promise resolves. It moves the popup onto the GUI
                    // layer ten orders above this view, so it covers the deal content.
                    var canvas = view.GetComponent<Canvas>();
                    canvas.sortingLayerName = "GUI";
                    canvas.sortingOrder = GetComponent<Canvas>().sortingOrder + 10;
                }));
                mDeclinedOnce = true;
            }
            else
            {
                Presenter.DenyOffer();
                Presenter.Close();
            }
        }
    }
}
