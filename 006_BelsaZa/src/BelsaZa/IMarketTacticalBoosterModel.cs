/*
 * Model contract for a tactical booster offer. It exposes the offer data and icon name, handles
 * buying and close completion, and signals transaction success.
 */
using System;

namespace BelsaZa
{
	public interface IMarketTacticalBoosterModel : IDisposable, IGUIModel
	{
		event Action OnTransactionSuccess;

		void OnBuyClicked ();

		void OnCloseComplete ();

		MarketTacticalBoosterModel.OfferData Offer { get; }

		string BoosterIconName { get; }
	}
}
