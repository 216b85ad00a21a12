/*
 * Model contract for the offer wall, whose one member handles a click.
 */
using System;

namespace BelsaZa
{
    public interface IOfferWallModel : IDisposable, IGUIModel
    {
        void OnClick();
    }
}
