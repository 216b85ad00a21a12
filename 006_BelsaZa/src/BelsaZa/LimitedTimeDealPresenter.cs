/*
 * Connects a limited-time deal view to its model: it hands the deal to the view once connected,
 * forwards buy, deny and remaining-time requests to the model, and closes the view when the model
 * reports a successful purchase.
 */
using System;

namespace BelsaZa
{
	public class LimitedTimeDealPresenter : GUIPresenter
	{
		private ILimitedTimeDealView View
		{
			get { return mView as ILimitedTimeDealView; }
		}

		private ILimitedTimeDealModel Model
		{
			get { return mModel as ILimitedTimeDealModel; }
		}

		public TimeSpan RemainingTime { get { return Model.RemainingTime; } }

		public override void OnModelSet()
		{
			base.OnModelSet();
			Model.OnPurchaseSuccessful += Close;
		}

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			View.Init(Model.Deal);
		}

		public void Buy()
		{
			Model.Buy();
		}

		public void DenyOffer()
		{
			Model.DenyOffer();
		}

		public void Close()
		{
			(View as GUIBaseView).CloseGui();
		}

		public bool IsBuying()
		{
			return Model.IsBuying;
		}
	}
}
