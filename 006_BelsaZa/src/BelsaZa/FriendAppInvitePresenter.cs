/*
 * Connects the invite popup view to its model. On connection it gives the view the model's
 * base-popup flag, and it forwards the Facebook button click to the model.
 */
using UnityEngine;

namespace BelsaZa
{
    public class FriendAppInvitePresenter : GUIPresenter
    {
        public FriendAppInvitePresenter() {}

        private IFriendAppInviteView View
        {
            get { return this.mView as IFriendAppInviteView; }
        }

        private IFriendAppInviteModel Model
        {
            get { return this.mModel as IFriendAppInviteModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // This flag decides which buttons and which text the view shows.
            View.Init(Model.IsBasePopup());
        }

        public void OnFacebookClicked()
        {
            Model.OnFacebookClicked();
        }

        public bool IsBasePopup()
        {
            return this.Model.IsBasePopup();
        }
    }
}
