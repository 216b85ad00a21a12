/*
 * Model contract for the one-time deal: init, accepting the offer, and an OnItemBought event.
 */
using System;

namespace BelsaZa
{
    public interface IOneTimeDealOriginalModel : IDisposable, IGUIModel
    {
        event Action OnItemBought;

        void Init ();

        void AcceptOffer ();
    }
}
