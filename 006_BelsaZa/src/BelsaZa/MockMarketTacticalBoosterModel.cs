/*
 * Implements the same interface as MarketTacticalBoosterModel with a fixed offer and no store or
 * network access; the view's MockModel attribute names this type. The offer is 2500 at 0.99, with
 * the price shown instead of the button text. OnBuyClicked only marks the purchase as paid and
 * never raises OnTransactionSuccess, so the popup stays open until closed. OnCloseComplete then
 * reports true to the close callback.
 */
using System;

namespace BelsaZa
{
	public sealed class MockMarketTacticalBoosterModel : IDisposable, IGUIModel, IMarketTacticalBoosterModel
	{
		private Action<bool>		mOnPopupClose = delegate { };
		private Action 				mOnTransactionSuccess = delegate { };

		private bool				mHasPaid;
		private MarketTacticalBoosterModel.OfferData				mOffer;
		private string				mBoosterImageName;

		//Constructors
		public MockMarketTacticalBoosterModel()
		{
			mBoosterImageName = "gui_icon_tactical_booster_1_big";
			InitializeOffer();
		}

		/// <summary>
		/// The icon name is used exactly as given, with no "_big" suffix added.
		/// </summary>
		public MockMarketTacticalBoosterModel(Action<bool> onPopupClose,string boosterImageName)
		{
			mOnPopupClose = onPopupClose;
			mBoosterImageName = boosterImageName;
			InitializeOffer();
		}

		//Public event
		//-------------------------------------------------------------------------------------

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

		//Public properties
		//-------------------------------------------------------------------------------------

		public string BoosterIconName { get { return mBoosterImageName; } }


		public MarketTacticalBoosterModel.OfferData Offer
		{
			get { return mOffer; }
		}
		

		//Private methods definition
		//-------------------------------------------------------------------------------------	

		void InitializeOffer()
		{
			// ProductId is left null here.
			mOffer = new MarketTacticalBoosterModel.OfferData ();

			mOffer.CurrentAmount = 2500;
			mOffer.CurrentPrice = 0.99f;
			mOffer.ButtonText = "Get now!";
			// With this set to false, the view shows the formatted 0.99 price and not "Get now!".
			mOffer.UseButtonText = false;
		}

		public void Dispose()
		{
			mOnPopupClose = null;
			mOnTransactionSuccess = null;
		}
		

		public void OnBuyClicked()
		{
			// Sets the flag without raising OnTransactionSuccess, so only a manual close reports
			// the payment.
			mHasPaid = true;

			UnityEngine.Debug.Log("Transaction system not implemented yet!");
		}


		public void OnCloseComplete()
		{
			mOnPopupClose(mHasPaid);
		}
	}
}
