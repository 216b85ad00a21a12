using System;
using System.Collections.Generic;
using CoreEngine.Loader;

namespace CoreEngine.Social
{
    /// <summary>
    /// Networks this layer can target; the ordinal of each member follows its position.
    /// </summary>
    public enum SocialNetwork
    {
        GooglePlayGames,
        GameCenter,
        Facebook
    };

    /// <summary>
    /// Shared contract for a social network backend; Init, then Login, must come before any other
    /// call.
    /// </summary>
    public interface ISocialNetwork
    {
        /// <summary>
        /// Friend dictionaries are keyed by user id and filled by the Fetch methods; they may be
        /// empty until those callbacks run.
        /// </summary>
        Dictionary<string, UserDetail> FriendList { get; set; }
        Dictionary<string, UserDetail> InvitableFriendList { get; set; }
        Dictionary<string, UserDetail> ReferredFriendList { get; set; }
        /// <summary>
        /// Cache of loaded profile images, kept so pictures are not fetched again.
        /// </summary>
        AbstractCache<ImageLoaderElement> ProfileImageCache { get; set; }
        /// <summary>
        /// Details of the logged-in user, set after FetchUserDetail.
        /// </summary>
        UserDetail MyUser { get; set; }

        /// <summary>
        /// Check this before feeds, invites or fetches, which assume a logged-in user.
        /// </summary>
        bool IsLoggedIn();

        //! \fn Init(Action initCallback)
        //!
        //!         Initializes the Social Network SDK, this should not be called more than once. 
        //!         \param[in] initCallback Action which is called when initialization is done.
        //!
        void Init(Action initCallback);

        //! \fn Login(Action<SocialResult> loginCallback)
        //!
        //!         Logs in with the Social Network, should be called before doing anything else.
        //!         \param[in] loginCallback Action which is called when user logins.
        //!
        void Login(Action<SocialResult> loginCallback);

        //! \fn void Feed(FeedData data, Action<SocialResult> feedCallback)
        //!
        //!         Creates a post on the Social Network; this method doesn't support inviteable feeds.
        //!         \param[in] data the caption, description, and image URL you want to share
        //!         \param[in] feedCallback Action which is called when feed is finished.
        //!
        void Feed(FeedData data, Action<SocialResult> feedCallback);

		//! \fn void FrictionlessFeed(FeedData data, string message, Action<SocialResult> feedCallback)
		//!
		//!         Sends a message without user intervention, needs special permissions from Facebook.
		//!         \param[in] data the caption, description, and image URL you want to share.
		//!         \param[in] message Message you want to send.
		//!         \param[in] feedCallback Action which is called when feed is finished.
		//!
		void FrictionlessFeed (FeedData data, string message, Action<SocialResult> feedCallback);

		//! \fn void PostAsComment(string targetPost,  string message, Action<SocialResult> feedCallback)
		//!
		//!         Posts a comment to one of our game's posts. We use the id stored in FacebookData.RequestPostId.
		//!         \param[in] targetPost The id of the post on which we will post the comment.
		//!         \param[in] message the text we want to post as comment.
		//!         \param[in] feedCallback Action which is called when feed is finished.
		//!
		void PostAsComment (string targetPost, string message, Action<SocialResult> feedCallback);

		//! \fn List<UserDetail> GetPlayers()
		//!
		//!         Returns the list of players playing on the social network.
		//!         \return List of players.
		//!
		List<UserDetail> GetPlayers();

		//! \fn List<UserDetail> GetNonPlayers()
		//!
		//!         Returns the list of players that haven't played and are not installing the game.
		//!         \return List of players.
		//!
		List<UserDetail> GetNonPlayers();
        
        //! \fn void FetchAllFriends(Action<SocialResult> friendsListCallback)
        //!
        //!         Gets a list of all logged-in user's friends. 
        //!         \param[in] friendsListCallback Action which is called when friend list request is done.
        //!
        void FetchAllFriends(Action<SocialResult> friendsListCallback);

		//! \fn void FetchTargetFriendsHQImage (string friendID, Action<SocialResult> friendsListCallback)
		//!
		//!        Gets the Hight quality profile image of the target Friend.
		//!         \param[in] friendID The ID of the target Friend.
		//!         \param[in] friendsListCallback Action which is called when friend list request is done.
		//!
		void FetchTargetFriendsHQImage (string friendID, Action<SocialResult> friendsListCallback);

        //! \fn void FetchInvitableFriends(Action<SocialResult> friendsListCallback)
        //!
        //!         Gets a list of all logged-in user's friends, which can also be invited.
        //!         \param[in] friendsListCallback Action which is called when friend list request (with invitable flag) is done.
        //!
        void FetchInvitableFriends(Action<SocialResult> friendsListCallback);


        //! \fn void FetchReferredFriends(List<string> friendsIds, Action<Dictionary<string, UserDetail>> friendsListCallback)
        //!
        //!         Gets a list of all logged-in user's friends, which already have been referred.
        //!         \param[in] friendsIds The ids of the friends to fetch.
        //!         \param[in] friendsListCallback Action which is called when friend list request is done.
        //!
        void FetchReferredFriends(List<string> friendsIds, Action<Dictionary<string, UserDetail>> friendsListCallback);

        //! \fn void InviteFriends(InviteData data, Action<SocialResult> inviteCallback)
        //!
        //!         Sends out an invite to a filtered list of friends, does the same as Feed() but give way more control.
        //!         \param[in] data The caption, description, image URL and filtered friends to invite.
        //!         \param[in] inviteCallback Action which is called when the invite is done.
        //!
        void InviteFriends(InviteData data, Action<SocialResult> inviteCallback);

        //! \fn FetchUserDetail(Action<SocialResult> userDetailCallback)
        //!
        //!         Gets a logged-in user details.
        //!         \param[in] userDetailCallback Action which is called when the user detail request is done.
        //!
        void FetchUserDetail(Action<SocialResult> userDetailCallback);

        //! \fn Logout()
        //!
        //!         Logs out the user from the social network.
        //!
        void Logout();

        //! \fn GetUserId
        //!
        //!         Gets the ID of the user on the social network.
        //!         \return User ID in string format.
        //!
        string GetUserId();
    }
}
