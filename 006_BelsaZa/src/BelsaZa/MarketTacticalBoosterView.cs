/*
 * Popup view for the tactical booster offer. Initialize fills the button label, the amount and the
 * booster image from the presenter's offer and icon name. The buy and close buttons forward to the
 * presenter. Both close paths stop the particles before asking the presenter to close the GUI.
 */
using CoreEngine.BundleManager;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
	[GUI(typeof(MarketTacticalBoosterPresenter))]
	[MockModel(typeof(MockMarketTacticalBoosterModel))]
	public class MarketTacticalBoosterView : GUIBaseView,IGUIView,IMarketTacticalBoosterView
	{
		[SerializeField]
		private Text mButtonText;
		[SerializeField]
		private Text mCurrentAmount;

		[SerializeField]
		private RawImage mBoosterImage;

		[SerializeField]
		private GameObject mParticles;

		//Private properties
		//-------------------------------------------------------------------------------------

		private MarketTacticalBoosterPresenter Presenter
		{ get { return this.mPresenter as MarketTacticalBoosterPresenter; } }
	
		public void Initialize()
		{
			var model = Presenter.Offer;

            var culture = PriceTableManager.GetCultureInfo();
             
            // With UseButtonText set, the button shows the localized text for ButtonText;
            // otherwise it shows the price.
            if (model.UseButtonText)
            {
                mButtonText.text = LocalizationManager.GetLocal(model.ButtonText);
            }
            else
            {
                // The "C" format uses the price table's culture, for example 0.99 in an en-US
                // culture gives "$0.99".
                mButtonText.text = model.CurrentPrice.ToString ("C", culture);
            }
            // The amount is prefixed with a plus sign, so 2500 shows as "+2500".
            mCurrentAmount.text = "+" + model.CurrentAmount.ToString ();
            

			// The icon name is loaded as a texture and placed in the image without changing its
			// aspect ratio.
			var boosterTexture = AssetLoader.Instantiate<Texture>(Presenter.BoosterIconName);
			mBoosterImage.SetTextureAndKeepRatio(boosterTexture);
		}
		

		public void OnCloseClicked()
		{
			mParticles.SetActive (false);
			Presenter.Close();
		}

		public void OnBuyClicked()
		{
			Presenter.OnBuyClicked();
		}
		
		public void Close ()
		{
			mParticles.SetActive (false);
			Presenter.Close();
		}

	}
}
