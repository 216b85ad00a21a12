/*
 * Model contract for a popup offering to double a prize. It exposes the base quantity, sprite,
 * product id and whether the prize is buyable.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public interface IDoublePrizesModel : IDisposable, IGUIModel
    {
        int BasePrizeQuantity { get; }

        bool IsBuyable { get; }

        Sprite PrizeSprite { get; }

        string ProductId { get; }

        void RegisterOnDoubleRequest (Action onDoubleRequest);

        void CloseWithoutDoubling ();

        void OnFacebookConnectClicked ();

        /// <summary>
        /// Buying takes an Action named for purchase completion; CloseWithoutDoubling is the
        /// alternative exit.
        /// </summary>
        void OnBuyClicked (Action onPurchaseCompleted);
    }
}
