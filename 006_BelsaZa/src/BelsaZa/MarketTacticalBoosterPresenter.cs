/*
 * Connects the tactical booster view with its model. It passes the model's icon name and offer to
 * the view, forwards buy clicks to the model and closes through GUIBaseView. On connection it
 * initialises the view, then subscribes the model to the view's close-complete event and the
 * view's Close to the model's transaction success. A successful purchase therefore closes the
 * popup, and the finished close reports the payment result to the model.
 */
namespace BelsaZa
{
	public class MarketTacticalBoosterPresenter : GUIPresenter
	{
		public MarketTacticalBoosterPresenter (){}

		//Private properties
		//-------------------------------------------------------------------------------------

		private IMarketTacticalBoosterView View
		{
			get { return this.mView as IMarketTacticalBoosterView; }
		}
		
		private IMarketTacticalBoosterModel Model
		{
			get { return this.mModel as IMarketTacticalBoosterModel; }
		}

		//Public properties
		//-------------------------------------------------------------------------------------
		
		public string BoosterIconName
		{
			get { return Model.BoosterIconName; }
		}

		public MarketTacticalBoosterModel.OfferData Offer
		{
			get { return Model.Offer; }
		}

		//Public methods
		//-------------------------------------------------------------------------------------
		
		public override void OnViewConnected()
		{
			base.OnViewConnected();
			// Initialize reads Offer and BoosterIconName through this presenter, so the model must
			// already be set when the view connects.
			View.Initialize();

			(View as GUIBaseView).OnCloseComplete += Model.OnCloseComplete;
			Model.OnTransactionSuccess += View.Close;

		}
		
		public void OnBuyClicked()
		{
			Model.OnBuyClicked();
		}
		
		public void Close()
		{
			(View as GUIBaseView).CloseGui();
		}
	}
}
