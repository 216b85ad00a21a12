/*
 * Adapts a Google Play connection plugin to the game's social network interface. Awake subscribes
 * to the plugin's "player_connected" event, and Login queues a callback and asks the plugin to
 * connect. When the event fires, OnPlayerConnected records a first-connection flag in PlayerPrefs,
 * builds MyUser from the plugin's player, hands that result to every queued callback, clears the
 * queue and loads achievements. While enabled, the component also adds a cheat-menu toggle for
 * connecting and disconnecting. Friend, feed and invite operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using CoreEngine.Loader;
using UnityEngine;

namespace CoreEngine.Social
{
#pragma warning disable 618 //Social
	public class GooglePlayGamesImpl : MonoBehaviour, ISocialNetwork
	{
		/// <summary>
		/// Set to 1 in PlayerPrefs the first time a player connects; this class never resets it.
		/// </summary>
		public const string PlayerConnectedPrefKey = "HasAcceptedGooglePlayGames";

		#region ISocialNetwork
		public Dictionary<string, UserDetail> FriendList { get; set; }
		public Dictionary<string, UserDetail> InvitableFriendList { get; set; }
		public Dictionary<string, UserDetail> ReferredFriendList { get; set; }
		public AbstractCache<ImageLoaderElement> ProfileImageCache
		{
			get { return mProfileImagesCache; }
			set { mProfileImagesCache = value; }
		}
		public UserDetail MyUser { get; set; }

		private AbstractCache<ImageLoaderElement> mProfileImagesCache = new NullCache<ImageLoaderElement>();
		#endregion

		/// <summary>
		/// Starts as a no-op so OnPlayerConnected can invoke it even when no login is pending.
		/// </summary>
		private Action<SocialResult> mLoginCallback = a => { };

		public bool IsLoggedIn()
		{
			return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
		}

		private void Awake()
		{
			GooglePlayConnection.instance.addEventListener("player_connected", OnPlayerConnected);
		}

		private void OnDestroy()
		{
			// Unsubscribes only while the connection singleton still exists.
			if(!GooglePlayConnection.IsDestroyed)
				GooglePlayConnection.instance.removeEventListener("player_connected", OnPlayerConnected);
		}

		public void OnEnable()
		{
			// The toggle shows the live connection state; switching it off clears the default
			// account instead of calling Logout.
			CheatMenu.AddToggle("connectGP", "Google Play Games Connected", KeyCode.None, 
				() =>
				{
					return IsLoggedIn();
				},
				(bool value) =>
				{
					if(value)
					{
						Login(a =>
						{});
					}
					else
					{
						GooglePlusAPI.instance.ClearDefaultAccount();
					}
					CheatMenu.Close();
				});
		}

		public void OnDisable()
		{
			CheatMenu.RemoveItem("connectGP");
		}

		public void Init(Action initCallback)
		{
			initCallback();
		}

		public void Login(Action<SocialResult> loginCallback)
		{
			// Callbacks are combined, so several Login calls made before the event fires each
			// receive the same result.
			mLoginCallback += loginCallback;
			GooglePlayConnection.instance.connect();
		}

		public void Logout()
		{
			GooglePlayConnection.instance.disconnect();
		}

		private void OnPlayerConnected()
		{
			if (PlayerPrefs.GetInt(PlayerConnectedPrefKey, 0) == 0)
			{
				PlayerPrefs.SetInt(PlayerConnectedPrefKey, 1);
				PlayerPrefs.Save();
			}

			var result = new SocialResult();
			MyUser = CreateUserDetail(GooglePlayManager.instance.player);
			result.UserDetail = MyUser;

			mLoginCallback(result);
			// Reset after invoking so each queued callback runs once; later connection events
			// reach only newer callbacks.
			mLoginCallback = a => { };

			//load achievements after login
			GooglePlayManager.instance.LoadAchievements();
		}

		private UserDetail CreateUserDetail(GooglePlayerTemplate player)
		{
			var userDetail = new UserDetail();
			userDetail.UserId = player.playerId;
			userDetail.FirstName = player.name;
			// Marked as a silhouette only when the player has neither image.
			userDetail.IsSilhouhette = !player.hasIconImage && !player.hasHiResImage;

			// The hi-res image wins over the icon; with neither, PictureUrl stays unset.
			if (player.hasHiResImage)
			{
				userDetail.PictureUrl = player.hiResImageUrl;
			}
			else if (player.hasIconImage)
			{
				userDetail.PictureUrl = player.iconImageUrl;
			}

			userDetail.mNetworkImpl = this;
			userDetail.Network = SocialNetwork.GooglePlayGames;

			return userDetail;
		}

		public string GetUserId()
		{
			// After Logout, MyUser is still set but the state is no longer connected, so this
			// returns an empty string.
			if (MyUser != null && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			{
				return MyUser.UserId;
			}
			return string.Empty;
		}

		public void FetchUserDetail(Action<SocialResult> loginCallback)
		{
			// This and the remaining members are unsupported on this network and always throw.
			throw new NotSupportedException();
		}

		public void Feed(FeedData data, Action<SocialResult> feedCallback)
		{
			throw new NotSupportedException();
		}

		public void FrictionlessFeed(FeedData data, string message, Action<SocialResult> feedCallback)
		{
			throw new NotSupportedException();
		}

		public void PostAsComment(string targetPost, string message, Action<SocialResult> feedCallback)
		{
			throw new NotSupportedException();
		}

		public List<UserDetail> GetPlayers()
		{
			throw new NotSupportedException();
		}

		public List<UserDetail> GetNonPlayers()
		{
			throw new NotSupportedException();
		}

		public void FetchAllFriends(Action<SocialResult> friendsListCallback)
		{
			throw new NotSupportedException();
		}

		public void FetchTargetFriendsHQImage(string friendID, Action<SocialResult> friendsListCallback)
		{
			throw new NotSupportedException();
		}
		
		public void FetchInvitableFriends(Action<SocialResult> friendsListCallback)
		{
			throw new NotSupportedException();
		}

		public void FetchReferredFriends(List<string> friendsIds, Action<Dictionary<string, UserDetail>> friendsListCallback)
		{
			throw new NotSupportedException();
		}

		public void InviteFriends(InviteData data, Action<SocialResult> inviteCallback)
		{
			throw new NotSupportedException();
		}
	}
#pragma warning restore 618
}
