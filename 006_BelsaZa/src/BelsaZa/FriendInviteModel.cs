/*
 * Builds the friend list for the invite and gift screen and carries out the chosen action. For
 * Invite, Initialize fills the list with Facebook invitable friends; for SendGift it uses saved
 * friends past the gift cooldown. It then sorts the list by name and raises OnFriendsListReceived
 * right away. SendEnergy stamps each eligible friend's gift time and sends a DailyGiftToFriend
 * notification; once that resolves, it saves and reports the friends still on cooldown. SendInvite
 * sends Facebook invites in batches of 50, chaining each batch through SendInviteCallback until
 * all are sent, the user cancels or a request fails.
 */
using System;
using System.Collections.Generic;

using Taldavex;
using Taldavex.Promise;
using SaveData;
using UserAccounts;
using CoreEngine;
using CoreEngine.Social;

using UnityEngine;
using MiniJSON;

namespace BelsaZa
{
    /// <summary>
    /// Orders users by first name, then by last name when the first names match.
    /// </summary>
    internal class FriendListComparer : IComparer<UserDetail>
    {
        #region IComparer implementation

        public int Compare(UserDetail user1, UserDetail user2)
        {
            var result = 1;

            if (user1 != null && user2 == null)
            {
                result = 0;
            }
            else if (user1 == null && user2 != null)
            {
                result = 0;
            }
            else if (user1 != null && user2 != null)
            {
                if (user1.FirstName.Equals(user2.FirstName))
                {
                    result = user1.LastName.CompareTo(user2.LastName);
                }
                else
                {
                    result = user1.FirstName.CompareTo(user2.FirstName);
                }
            }

            return result;
        }

        #endregion
    }

    public sealed class FriendInviteModel : IDisposable, IGUIModel, IFriendInviteModel
    {
        /// <summary>
        /// Largest number of user IDs sent in one invite request.
        /// </summary>
        private const int MaxUserPerBatch = 50;

        /// <summary>
        /// Facebook error code treated as the user cancelling; any other error_code counts as a
        /// failure.
        /// </summary>
        private const int CancelledErrorCode = 4201;

        /// <summary>
        /// The last list built by Initialize, which is also what OnFriendsListReceived receives.
        /// </summary>
        private List<UserDetail> FriendsList = null;

        /// <summary>
        /// Users still to invite in the current SendInvite run; the front batch is removed after
        /// each successful request.
        /// </summary>
        private List<UserDetail> mUserToInvite = new List<UserDetail>();

        private List<UserDetail> mUserInvited = new List<UserDetail>();

        /// <summary>
        /// Users in the request now pending; this can be the same object as mUserToInvite once 50
        /// or fewer remain.
        /// </summary>
        private List<UserDetail> mUserBatch = new List<UserDetail>();

        private FriendInviteType mType;

        /// <summary>
        /// Starts as an empty handler so the event can be raised without a null check.
        /// </summary>
        private Action<List<UserDetail>> mOnFriendsListReceived = (a) => { };
        public event Action<List<UserDetail>> OnFriendsListReceived
        {
            add { mOnFriendsListReceived += value; }
            remove { mOnFriendsListReceived -= value; }
        }

        private Action<List<UserDetail>> mOnInviteFinished = (a) => { };
        public event Action<List<UserDetail>> OnInviteFinished
        {
            add { mOnInviteFinished += value; }
            remove { mOnInviteFinished -= value; }
        }

        private FeedData mFeedData = new FeedData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null);

        public FriendInviteModel(FriendInviteType type = FriendInviteType.Invite)
        {
            mType = type;
            FeedDataConfig GetConfig = SwrveConfig.Get<FeedDataConfig>();
            if (GetConfig != null)
            {
                // Invite and SendGift read different feed entries; invites use only the LinkName
                // and LinkDescription fields.
                string feedID = mType == FriendInviteType.Invite ? "FeedData_FriendInvite" : "FeedData_FriendSendGift";
                FeedDataConfig.FeedData feedData = GetConfig.GetInstance(feedID) as FeedDataConfig.FeedData;
                this.mFeedData = new FeedData(string.Empty,
                        feedData.Link,
                        feedData.LinkName,
                        feedData.LinkDescription,
                        feedData.Picture,
                        null);
            }
        }

        public FriendInviteType Type { get { return this.mType; } }

        public bool IsCoolDownPassed(long time)
        {
            // The comparison is strictly greater. With a SendFrequency of 24, a gift sent 25 hours
            // ago passes and one sent exactly 24 hours ago does not. A stored 0 means year 1, so
            // it passes.
            return (DateTime.Now - new DateTime(time)).TotalHours > SwrveConfig.Get<FriendsGiftConfig>().SendFrequency;
        }

        /// <summary>
        /// With invert false, this keeps users whose cooldown has passed; with invert true, it
        /// keeps only those still cooling down. Friend data is looked up by the hashed Facebook ID.
        /// </summary>
        public List<UserDetail> FilterOutCooldowns(List<UserDetail> userList, bool invert = false)
        {
            List<UserDetail> filteredList = new List<UserDetail>();

            foreach (UserDetail userDetails in userList)
            {
                FriendData data = TaldavexSingleton.Context.CurrentUser.Get().GetFriendData(FacebookUtil.HashFacebookID(userDetails.UserId));
                bool passed = IsCoolDownPassed(data.LastDayGiftSent.Get());
                if(!passed && invert)
                {
                    filteredList.Add(userDetails);
                }
                else if(passed && !invert)
                {
                    filteredList.Add(userDetails);
                }
            }

            return filteredList;
        }

        public int GiftCountAvailable
        {
            get
            {
                int result = 0;

                List<UserDetail> users = this.GetSendGiftUsers();
        
                users = this.FilterOutCooldowns(users);

                foreach(UserDetail user in users)
                {
                    FriendData data = TaldavexSingleton.Context.CurrentUser.Get().GetFriendData(FacebookUtil.HashFacebookID(user.UserId));
                    if(IsCoolDownPassed(data.LastDayGiftSent.Get()))
                    {
                        ++result;
                    }
                }

                return result;
            }
        }

        public void Dispose()
        {
            // Drops all subscribers so the model no longer holds the presenter's or view's
            // handlers.
            this.mOnFriendsListReceived = null;
            this.mOnInviteFinished = null;
        }

        /// <summary>
        /// Raises OnFriendsListReceived synchronously, so subscribers must be attached before this
        /// call.
        /// </summary>
        public void Initialize()
        {
            switch (this.mType)
            {
                case FriendInviteType.Invite:
                    {
                        this.InitAsInvite();
                        break;
                    }
                case FriendInviteType.SendGift:
                    {
                        this.InitAsSendGift();
                        break;
                    }
            }
        }

        private void InitAsInvite()
        {
            Dictionary<string, UserDetail> invitableFriends = CoreEngine.Social.SocialController.GetInvitableFriends(CoreEngine.Social.SocialNetwork.Facebook);

            this.FriendsList = new List<UserDetail>();

            // Missing invitable-friend data still raises the event, with an empty list, so the
            // view gets an answer either way.
            if (invitableFriends == null)
            {
                this.mOnFriendsListReceived(FriendsList);
            }
            else
            {
                this.FriendsList.AddRange(invitableFriends.Values);

                this.FriendsList.Sort(new FriendListComparer());

                this.mOnFriendsListReceived(FriendsList);
            }
        }

        private void InitAsSendGift()
        {
            this.FriendsList = this.FilterOutCooldowns(this.GetSendGiftUsers(), false);
            this.FriendsList.Sort(new FriendListComparer());
            this.mOnFriendsListReceived(FriendsList);
        }

        public List<UserDetail> GetSendGiftUsers()
        {
            List<UserDetail> giftUsers = new List<UserDetail>();

            var friendList = TaldavexSingleton.Context.CurrentUser.Value.Friends;

            // Facebook details win when both networks are logged in; with neither, the result is
            // an empty list.
            if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
            {
                giftUsers = FillSGUList(friendList, TaldavexSingleton.Context.FacebookUserDetails);
            }
            else if (SocialController.IsLoggedIn(SocialNetwork.GameCenter))
            {
                giftUsers = FillSGUList(friendList, TaldavexSingleton.Context.GameCenterUserDetails);
            }
            else
            {
                Debug.LogWarning("You are not logged in!");
            }

            return giftUsers;
        }

        /// <summary>
        /// Keeps each network user whose key also appears in the saved friends dictionary, so only
        /// friends known to both are offered; null users gives an empty list.
        /// </summary>
        private static List<UserDetail> FillSGUList(IDictionary<string, object> frList, IDictionary<string, UserDetail> users)
        {
            var list = new List<UserDetail>();

            if (users != null)
            {
                object obj;
                foreach (var entry in users)
                {
                    if (frList.TryGetValue(entry.Key, out obj))
                    {
                        list.Add(entry.Value);
                    }
                }
            }

            return list;
        }

        public void SendEnergy(List<UserDetail> users)
        {
            var context = TaldavexSingleton.Context;
            var user = context.CurrentUser.Get();

            var giftedFriendIdHashes = new List<string>();

            // Only friends past the cooldown get a gift; the others are logged and skipped.
            foreach (var userDetail in users)
            {
                string currHash = FacebookUtil.HashFacebookID(userDetail.UserId);

                FriendData data = user.GetFriendData(currHash);
                if ((DateTime.Now - new DateTime(data.LastDayGiftSent.Get())).TotalHours > SwrveConfig.Get<FriendsGiftConfig>().SendFrequency)
                {
                    context.Logger.Notice("Send gift from: " + userDetail.UserId + " to: " + currHash);
                    giftedFriendIdHashes.Add(currHash);

                    if (data != null)
                    {
                        // Stamped before the notify so that the FilterOutCooldowns call afterwards
                        // counts this friend as cooling down.
                        data.LastDayGiftSent.Set(DateTime.Now.Ticks);
                    }
                }
                else
                {
                    Debug.Log("Can't send gift to " + data.GetHashCode() + " until " + data.LastDayGiftSent.Get());
                }
            }


            // Saving and the report wait until the notification resolves. The report lists every
            // gift friend still on cooldown, including friends gifted before this call.
            context.Notify("DailyGiftToFriend", "FromSwrve", giftedFriendIdHashes.ToArray()).Then(() =>
            {
                context.Save(false);
                var giftUsers = GetSendGiftUsers();
                giftUsers = FilterOutCooldowns(giftUsers, true);
                mOnInviteFinished(giftUsers);
            }).Done(context);
        }

        public void SendInvite(List<UserDetail> users)
        {
            // The list is stored as is, not copied, so the later RemoveRange and Clear calls
            // change the list passed in.
            this.mUserToInvite = users;
            this.mUserBatch.Clear();

            if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
            {
                // Example: 120 users give a first batch of indices 0-49, while 30 users make the
                // batch the whole list.
                if (this.mUserToInvite.Count > MaxUserPerBatch)
                    this.mUserBatch = this.mUserToInvite.GetRange(0, MaxUserPerBatch);
                else
                    this.mUserBatch = this.mUserToInvite;

                this.BuildSendMessage();
            }
            else
            {
                // Without a Facebook login no request is made, and SendInviteCallback runs at once
                // with an empty result.
                this.SendInviteCallback(new SocialResult());
            }
        }

        private void BuildSendMessage()
        {
            List<string> userIds = new List<string>();

            foreach (UserDetail user in this.mUserBatch)
            {
                userIds.Add(user.UserId);
            }


            // The message text is the feed's LinkDescription and the title is its LinkName.
            InviteData inviteData = new InviteData(mFeedData.LinkDescription, userIds.ToArray(), this.mFeedData.LinkName);

            SocialController.InviteFriends(SocialNetwork.Facebook, inviteData, this.SendInviteCallback);
        }

        public void SendInviteCallback(SocialResult result)
        {
            var dict = (Json.Deserialize(result.Text)) as Dictionary<string, object>;
            // MiniJSON parses integers as long, which this unboxing cast relies on. A transport
            // error, an unreadable reply, or any error code other than the cancel code ends the
            // run and reports the users invited so far.
            if (!string.IsNullOrEmpty(result.Error) || dict == null || (dict.ContainsKey("error_code") && (long)dict["error_code"] != CancelledErrorCode))
            {
                this.mOnInviteFinished(this.mUserInvited);
                return;
            }

            // An error_code that reaches this point must be the cancel code. A cancel ends the run
            // with an empty list, even if earlier batches were already sent.
            if (IsCancelled(dict) || dict.ContainsKey("error_code"))
            {
                this.mOnInviteFinished(new List<UserDetail>());
            }
            else if (this.mUserToInvite.Count < MaxUserPerBatch + 1)
            {
                // Final batch: 50 or fewer users remained, so this batch held all of them.
                // AddRange must run before Clear, because the batch can be the same list as
                // mUserToInvite.
                this.mUserInvited.AddRange(this.mUserBatch);
                this.mUserToInvite.Clear();
                this.mOnInviteFinished(this.mUserInvited);
                FriendAppInviteModel.UpdateInviteFriendsAchievement();
            }
            else
            {
                this.mUserInvited.AddRange(this.mUserBatch);

                // Continuing the example: 120 drops to 70 and the next batch is 0-49. After that,
                // 20 remain and become the final batch, and the next callback finishes with all
                // 120 users.
                if (this.mUserToInvite.Count > MaxUserPerBatch)
                    this.mUserToInvite.RemoveRange(0, MaxUserPerBatch);

                if (this.mUserToInvite.Count > MaxUserPerBatch)
                    this.mUserBatch = this.mUserToInvite.GetRange(0, MaxUserPerBatch);
                else
                    this.mUserBatch = this.mUserToInvite;

                this.BuildSendMessage();
            }
        }

        private static bool IsCancelled(Dictionary<string, object> res)
        {
            object o;
            bool val;
            // Accepts the value as a bool or as any string bool.TryParse can read, such as "true"
            // or "True"; a missing, null or other value counts as not cancelled.
            if (res.TryGetValue("cancelled", out o) && o != null && Boolean.TryParse(o.ToString(), out val))
            {
                return val;
            }

            return false;
        }
    }
}
