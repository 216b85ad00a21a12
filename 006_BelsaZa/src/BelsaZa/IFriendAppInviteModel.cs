/*
 * Model contract for the friend app invite popup; IsBasePopup's result fits
 * IFriendAppInviteView.Init.
 */
using System;

namespace BelsaZa
{
    public interface IFriendAppInviteModel : IDisposable, IGUIModel
    {
        void OnFacebookClicked ();

        bool IsBasePopup ();
    }
}
