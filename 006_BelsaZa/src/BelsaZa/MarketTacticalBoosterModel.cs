/*
 * Model behind the tactical booster purchase popup. The two-argument constructor builds OfferData
 * from BoosterOfferConfig and the price table, and derives the large icon name from the booster.
 * OnBuyClicked checks the network and billing support, registers PurchaseSuccess for the offer's
 * product id, sets the developer payload and starts the store purchase. A successful result logs
 * the purchase, sets mHasPaid and raises OnTransactionSuccess. OnCloseComplete then passes
 * mHasPaid to the popup-close callback, so the flag must be set before the popup finishes closing.
 */
using System;
using FenteRa.Analytics;
using CoreEngine;
using CoreEngine.BundleManager;
using Taldavex;
using Taldavex.Data;
using Taldavex.Events;

namespace BelsaZa
{
	public sealed class MarketTacticalBoosterModel : IDisposable, IGUIModel,IMarketTacticalBoosterModel
	{

        #region model_class
        public class OfferData
		{
			public int			CurrentAmount;
			public float 		CurrentPrice;
			public string		ButtonText;
			public bool			UseButtonText;
			public string		ProductId;
		}
		#endregion


		#region public_event
		public event Action OnTransactionSuccess
		{
			add
			{
				mOnTransactionSuccess += value;
			}
			remove
			{
				mOnTransactionSuccess -= value;
			}
		}
		#endregion

		#region private_attributes
		/// <summary>
		/// Both delegates start empty so they can be invoked without null checks; Dispose sets them
		/// to null.
		/// </summary>
		private Action				mOnTransactionSuccess = delegate{ };
		private Action<bool>		mOnPopupClose = delegate{ };
		#endregion

		/// <summary>
		/// Leaves the offer, booster and icon name unset; InitializeOffer runs only from the other
		/// constructor.
		/// </summary>
		public MarketTacticalBoosterModel (){}

		public MarketTacticalBoosterModel (Action<bool> onPopupClose,TacticalBooster booster)
		{
			mOnPopupClose = onPopupClose;
            mBooster = booster;
            // The icon name is the booster's own name with a suffix: an IconName of "abc" gives
            // "abc_big".
            mBoosterIconName = booster.IconName + "_big";
            InitializeOffer();
		}

		private string								mBoosterIconName;
		public string BoosterIconName { get { return mBoosterIconName; } }


		private bool								mHasPaid;
        public OfferData Offer {
			get { return mOffer; }
		}

        OfferData        							mOffer;
        TacticalBooster								mBooster;
                                                    
        private void InitializeOffer()
        {
            // Amount, button text, the text flag and the product id come from BoosterOfferConfig;
            // only the price is looked up, by that product id, in the price table.
            BoosterOfferConfig booster = SwrveConfig.Get<BoosterOfferConfig>();
			mOffer = new OfferData();
           
            mOffer.CurrentAmount = booster.CurrentAmount;
            mOffer.ButtonText = booster.ButtonText;
            mOffer.UseButtonText = booster.UseButtonText;
            mOffer.ProductId = booster.ProductId;
            mOffer.CurrentPrice = PriceTableManager.GetPrice(mOffer.ProductId);
        }

		public void Dispose ()
		{
			mOnTransactionSuccess = null;
			mOnPopupClose = null;
		}

		public void OnBuyClicked()
		{
			// Any status other than Full shows the connection-failure popup, and no purchase is
			// started.
			if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
			{
				var internetConnexionModel = new InternetConnexionFailModel();
				PromiseExtensions.Done(GUIManager.ShowUI<InternetConnexionFailView>(internetConnexionModel, () => { }, true, null, true, false, true));
			}
			else if (StoreWrapper.BillingSupported)
			{		
                        // The callback is registered before PurchaseProduct so that the result for
                        // this product id reaches PurchaseSuccess.
                        PurchaseWatcher.RegisterProductCallback(mOffer.ProductId, PurchaseSuccess);
                        PurchaseWatcher.DeveloperPayload = mBooster.GetPayloadAsString(); //With localization enabled we need to provide the payload again and stop calling GetPayload in the windows phone callback, on which localization is not available.
                        StoreWrapper.PurchaseProduct(mOffer.ProductId);
			}
			else
			{
				StoreUtils.ShowBillingNotSupported();
			}
		}

		void PurchaseSuccess (string productId, PurchaseWatcher.ProductStatus status, string receip, string receipSignature)
        {
			// Any status other than Success leaves mHasPaid false and raises no event.
			if (status == PurchaseWatcher.ProductStatus.Success && mOffer != null )
            {
			ResourcesHelper.LogPurchase(productId, 0, receip, ResourcesHelper.DexterCurrency.none, receipSignature);
			
                mHasPaid = true;
				mOnTransactionSuccess();
			}

            // Runs for success and failure statuses alike, so this model stops receiving results
            // for the product after the first one.
            PurchaseWatcher.ClearProductCallback(mOffer.ProductId);
        }

		public void OnCloseComplete()
		{
			// Reports true only if a successful purchase arrived while this popup was open.
			mOnPopupClose(mHasPaid);
		}
	}
}
