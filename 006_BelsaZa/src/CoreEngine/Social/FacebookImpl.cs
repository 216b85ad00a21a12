/*
 * Connects the game to Facebook through the Unity Facebook SDK. Init starts the SDK and then, once
 * only, fetches the signed-in user and their friends. Login, sharing, comment posting, invites and
 * Graph queries each wrap one SDK call and copy its raw result into a SocialResult for the
 * caller's callback. Parsed users are stored in three dictionaries keyed by the MD5 hex hash of
 * their Facebook id, and MyUser is set only when the /me query succeeds. Publishing methods check
 * for publish_actions first; when it is missing they request it and re-run themselves only if it
 * was granted.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using MiniJson;
using CoreEngine.Loader;
using CoreEngine.Util;

namespace CoreEngine.Social
{
	public partial class FacebookImpl : UnityEngine.MonoBehaviour, ISocialNetwork
    {
 		/// <summary>
 		/// Graph API paths. The picture.width/height fields ask for profile pictures at that pixel
 		/// size: 128 for the user and for single-friend lookups, 64 for lists.
 		/// </summary>
 		const string MeQuery = "/me/?fields=id,first_name,last_name,gender,birthday,picture.width(128).height(128),currency,locale";
		const string FriendsQuery = "/me/friends?fields=first_name,last_name,id,picture.width(64).height(64)";
		/// <summary>
		/// string.Format fills {0}. Here it is one friend id; in ReferredFriendsQuery it is a
		/// comma-joined id list, so ids a and b give /?ids=a,b&amp;fields=...
		/// </summary>
		const string FriendsHQQuery = "/{0}?fields=id,picture.width(128).height(128)";
		const string InvitableFriendsQuery = "/me/invitable_friends?fields=picture.width(64).height(64),id,first_name,last_name";
		const string ReferredFriendsQuery = "/?ids={0}&fields=first_name,last_name,id,picture.width(64).height(64)";
		const int QueryNumberToRemove = 26;

		/// <summary>
		/// Friends of the signed-in user, keyed by HashFacebookID of their id. The field stays null
		/// until the first friends response creates it through the ref parameter of
		/// FriendsListCallback.
		/// </summary>
		Dictionary<string, UserDetail> mFriendList;
		public Dictionary<string, UserDetail> FriendList { get { return mFriendList; } set { mFriendList = value; } }

		Dictionary<string, UserDetail> mInvitableFriendList;
		public Dictionary<string, UserDetail> InvitableFriendList { get { return mInvitableFriendList; } set { mInvitableFriendList = value; } }

		Dictionary<string, UserDetail> mReferredFriendList; 
		public Dictionary<string, UserDetail> ReferredFriendList { get { return mReferredFriendList; } set { mReferredFriendList = value; } }

		UserDetail mMyUser;
		public UserDetail MyUser { get { return mMyUser; } set { mMyUser = value;} }
		
		/// <summary>
		/// Set in the first deferred init step, so the init callback and the automatic fetches run
		/// at most once per instance. A later Init call never invokes its own initCallback.
		/// </summary>
		bool mHasInitOnce;

        /// <summary>
        /// Starts as a NullCache; callers may assign another cache through ProfileImageCache.
        /// </summary>
        AbstractCache<ImageLoaderElement> mProfileImagesCache = new NullCache<ImageLoaderElement>();
        public AbstractCache<ImageLoaderElement> ProfileImageCache { get { return mProfileImagesCache; } set { mProfileImagesCache = value; } }

		public bool IsLoggedIn()
		{
			// True only after both an SDK login and a successful FetchUserDetail, because MyUser
			// is assigned only in UserDetailCallback. A fresh Login alone leaves this false.
			return FB.IsLoggedIn && MyUser != null;
		}

		public void Awake()
        {
        }

		public void Init(Action initCallback)
        {
		// The coroutine is started from the SDK's init callback, so Init returns before
		// initCallback runs.
		FB.Init(() => { StartCoroutine(RetardedInit(initCallback)); });
        }

		IEnumerator RetardedInit(Action initCallback)
		{
			// Yields once, so the remaining work runs in a later coroutine step rather than inside
			// the FB.Init callback.
			yield return new UnityEngine.WaitForSeconds(0);
			
			if (!mHasInitOnce)
	        {
	            mHasInitOnce = true;
	            initCallback();
				// Both fetches pass empty callbacks, so their only effect is filling mFriendList
				// and mMyUser. FetchUserDetail itself returns early when nobody is logged in.
				if (FB.IsLoggedIn)
	            {
					FetchAllFriends(a => { return; });
	            }

				FetchUserDetail(a => { return; });
	        }

		}

		public void Login(Action<SocialResult> loginCallback)
        {
		    List<string> perms = new List<string>();
		    perms.Add("public_profile");
		    perms.Add("user_friends");
			perms.Add("user_birthday");
			// Asks only for read permissions; LoginIfNeeded requests publish_actions later, on
			// demand.
			FB.LogInWithReadPermissions(perms, (ILoginResult result) => { LoginCallback(result, loginCallback); });
        }

        /// <summary>
        /// Copies the error and raw response into a SocialResult. It does not fetch the profile, so
        /// MyUser is left unchanged.
        /// </summary>
        void LoginCallback(ILoginResult result, Action<SocialResult> callback)
        {
            SocialResult socialResult = new SocialResult();
            socialResult.Error = result.Error;
            socialResult.Text = result.RawResult;
            if(callback != null)
            {
            callback(socialResult);
            }
        }

		public void Logout()
        {
		    FB.LogOut();
        }

		public string GetUserId()
        {
		    // Reads the id from the SDK's current token. When not logged in it logs a warning and
		    // returns an empty string.
		    if(FB.IsLoggedIn)
		    {
		        AccessToken token = AccessToken.CurrentAccessToken;
		        return token.UserId;
		    }
		
		    UnityEngine.Debug.LogWarning("User not Logged in.");
		    return string.Empty;
        }

		public void FetchUserDetail(Action<SocialResult> userDetailCallback)
	    {
		    // Without a login the callback is never invoked.
		    if (!FB.IsLoggedIn)
		    {
			    UnityEngine.Debug.LogWarning("No user logged!");
			    return;
		    }
	
		    FB.API(MeQuery, HttpMethod.GET, (IGraphResult result) => { UserDetailCallback(result, userDetailCallback); });
	    }
	
	
		/// <summary>
		/// Returns false when the current token already holds publish_actions, meaning the caller
		/// may proceed. Otherwise it starts a publish login and returns true so the caller stops.
		/// The callback, which re-enters the caller, runs only if that login succeeds with the
		/// permission granted; on refusal or error the caller's own callback never fires. Requires
		/// a current access token.
		/// </summary>
		bool LoginIfNeeded(Action callback)
        {
		    if (!AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                List<string> perms = new List<string>();
                perms.Add("publish_actions");
		        FB.LogInWithPublishPermissions(perms, 
		                                       (ILoginResult result) => { 
												   	if (string.IsNullOrEmpty(result.Error) && result.AccessToken != null && result.AccessToken.Permissions.Contains("publish_actions")) callback(); 
												   });
		        return true;
		    }
		
		    return false;
        }

		public void Feed(FeedData data, Action<SocialResult> feedCallback)
		{
		    // On the retry, LoginIfNeeded returns false because the token now holds
		    // publish_actions, so the share goes ahead.
		    if (LoginIfNeeded(() => { Feed(data, feedCallback); })) { return;  }
		    
			string caption = data.LinkDescription;
		    // Link and Picture must be absolute URIs, because new Uri throws UriFormatException on
		    // FeedData's empty defaults. Empty strings fill the unused share parameters.
		    FB.FeedShare(data.Recipient, new Uri(data.Link), data.LinkName, 
		                    string.Empty, caption, new Uri(data.Picture), string.Empty, 
		                    (IShareResult result) => { FeedCallback(result, feedCallback); });
        }

		public void FrictionlessFeed(FeedData data, string message, Action<SocialResult> feedCallback)
		{
		    if (LoginIfNeeded(() => { FrictionlessFeed(data, message, feedCallback); })) { return;  }
		
		    // Posts straight to the Graph API without a share dialog, passing the current token
		    // explicitly along with the post fields.
		    Dictionary<string, string> feedParams = new Dictionary<string, string>();
		    feedParams.Add("access_token", AccessToken.CurrentAccessToken.TokenString);
		    feedParams.Add("message", message);
		    feedParams.Add("name", data.LinkName);
		    feedParams.Add("link", data.Link);
		    feedParams.Add("picture", data.Picture);
		    feedParams.Add("description", data.LinkDescription);
		
		    FB.API("me/feed", HttpMethod.POST, (IGraphResult result) => { FeedCallback(result, feedCallback); }, feedParams);
        }

	    public void PostAsComment(string targetPost, string message, Action<SocialResult> feedCallback)
	    {
		    if (LoginIfNeeded(() => { PostAsComment(targetPost, message, feedCallback); })) { return;  }
		
		    Dictionary<string, string> feedParams = new Dictionary<string, string>();
		    feedParams.Add("access_token", AccessToken.CurrentAccessToken.TokenString);
		    feedParams.Add("message", message);
		    
		    // The path is the given object id followed by /comments, so an id p posts to
		    // p/comments.
		    FB.API(targetPost + "/comments", HttpMethod.POST, (IGraphResult result) => { FeedCallback(result, feedCallback); }, feedParams);
        }

		/// <summary>
		/// Shared by Feed, FrictionlessFeed and PostAsComment. Only Error and Text are set, and a
		/// null callback is ignored.
		/// </summary>
		void FeedCallback(IResult result, Action<SocialResult> feedCallback)
		{
		    SocialResult feedResult = new SocialResult();
		    feedResult.Error = result.Error;
		    feedResult.Text = result.RawResult;
		    
		    if(feedCallback != null)
		    {
			    feedCallback(feedResult);
			}
        }

		void UserDetailCallback(IResult result, Action<SocialResult> userDetailCallback)
		{
		    // On error the message is logged and the callback is not invoked, so MyUser stays
		    // unchanged.
		    if (!string.IsNullOrEmpty(result.Error)) 
			{
                FacebookUtil.LogError(result.Error);
			   	return;
		    }
		    
		    SocialResult socialResult = new SocialResult();
            socialResult.UserDetail = FacebookUtil.DeserializeJSONProfile(result.RawResult);
		    // The parsed profile is linked back to this instance and becomes MyUser before the
		    // callback runs.
		    socialResult.UserDetail.mNetworkImpl = this;

			mMyUser = socialResult.UserDetail;
	
		    if (userDetailCallback != null) userDetailCallback(socialResult);
        }

		void OnHideUnity(bool isGameShown)
		{
            TaldavexSingleton.Context.Logger.Debug("IsGameShow=" + isGameShown);
		}

		public List<UserDetail> GetPlayers()
		{
            var players = new List<UserDetail>();
			// Builds between 10 and 129 users, since Random.Range with ints excludes the upper
			// bound. Ids run from "0" to "n-1" with names Player-0, Player-1 and so on; no network
			// call is made.
			for(int i =  UnityEngine.Random.Range(10, 130), j=0; j < i; j++) players.Add(new UserDetail(j.ToString(), "Player-"+j, string.Empty, string.Empty, string.Empty, string.Empty, false, SocialNetwork.Facebook));
			return players;
		}

		public List<UserDetail> GetNonPlayers()
		{
            var players = new List<UserDetail>();
			// Works like GetPlayers but with NonPlayer- names; each call draws a new random count.
			for(int i =  UnityEngine.Random.Range(10, 130), j=0; j < i; j++) players.Add(new UserDetail(j.ToString(), "NonPlayer-"+j, string.Empty, string.Empty, string.Empty, string.Empty, false, SocialNetwork.Facebook));
			return players;
		}

		public void FetchAllFriends(Action<SocialResult> friendsListCallback)
		{
			// mFriendList is passed by ref so the callback can create the field's dictionary when
			// it is still null.
			FB.API(FriendsQuery, HttpMethod.GET, (IGraphResult result) => { FriendsListCallback(result, ref mFriendList, friendsListCallback); });
        }

		public void FetchTargetFriendsHQImage(string friendID, Action<SocialResult> friendsListCallback)
		{		 
			// The fetched user comes back only through the callback; mFriendList may be created
			// here but gains no entries.
			FB.API(string.Format(FriendsHQQuery, friendID), HttpMethod.GET, (IGraphResult result) => { OnFriendHQImageCallback(result, ref mFriendList, friendsListCallback); });
        }

		public void FetchInvitableFriends(Action<SocialResult> friendsListCallback)
		{   
			FB.API(InvitableFriendsQuery, HttpMethod.GET, (IGraphResult result) => { FriendsListCallback(result, ref mInvitableFriendList, friendsListCallback); });
        }

		public void FetchReferredFriends(List<string> friendsIds, Action<Dictionary<string, UserDetail>> friendsListCallback)
	    {    
		    // Ids ["a","b"] produce /?ids=a,b&fields=...; an empty list produces /?ids=&fields=...
		    string joinedIndicatives = string.Join(",", friendsIds.ToArray());
			FB.API(string.Format(ReferredFriendsQuery, joinedIndicatives), HttpMethod.GET, (IGraphResult result) => { OnReferredFriendCallback(result, ref mReferredFriendList, friendsListCallback); });
        }

		/// <summary>
		/// Creates the target dictionary on first use. An error is reported at once with only Error
		/// set; otherwise the response goes to the FriendsListIterativeCallback coroutine. The
		/// callback must not be null on the error path.
		/// </summary>
		void FriendsListCallback(IResult result, ref Dictionary<string, UserDetail> friendListToFill, Action<SocialResult> friendsListCallback)
		{
		    if (friendListToFill == null) friendListToFill = new Dictionary<string, UserDetail>();

		    if (!string.IsNullOrEmpty(result.Error)) 
			{
		        SocialResult socialResult = new SocialResult();
		        socialResult.Error = result.Error;
			   	friendsListCallback(socialResult);
			   	return;
		    }
            
            StartCoroutine(FriendsListIterativeCallback(result, friendListToFill, friendsListCallback));
        }

		/// <summary>
		/// Parses each entry of a JSON list section into a UserDetail and adds it under its hashed
		/// id. Ids already present are skipped, so the first entry wins. Only newly added users are
		/// returned: a section with ids x, y, x, read into a dictionary already holding y, yields
		/// just x. section.Value must be a List&lt;object&gt;.
		/// </summary>
		Dictionary<string, UserDetail> FillListWithFriendsFromQuery(KeyValuePair<string, object> section, Dictionary<string, UserDetail> friendListToFill)
		{
		    Dictionary<string, UserDetail> returns = new Dictionary<string, UserDetail>();
			foreach (object friend in (section.Value as List<object>))
			{
		        SocialResult result = new SocialResult();
                result.UserDetail = FacebookUtil.ExtractJSONProfile(friend as Dictionary<string, object>);
		        result.UserDetail.mNetworkImpl = this;
		       
		        string hashedUID = FacebookUtil.HashFacebookID(result.UserDetail.UserId);
				if (!friendListToFill.ContainsKey(hashedUID))
				{
					friendListToFill.Add(hashedUID, result.UserDetail);
		            returns.Add(hashedUID, result.UserDetail);
				}
			}
            
            return returns;
        }

		void OnFriendHQImageCallback(IResult result, ref Dictionary<string, UserDetail> friendListToFill, Action<SocialResult>friendsListCallback)
		{
		    SocialResult socialResult = new SocialResult();
		
		    if (friendListToFill == null) friendListToFill = new Dictionary<string, UserDetail>();

		    if (!string.IsNullOrEmpty(result.Error)) {
		        socialResult.Error = result.Error;
			   	friendsListCallback(socialResult);
			   	return;
		    }
		    
		    // The response is a single user object holding only id and picture, so the returned
		    // UserDetail has UserId and PictureUrl but no names.
		    Dictionary<string, object> userDict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		    socialResult.UserDetail = FacebookUtil.ExtractJSONProfile(userDict);
		    socialResult.UserDetail.mNetworkImpl = this;
		    friendsListCallback(socialResult);
        }

		void OnReferredFriendCallback(IResult result, ref Dictionary<string, UserDetail> friendListToFill, Action<Dictionary<string, UserDetail>> friendsListCallback)
		{
		    if (friendListToFill == null) friendListToFill = new Dictionary<string, UserDetail>();

		    // On error only a log entry is written; the callback is not invoked.
		    if (!string.IsNullOrEmpty(result.Error))
		    {
		        UnityEngine.Debug.LogError(result.Error);
		        return;
		    }
		
		    // An ids query answers with an object keyed by each requested id, so each value is one
		    // profile.
		    Dictionary<string, object> referredFriendsDict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		    foreach (KeyValuePair<string, object> friend in referredFriendsDict)
		    {
		        SocialResult socialResult = new SocialResult();
		        socialResult.UserDetail = FacebookUtil.ExtractJSONProfile(friend.Value as Dictionary<string, object>);
		        socialResult.UserDetail.mNetworkImpl = this;

		        string hashedUID = FacebookUtil.HashFacebookID(socialResult.UserDetail.UserId);
				if (!friendListToFill.ContainsKey(hashedUID))
				{
					friendListToFill.Add(hashedUID, socialResult.UserDetail);
		        }
		    }
		
			// Passes the whole referred list, including users added by earlier calls, not only
			// this response.
			friendsListCallback(friendListToFill);
        }

		public void InviteFriends(InviteData data, Action<SocialResult> inviteCallback)
		{
		    // Message, recipients and title go straight to FB.AppRequest; no filters, exclusions
		    // or data are sent.
		    FB.AppRequest(data.Message, data.Recipients, null, null, null, string.Empty, data.Title, (IAppRequestResult result) => { InviteFriendCallback(result, inviteCallback); });
        }

		void InviteFriendCallback(IAppRequestResult result, Action<SocialResult> inviteCallback)
		{
		    SocialResult socialResult = new SocialResult();
		    socialResult.Text = result.RawResult;
		    socialResult.Error = result.Error;
		    inviteCallback(socialResult);
        }

		/// <summary>
		/// Wraps a user in a SocialResult and reports it, doing nothing when the callback is null.
		/// </summary>
		void UserPictureLoadedCallback(UserDetail user, Action<SocialResult> userDetailCallback)
		{
			if (userDetailCallback != null)
		    {
			    SocialResult socialResult = new SocialResult();
			    socialResult.UserDetail = user;
	
				userDetailCallback(socialResult);
			}
        }
	}
}
