using System;
using System.Collections.Generic;
using CoreEngine.Social;

/// <summary>
/// For the Classic Facebook Friend Invite Popup
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// For the Facebook Invite Friend Popup
    /// </summary>
    public interface IFriendInviteModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// Called when the friendlist should be fetched
        /// </summary>
        event Action<List<UserDetail>> OnFriendsListReceived;

        /// <summary>
        /// Callback for once the invites are sent and the users should be updated with their new status
        /// </summary>
        event Action<List<UserDetail>> OnInviteFinished;

        /// <summary>
        /// Gets a value indicating the action of this invite.
        /// Can be to Invite or to Send Energy
        /// </summary>
        FriendInviteType Type { get; }

        /// <summary>
        /// Initializes the friend invite process
        /// </summary>
        void Initialize ();

        /// <summary>
        /// Sends the invitation to the specified users.
        /// </summary>
        void SendInvite (List<UserDetail> users);

        /// <summary>
        /// Sends the energy packs to the specified users.
        /// </summary>
        void SendEnergy (List<UserDetail> users);
    }
}
