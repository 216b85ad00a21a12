using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa
{
    /// <summary>
    /// The wheel. WinningPrizeIndex indexes WheelOrdering, and the same index is used by
    /// PrizeIsGolden.
    /// </summary>
    public interface IFortuneWheelModel : IDisposable, IGUIModel
    {
        IList<string> WheelOrdering { get; }

        int WinningPrizeIndex { get; }

        int WinningPrizeQuantity { get; }

        bool IsFiveStarsWheel { get; }

        bool IsMegaWheel { get; }

        float WorldmapFreeWheelDelay { get; }

        event Action OnMegaWheelBought;

        event Action OnPurchaseFailed;

        IFortuneWheelTutorialSceneController TutorialController { get; }

        /// <summary>
        /// Confirms the second spin; the button transform is passed in to anchor its feedback.
        /// </summary>
        void ConfirmSecondSpin (Transform wheelButton);

        /// <summary>
        /// Return the prize image corresponding to the given name
        /// </summary>
        Texture GetPrizeImage (string name);

        void InitMegaWheel ();

        string ExtraSpinPrice { get; }

        /// <summary>
        /// Tells if the prize at the given index is golden
        /// </summary>
        bool PrizeIsGolden (int index);

        void CancelMoneyPayload ();

        bool CanBuyReward ();

        bool FreeSecondSpinGiven { get; }

        bool PaidSpin { get; }
    }
}
