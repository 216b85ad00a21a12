/*
 * Model contract for a limited time deal. It exposes the deal and its remaining time, lets the
 * deal be bought or denied, and raises OnPurchaseSuccessful.
 */
using System;
using UnityEngine;


namespace BelsaZa
{
    public interface ILimitedTimeDealModel : IDisposable, IGUIModel
    {
        event Action OnPurchaseSuccessful;

        ConversionDeal.DealItem Deal { get; }

        TimeSpan RemainingTime { get; }

        void Buy ();

        void DenyOffer ();

        bool IsBuying { get; }

    }
}
