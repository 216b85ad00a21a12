/*
 * Model contract for a one-time deal confirmation whose one member closes the parent.
 */
using System;

namespace BelsaZa
{
    public interface IOneTimeDealConfirmationModel : IDisposable, IGUIModel
    {
        void CloseParent ();
    }
}
