/*
 * View for the invite popup. Init shows either the base form, with an invite button and the
 * standard description, or the other form, with only a close button and a need-Facebook message.
 * The Facebook button closes the popup and then hands control to the presenter.
 */
using Taldavex;
using CoreEngine;

using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUI(typeof(FriendAppInvitePresenter))]
    public class FriendAppInviteView : GUIBaseView, IGUIView, IFriendAppInviteView
    {
        private const string BasePopupLocal = "FRIEND_INVITE_POPUP_DESCRIPTION";
        private const string NeedFacebookLocal = "FRIEND_INVITE_POPUP_NEED_FACEBOOK";

        [SerializeField]
        private Text mDescriptionLabel;

        [SerializeField]
        private GameObject mButtonInviteFriend;

        [SerializeField]
        private GameObject mButtonClose;

        private FriendAppInvitePresenter Presenter
        {
            get { return mPresenter as FriendAppInvitePresenter; }
        }

        public override string SortingLayerName
        {
            get
            {
                return "GUI";
            }
        }

        public void Init(bool isBasePopup)
        {
            // The close and invite buttons are never visible together.
            mButtonClose.SetActive(!isBasePopup);

            mButtonInviteFriend.SetActive(isBasePopup);

            if (isBasePopup)
            {
                mDescriptionLabel.text = LocalizationManager.GetLocal(BasePopupLocal);
            }
            else
            {
                mDescriptionLabel.text = LocalizationManager.GetLocal(NeedFacebookLocal);
            }
        }

        public void OnCloseClicked()
        {
            this.CloseGui();
        }

        public void OnFacebookClicked()
        {
            // Method called once when window is closed
            OnCloseComplete += Presenter.OnFacebookClicked;

            // Subscribing before CloseGui makes sure the presenter's handler is attached by the
            // time the close finishes.
            CloseGui();
        }
    }
}
