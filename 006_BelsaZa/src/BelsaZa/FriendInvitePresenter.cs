/*
 * Wires the friend invite screen to its model. On connection it initializes the view with the
 * screen type and subscribes to the model's list and completion events and to the view's proceed
 * event. It then asks the model to build the list. Proceed sends either invites or gifts,
 * depending on the type.
 */
using System;
using System.Collections.Generic;

using Taldavex;
using CoreEngine;
using CoreEngine.Social;

using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    public class FriendInvitePresenter : GUIPresenter
    {
        public FriendInvitePresenter() {}

        private IFriendInviteView View
        {
            get { return this.mView as IFriendInviteView; }
        }

        private IFriendInviteModel Model
        {
            get { return this.mModel as IFriendInviteModel; }
        }

        public FriendInviteType Type
        {
            get { return this.Model.Type; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            this.View.Initialize(this.Model.Type);

            this.Model.OnFriendsListReceived += this.OnFriendListReceived;
            // Completion results go straight to the view's selection handler.
            this.Model.OnInviteFinished += this.View.Selected.ProcessedUsers;
            this.View.OnUserProcessedClicked += this.OnProceedClicked;
            // Called last because the model raises the list event synchronously; subscribing after
            // this call would miss the list.
            this.Model.Initialize();
        }

        public void Close()
        {
            (this.View as GUIBaseView).CloseGui();
        }

        public void OnFriendListReceived(List<UserDetail> users)
        {
            this.View.InitFriends(users);
        }

        public void OnProceedClicked(List<UserDetail> users)
        {
            switch (this.Type)
            {
                case FriendInviteType.Invite:
                    {
                        this.Model.SendInvite(users);
                        break;
                    }
                case FriendInviteType.SendGift:
                    {
                        this.Model.SendEnergy(users);
                        break;
                    }
            }
        }

        public void OnInviteFinished(List<UserDetail> users)
        {
            this.View.UpdateUserAfterProcessed(users);
        }

    }
}
