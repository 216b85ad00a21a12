using System;
using System.Collections.Generic;
using CoreEngine.Social;

/// <summary>
/// For the Classic Facebook Friend Invite Popup
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// List of friends to invite. The view raises OnUserProcessedClicked with the users the player
    /// picked.
    /// </summary>
    public interface IFriendInviteView : IGUIView
    {
        /// <summary>
        /// Callback for any of the requirements of the button
        /// </summary>
        event Action<List<UserDetail>> OnUserProcessedClicked;

        /// <summary>
        /// The strategy currently selected.
        /// </summary>
        FriendInviteView.IStrategy Selected { get; }

        /// <summary>
        /// Initializes the Friend list
        /// </summary>
        void InitFriends (List<UserDetail> users);

        /// <summary>
        /// Updates the user after processed.
        /// </summary>
        void UpdateUserAfterProcessed (List<UserDetail> users);

        /// <summary>
        /// Initializes the GUI and the friend list
        /// </summary>
        void Initialize (FriendInviteType type = FriendInviteType.Invite);
    }
}
