/*
 * Routes social-network calls from game code to per-network implementation components through
 * static methods on a persistent singleton controller. At Start the controller creates a child
 * GameObject holding a FacebookImpl or GooglePlayGamesImpl component for each enabled flag, and
 * registers it in a dictionary keyed by SocialNetwork. Each static method then looks the network
 * up in that dictionary and forwards the call, doing nothing, or returning null or false, when the
 * network was not registered. Share-type calls wrap the caller's callback so that the static
 * ManageShareResult event fires after it. SocialResult carries the outcome passed to those
 * callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CoreEngine;
using CoreEngine.BundleManager;
using CoreEngine.Loader;
using CoreEngine.UI;
namespace CoreEngine.Social
{
    public class SocialController : PersistentSceneSingleton<SocialController>
    {
        /// <summary>
        /// Inspector flags read once in Start; changing them afterwards does not add or remove an
        /// implementation.
        /// </summary>
        public bool m_IsFacebookEnabled = false;
        public bool m_IsGooglePlayEnabled = false;
        public bool m_IsGameCenterEnabled = false;

        // listeners.
        public static event Action<SocialNetwork> ManageShareResult = delegate {};
        /// <summary>
        /// Registry filled in Start, holding at most one implementation per network because the
        /// indexer assignment replaces any earlier entry; a network missing from it makes the
        /// forwarding methods below return early.
        /// </summary>
        private Dictionary<SocialNetwork, ISocialNetwork> mSocialNetwork = new Dictionary<SocialNetwork, ISocialNetwork>();

        void OnGUI()
        {
            
        }

        /// <summary>
        /// Registration happens here, so static calls made before Unity runs this Start find an
        /// empty registry and do nothing. Only Facebook and Google Play Games are registered by
        /// this method.
        /// </summary>
        public void Start()
        {
            if(m_IsFacebookEnabled)
            {
                mSocialNetwork[SocialNetwork.Facebook] = CreateFacebookImpl();
            }
            if(m_IsGooglePlayEnabled)
            {
                mSocialNetwork[SocialNetwork.GooglePlayGames] = CreateGooglePlayGamesImpl();
            }
        }

        /// <summary>
        /// Builds a dedicated child GameObject named FacebookImpl under the controller and returns
        /// the component added to it; parenting ties that object's lifetime to the controller's.
        /// </summary>
        public ISocialNetwork CreateFacebookImpl()
        {
            // instantiate the manager
            GameObject managerGameObject = new GameObject ();
            DontDestroyOnLoad ( managerGameObject );
            managerGameObject.transform.parent = gameObject.transform;
            managerGameObject.name = "FacebookImpl";
            
            // create the manager instance.  If this component is on the same object
            // as this script you can just use AddComponent albeit lazily deprecated
            return managerGameObject.AddComponent<FacebookImpl>();
        }

        /// <summary>
        /// Same steps as CreateFacebookImpl, with a GooglePlayGamesImpl component on an object
        /// named GooglePlayGamesImpl.
        /// </summary>
        public ISocialNetwork CreateGooglePlayGamesImpl()
        {
            // instantiate the manager
            GameObject managerGameObject = new GameObject ();
            DontDestroyOnLoad ( managerGameObject );
            managerGameObject.transform.parent = gameObject.transform;
            managerGameObject.name = "GooglePlayGamesImpl";
            
            // create the manager instance.  If this component is on the same object
            // as this script you can just use AddComponent albeit lazily deprecated
            return managerGameObject.AddComponent<GooglePlayGamesImpl>();
        }

        public static bool HasInstance()
        {
            // This is done because since it's persistent it can be deleted on load of main menu.
            return SceneSingleton<SocialController>.Instance != null;
        }
        /// <summary>
        /// Init and the forwarding methods after it share one pattern: look up the network, return
        /// early if absent, otherwise hand the arguments and callback to the implementation. On an
        /// early return the callback is never invoked.
        /// </summary>
        public static void Init(SocialNetwork network, Action initCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].Init(initCallback);
        }

        public static void Login(SocialNetwork network, Action<SocialResult> loginCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].Login(loginCallback);
        }

        public static void Logout(SocialNetwork network)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].Logout();
        }

        /// <summary>
        /// Unlike most methods here it also checks for a missing controller, so after the
        /// persistent instance is gone it returns false.
        /// </summary>
        public static bool IsLoggedIn(SocialNetwork network)
        {
            if(SceneSingleton<SocialController>.Instance == null || 
                !SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return false;

            return SceneSingleton<SocialController>.Instance.mSocialNetwork[network].IsLoggedIn();
        }

        public static string GetUserId(SocialNetwork network)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return null;

            return SceneSingleton<SocialController>.Instance.mSocialNetwork[network].GetUserId();
        }

        public static void FetchUserDetail(SocialNetwork network, Action<SocialResult> userDetailCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].FetchUserDetail(userDetailCallback);
        }

        /// <summary>
        /// Reads MyUser as the implementation currently holds it; no request is made here.
        /// </summary>
        public static UserDetail GetUserDetail(SocialNetwork network)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return null;

            return SceneSingleton<SocialController>.Instance.mSocialNetwork[network].MyUser;
        }

        /// <summary>
        /// Wraps feedCallback so the caller sees the result first, and then ManageShareResult
        /// subscribers are told which network shared. The event is raised whatever the result
        /// holds, including an error.
        /// </summary>
        public static void Feed(SocialNetwork network, FeedData data, Action<SocialResult> feedCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            Action<SocialResult> callback = delegate(SocialResult result) {
                feedCallback(result);
                // Invoking with no subscribers does not throw, because the event field starts with
                // an empty delegate.
                ManageShareResult(network);
            };
            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].Feed(data, callback);
        }

        /// <summary>
        /// Same wrapping as Feed, but feedCallback may be null, its default, and then only the
        /// event is raised; message defaults to an empty string.
        /// </summary>
        public static void FrictionlessFeed(SocialNetwork network, FeedData data, string message = "", Action<SocialResult> feedCallback = null)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            Action<SocialResult> callback = delegate(SocialResult result) {
                if(feedCallback != null){
                    feedCallback(result);
                }
                ManageShareResult(network);
            };
            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].FrictionlessFeed(data, message, callback);
        }

        /// <summary>
        /// Replies to targetPost instead of posting to the feed, with the same callback-then-event
        /// wrapping as Feed.
        /// </summary>
        public static void PostAsComment(SocialNetwork network, string targetPost, string message, Action<SocialResult> feedCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            Action<SocialResult> callback = delegate(SocialResult result) {
                feedCallback(result);
                ManageShareResult(network);
            };
            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].PostAsComment(targetPost, message, callback);
        }

        /// <summary>
        /// Always uses the Facebook implementation and skips the registry check, so Facebook must
        /// be enabled and Start must have run; otherwise the Dictionary indexer throws
        /// KeyNotFoundException. GetNonPlayers has the same precondition.
        /// </summary>
        public static List<UserDetail> GetPlayers()
        {
            return SceneSingleton<SocialController>.Instance.mSocialNetwork[SocialNetwork.Facebook].GetPlayers();
        }

        public static List<UserDetail> GetNonPlayers()
        {
            return SceneSingleton<SocialController>.Instance.mSocialNetwork[SocialNetwork.Facebook].GetNonPlayers();
        }

        public static void FetchAllFriends(SocialNetwork network, Action<SocialResult> friendsListCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].FetchAllFriends(friendsListCallback);
        }

        public static void FetchTargetFriendHQImage(SocialNetwork network, string friendID, Action<SocialResult> friendsListCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].FetchTargetFriendsHQImage(friendID, friendsListCallback);
        }

        /// <summary>
        /// Returns FriendList as the implementation currently holds it; unlike FetchAllFriends, no
        /// request is issued here.
        /// </summary>
        public static Dictionary<string,UserDetail> GetAllFriends(SocialNetwork network)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return null;

            return SceneSingleton<SocialController>.Instance.mSocialNetwork[network].FriendList;
        }

        public static void FetchInvitableFriends(SocialNetwork network, Action<SocialResult> friendsListCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].FetchInvitableFriends(friendsListCallback);
        }

        /// <summary>
        /// Guards with HasInstance as well as the registry, so a call after the controller is gone
        /// returns without invoking the callback.
        /// </summary>
        public static void FetchReferredFriends(SocialNetwork network, List<string> friendsIds, Action<Dictionary<string, UserDetail>> referredFriendsListCallback)
        {
            if(!HasInstance() || !SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].FetchReferredFriends(friendsIds, referredFriendsListCallback);
        }

        public static Dictionary<string,UserDetail> GetReferredFriends(SocialNetwork network)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return null;

            return SceneSingleton<SocialController>.Instance.mSocialNetwork[network].ReferredFriendList;
        }

        public static Dictionary<string,UserDetail> GetInvitableFriends(SocialNetwork network)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return null;

            return SceneSingleton<SocialController>.Instance.mSocialNetwork[network].InvitableFriendList;
        }

        public static void InviteFriends(SocialNetwork network, InviteData data, Action<SocialResult> inviteCallback)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].InviteFriends(data, inviteCallback);
        }

        /// <summary>
        /// When the controller or network is missing it returns a NullCache rather than null, so
        /// callers need no null check for those cases.
        /// </summary>
        public static AbstractCache<ImageLoaderElement> GetProfileImagesCache(SocialNetwork network)
        {
            if(!HasInstance() || !SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return new NullCache<ImageLoaderElement>(); ;

            return SceneSingleton<SocialController>.Instance.mSocialNetwork[network].ProfileImageCache;
        }

        /// <summary>
        /// Replaces the cache on the implementation itself, so every UserDetail bound to that
        /// implementation sees the new one.
        /// </summary>
        public static void SetProfileImageCache(SocialNetwork network, AbstractCache<ImageLoaderElement> cache)
        {
            if(!SceneSingleton<SocialController>.Instance.mSocialNetwork.ContainsKey(network)) return;

            SceneSingleton<SocialController>.Instance.mSocialNetwork[network].ProfileImageCache = cache;
        }
    }

    /// <summary>
    /// Outcome handed to the callbacks above; all three properties start null, and this class sets
    /// none of them.
    /// </summary>
    public class SocialResult
    {
        public SocialResult(){}
        public string Error{get; set;}
        public string Text{get; set;}
        public UserDetail UserDetail{get; set;}
    }
}
