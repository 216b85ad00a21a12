/*
 * Shows an offer whose prize appears at its base and its doubled amount, in one of two modes
 * picked by the presenter's IsBuyable: a purchase mode with a localized price on the buy button,
 * or a Facebook-connect mode that shows the connect button instead. Init reads every displayed
 * value from DoublePrizesPresenter, so a presenter must already be attached. The button handlers
 * hand off to the presenter. A buy passes a callback, so the view closes only when the presenter
 * invokes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BelsaZa;
using Taldavex;

namespace BelsaZa
{
	[GUIAttribute(typeof(DoublePrizesPresenter))]
    public class DoublePrizesView : GUIBaseView, IDoublePrizesView
    {
        // The serialized prize data structure for DoublePrizesView
        [System.Serializable]
        public class PrizeData
        {
            // this data contains the icon and the base and doubled prize values of the giveaway
            [SerializeField]
            private Image mIcon;
            [SerializeField]
            private Text mBaseValue;
            [SerializeField]
            private Text mDoubleValue;
            
            public Sprite Icon
            {
                set
                {
                    mIcon.sprite = value;
                }
            }

            /// <summary>
            /// The doubled text is computed here from the base. For example, 250 gives 250 and 500,
            /// and both are formatted by ToStringWithThousandsSeparator.
            /// </summary>
            public void SetValues( int baseValue )
            {
                mBaseValue.text = baseValue.ToStringWithThousandsSeparator();
                mDoubleValue.text = (baseValue * 2).ToStringWithThousandsSeparator();
            }
        }

        [SerializeField]
        private GameObject mFacebookConnectButton;
        [SerializeField]
        private GameObject mBuyButton;
        [SerializeField]
        private Text mBuyButtonText;
        [SerializeField]
        private PrizeData mPrize;
        [SerializeField]
        private Text mDescription;
        
        DoublePrizesPresenter Presenter
        {
            get
            {
                return mPresenter as DoublePrizesPresenter;
            }
        }
        
        string Description
        {
            set
            {
                mDescription.text = value;
            }
        }

        public void Init()
        {
            ToggleButtonsAndSetTexts( Presenter.IsBuyable );
            mPrize.SetValues( Presenter.BasePrizeQuantity );
            mPrize.Icon = Presenter.PrizeSprite;
        }

        /// <summary>
        /// Exactly one button ends up active: true shows buy and hides connect, false does the
        /// reverse. The description key follows the same choice.
        /// </summary>
        void ToggleButtonsAndSetTexts( bool isBuyingPopup )
        {
            mBuyButton.SetActive( isBuyingPopup );
            mFacebookConnectButton.SetActive( !isBuyingPopup );

            if ( isBuyingPopup )
            {
                var culture = PriceTableManager.GetCultureInfo();
                // Uses the "C" currency specifier with the culture from PriceTableManager, so the
                // symbol and separators follow that culture and not the device's.
                mBuyButtonText.text = PriceTableManager.GetPrice( Presenter.ProductId ).ToString( "C", culture );
                Description = LocalizationManager.GetLocal( "DOUBLE_GIFT_SIMPLE_TEXT" );
            }
            else
            {
                Description = LocalizationManager.GetLocal("DOUBLE_GIFT_FACEBOOK_CONNECT");
            }
        }
        
        public void OnCloseClicked()
        {
            Presenter.DeclineOffer();
        }
        
        public void OnBuyClicked()
        {
            Presenter.OnBuyClicked( () => { Close(); } );
        }

        private void Close()
        {
            CloseGui();
        }

        public void OnFacebookConnectClicked()
        {
            Presenter.OnFacebookConnectClicked();
        }
    }
}
