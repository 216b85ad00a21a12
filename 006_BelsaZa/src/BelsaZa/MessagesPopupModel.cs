/*
 * Builds the list of messages shown in the popup and settles them with the server. On construction
 * it takes the context's notification groups and keeps only those aimed at a valid target group.
 * Each notification becomes a MessageItemData, and any that fail validation are sent for removal.
 * A referral reward entry and an in-play ad may then be added before the list is sorted. Accepting
 * one message or all of them grants the rewards and drops the entries from both the list and the
 * groups. It also sends delete or ignore requests, and marks notifications processed locally when
 * a request fails.
 */
using Taldavex;
using System;
using System.Collections.Generic;
using UnityEngine;

using CoreEngine.Loader;
using CoreEngine.Social;
using SaveData;
using DexterUtils;
using static Taldavex.Requests.User.Notifications;
using Com.BeltaFen.Tools;
using Taldavex.Promise;

namespace BelsaZa
{
    public sealed class MessagesPopupModel : IDisposable, IGUIModel, IMessagesPopupModel
    {
        /// <summary>
        /// Keyed by a pair of target group (Key) and user id (Value), with that group's
        /// notifications as the value.
        /// </summary>
        private Dictionary<KeyValuePair<string, string>, List<NotificationResponse>> mNotifs = new Dictionary<KeyValuePair<string, string>, List<NotificationResponse>>();

        private List<MessageItemData> mMessagesList = new List<MessageItemData>();

        private UserData mUser;

        /// <summary>
        /// Holds the target groups whose notifications this model shows and settles.
        /// ProcessAllMessages uses it so it only touches the groups that Initialize read.
        /// </summary>
        private HashSet<string> mValidTargetGroups = new HashSet<string>();
        
        public MessagesPopupModel()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            // Holds the dictionary object returned by the context, not a copy made here, so later
            // removals change that object.
            this.mNotifs = TaldavexSingleton.Context.Notifications;

            GameContext context = TaldavexSingleton.Context;

            this.mUser = context.CurrentUser.Get();
            string userId = this.mUser.LongSwrveID.Get();

            // Valid groups are "all" and the user's own id. mValidTargetGroups refers to this same
            // set, so the id added below for Facebook or Game Center is also seen there.
            HashSet<String> validTargetGroups = new HashSet<string> { "all", userId };
            this.mValidTargetGroups = validTargetGroups;
            
            if (context.IsFacebook || context.IsGameCenter)
            {
                string gameCenterId = context.CurrentSettings.Get().CurrentUserId.Get();
                validTargetGroups.Add(gameCenterId);
            }

            Dictionary<KeyValuePair<string, string>, List<string>> incorrectNotifGroups = new Dictionary<KeyValuePair<string, string>, List<string>>(this.mNotifs.Count);
            foreach (var notifGroup in this.mNotifs)
            {
                string targetGroup = notifGroup.Key.Key;

                // Groups aimed at anyone else are skipped and left in mNotifs untouched.
                if (!validTargetGroups.Contains(targetGroup))
                {
                    continue;
                }

                string userID = notifGroup.Key.Value;
                List<NotificationResponse> notifs = notifGroup.Value;
                List<string> incorrectNotifs = new List<string>();

                // Invalid notifications are removed from the group's own list while it is walked
                // by index. The i-- makes the next element, which slides into slot i, get checked.
                // Changing the list value is allowed here because only the dictionary itself is
                // being enumerated.
                for (int i = 0; i < notifs.Count; i++)
                {
                    NotificationResponse notif = notifs[i];
                    MessageItemData data = new MessageItemData(notif, userID, targetGroup);

                    if (data.IsCorrect())
                    {
                        this.mMessagesList.Add(data);
                    }
                    else
                    {
                        incorrectNotifs.Add(notif.Id);
                        notifs.Remove(notif);
                        i--;
                    }
                }

                if (incorrectNotifs.Count > 0)
                {
                    incorrectNotifGroups.Add(notifGroup.Key, incorrectNotifs);
                }
            }

            // Removal of invalid notifications is started but not waited on. The list keeps being
            // built while the requests run.
            this.DeleteIncorrectNotifs(incorrectNotifGroups).Done();

            // Both extras are added after validation, so neither passes through IsCorrect, and
            // neither sits in mNotifs for the group requests.
            this.AddRefereeNotif();
            this.AddAds();

            // Uses MessageItemData's default comparison, so the ad and referral entries are
            // ordered with the rest, not left at the end.
            mMessagesList.Sort();
        }

        #region Ads
        void AddAds()
        {
            // No ad is added unless the ad manager allows showing one. The current ad is reused
            // when there is one, so rebuilding the popup does not request a fresh ad each time.
            bool cap = InPlayAdManager.CanShowAd();
            if (cap)
            {
                //In-Play related attributes
                AdNotif Ad = InPlayAdManager.HasCurrentAd ? InPlayAdManager.CurrentAd : InPlayAdManager.GetNewAd();
                MessageItemData data = new MessageItemData(Ad);
                
                this.mMessagesList.Add(data);
            }
        }
        #endregion

        #region Parrainage

        /// <summary>
        /// Adds a built-in entry with id "0" and type "RefereeReward", dated now, whenever the
        /// referral data says a level reward can still be received.
        /// </summary>
        private void AddRefereeNotif()
        {
            if (TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().CanReceiveLevelReward())
            {
                this.mMessagesList.Add(new MessageItemData(
                    new NotificationResponse
                    {
                        Id = "0",
                        SentDate = TaldavexSingleton.CurrentTime,
                        Type1 = "RefereeReward"
                    }));
            }
        }
        #endregion

        #region Dispose

        public void Dispose()
        {
        }

        #endregion

        #region Public Methods

        public List<MessageItemData> GetMessageList()
        {
            return this.mMessagesList;
        }

        /// <summary>
        /// Grants every non-ad message, keeps ads in the list, then reports every notification
        /// group shown in the list at once.
        /// </summary>
        public void OnAllMessagesAccepted()
        {
            // Referral entries set the reward-received flag and save the context once per entry,
            // inside the loop.
            foreach (var message in this.mMessagesList)
            {
                if(message.IsAd)
                    continue;

                this.AcceptMessage(message);

                if (message.IsReferral)
                {
                    TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().HasReceivedLevelReward.Set(true);
                    TaldavexSingleton.Context.Save();
                }
            }

            mMessagesList.RemoveAll(m => !m.IsAd);
            this.ProcessAllMessages().Done();
        }

        /// <summary>
        /// The Contains check plus the removal that follows let only the first call for a given
        /// message grant anything. Ads grant nothing here; they only consume the current ad.
        /// </summary>
        public void OnMessageAccepted(MessageItemData messageItemData)
        {
            if(!mMessagesList.Contains(messageItemData))
            {
                //Its possible that we received multiple click on the message
                return;
            }

            this.mMessagesList.Remove(messageItemData);

            if (messageItemData.IsAd)
            {
                ProcessAd();
            }
            else
            {
                this.AcceptMessage(messageItemData);
                this.ProcessMessage(messageItemData).Done();

                if (messageItemData.IsReferral)
                {
                    TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().HasReceivedLevelReward.Set(true);
                    TaldavexSingleton.Context.Save();
                }
            }
        }

        private void ProcessAd()
        {
            //In-Play related attributes
            InPlayAdManager.ConsumeAd();
        }

        /// <summary>
        /// Sends one request per valid group covering every notification still in it. A group with
        /// an empty list gets an already resolved promise. Groups whose target equals the user id
        /// are deleted; others, such as "all", are ignored for that user.
        /// </summary>
        private IPromise ProcessAllMessages()
        {
            List<IPromise> notifProcessStatus = new List<IPromise>(this.mNotifs.Count);
            List<KeyValuePair<string, string>> processedKeys = new List<KeyValuePair<string, string>>();

            foreach (var notifGroup in this.mNotifs)
            {
                string targetGroup = notifGroup.Key.Key;
                string userID = notifGroup.Key.Value;

                if (!this.mValidTargetGroups.Contains(targetGroup))
                {
                    continue;
                }

                processedKeys.Add(notifGroup.Key);

                List<NotificationResponse> notifs = notifGroup.Value;
                List<string> notifIds = new List<string>(notifs.Count);

                foreach (var notif in notifs)
                {
                    notifIds.Add(notif.Id);
                }

                IPromise p;
                if (notifIds.Count == 0)
                {
                    p = Deferred<object>.Success(null);
                }
                else if (targetGroup == userID)
                {
                    p = SendDeleteNotificationsRequest(TaldavexSingleton.Context, userID, targetGroup, notifIds.ToArray());
                }
                else
                {
                    p = SendIgnoreNotificationsRequest(TaldavexSingleton.Context, userID, targetGroup, notifIds.ToArray());
                }

                // On failure the ids are recorded as processed in the user's data, which is later
                // saved with the context.
                notifProcessStatus.Add(p.Catch(ex =>
                {
                    this.mUser.SetNotificationsProcessed(targetGroup, notifIds.ToArray());
                }));
            }

            // Shown groups are removed before the requests resolve; the id arrays were already
            // copied into each request.
            foreach (var key in processedKeys)
            {
                this.mNotifs.Remove(key);
            }
            // Saves the context once, after every group's promise has settled.
            return Deferred<object>.When(notifProcessStatus.ToArray()).Then(() =>
            {
                TaldavexSingleton.Context.Save();
            });
        }

        private IPromise ProcessMessage(MessageItemData messageItemData)
        {
            string targetGroup = messageItemData.TargetGroup;
            string userID = messageItemData.UserId;

            string notifId = messageItemData.Id;

            IPromise p;
            // Same choice as for whole groups: delete when the target group is the user's own id,
            // otherwise ignore.
            if (targetGroup == userID)
            {
                p = SendDeleteNotificationsRequest(TaldavexSingleton.Context, userID, targetGroup, new[] { notifId });
            }
            else
            {
                p = SendIgnoreNotificationsRequest(TaldavexSingleton.Context, userID, targetGroup, new[] { notifId });
            }

            List<NotificationResponse> notifs;
            if(this.mNotifs.TryGetValue(new KeyValuePair<string, string>(targetGroup, userID), out notifs))
            {
                // If no notification has this id, Find returns null and Remove does nothing, so
                // the local group is left as it was.
                NotificationResponse notif = notifs.Find(x => x.Id == notifId);
                notifs.Remove(notif);
            }

            return p.Catch(ex =>
            {
                this.mUser.SetNotificationsProcessed(targetGroup, new[] { notifId });
            }).Then(() =>
            {
                TaldavexSingleton.Context.Save();
            });
        }

        /// <summary>
        /// Same delete-or-ignore choice as ProcessAllMessages, but with no local fallback on
        /// failure and no save afterwards.
        /// </summary>
        private IPromise DeleteIncorrectNotifs(Dictionary<KeyValuePair<string, string>, List<string>> incorrectNotifGroups)
        {
            List<IPromise> notifProcessStatus = new List<IPromise>(incorrectNotifGroups.Count);

            foreach (var incorrectNotifGroup in incorrectNotifGroups)
            {
                string targetGroup = incorrectNotifGroup.Key.Key;
                string userID = incorrectNotifGroup.Key.Value;

                List<string> notifIds = incorrectNotifGroup.Value;

                IPromise p;
                if (notifIds.Count == 0)
                {
                    p = Deferred<object>.Success(null);
                }
                else if (targetGroup == userID)
                {
                    p = SendDeleteNotificationsRequest(TaldavexSingleton.Context, userID, targetGroup, notifIds.ToArray());
                }
                else
                {
                    p = SendIgnoreNotificationsRequest(TaldavexSingleton.Context, userID, targetGroup, notifIds.ToArray());
                }

                notifProcessStatus.Add(p);
            }

            return Deferred<object>.When(notifProcessStatus.ToArray());
        }
        #endregion

        #region Ask Power/Facebook Invite
        public void OnAskPower()
        {
            if (!SocialController.IsLoggedIn(SocialNetwork.Facebook))
            {
                GUILoaderUtils.LoadFacebookConnect(null, null, true);
            }
            else
            {
                // Frequency is in hours. For example, with 24 and a last popup 30 hours ago, 30 >
                // 24, so a player with at least one Facebook friend gets the gift invite;
                // otherwise the app invite is launched.
                int currentSwrveFrequency = 0;
                currentSwrveFrequency = SwrveConfig.Get<FriendsGiftConfig>().PopupFrequency;
                // The stored value is read as DateTime ticks.
                DateTime lastCheckTime = new DateTime(TaldavexSingleton.Context.CurrentUser.Get().LastFriendsGiftPopup.Get());
                if (SocialController.GetAllFriends(SocialNetwork.Facebook).Values.Count > 0 &&
                    (TaldavexSingleton.CurrentTime - lastCheckTime).TotalHours > currentSwrveFrequency)
                {
                    FriendInviteModel model = new FriendInviteModel(FriendInviteType.SendGift);
                    GUIManager.ShowUI<FriendInviteView>(model).Done();
                }
                else
                {
                    FriendAppInviteModel.LaunchAppInvite();
                }
            }
        }
        #endregion

        /// <summary>
        /// Resource types are matched to the enum names without regard to case. Types other than
        /// Cash and Energy grant nothing.
        /// </summary>
        private void AcceptMessage(MessageItemData messageItemData)
        {
            if (messageItemData.ResourcesData.MessageResourceType.ToLower().Equals(ResourceType.Cash.ToString().ToLower()))
            {
                ResourcesHelper.GiveResource(ResourceType.Cash, messageItemData.ResourcesData.MessageResourcesQuantity);
            }
            else if (messageItemData.ResourcesData.MessageResourceType.ToLower().Equals(ResourceType.Energy.ToString().ToLower()))
            {
                // Energy with no subtype, or the subtype "none", is added as plain energy. Any
                // other subtype is treated as an energy pack size.
                if (string.IsNullOrEmpty(messageItemData.ResourcesData.MessageResourceSubtype) || messageItemData.ResourcesData.MessageResourceSubtype.Equals("none", StringComparison.OrdinalIgnoreCase))
                {
                    ResourcesHelper.GiveResource(ResourceType.Energy, messageItemData.ResourcesData.MessageResourcesQuantity);
                }
                else
                {
                    InventoryData inventorydata = TaldavexSingleton.Context.CurrentUser.Get().GetInventoryData();
                    if (inventorydata != null)
                    {
                        String maxenergypacktype = messageItemData.ResourcesData.MessageResourceSubtype;

                        // The subtype must name Small, Medium or Large, case ignored. An unknown
                        // subtype, or missing inventory data, grants nothing.
                        foreach (var energypacktype in new[] { EconomyConfig.EnergyPackType.Small, EconomyConfig.EnergyPackType.Medium, EconomyConfig.EnergyPackType.Large })
                        {
                            if (maxenergypacktype.Equals(energypacktype.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                inventorydata.AddEnergyItem(energypacktype, messageItemData.ResourcesData.MessageResourcesQuantity);
                                break;
                            }
                        }
                    }
                }
            }

            // A daily gift from a friend also sends that friend a "ThankYouGift" notification
            // addressed by their hashed Facebook id. This branch reads Friend, so it needs a
            // Friend on the message.
            if (messageItemData.Type == "DailyGiftToFriend")
            {
                GameContext context = TaldavexSingleton.Context;
                string userId = CoreEngine.Social.FacebookUtil.HashFacebookID(messageItemData.Friend.UserId);
                string notifType = "ThankYouGift";
                string sender = "FromSwrve";
                context.Notify(notifType, sender, userId).Done();
            }
        }
    }
}
