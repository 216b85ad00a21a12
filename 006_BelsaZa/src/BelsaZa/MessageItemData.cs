/*
 * Holds one mailbox entry, built from a marketing or friend notification, an ad notification, or a
 * referral notification. Marketing entries take text from JSON content keyed by language and build
 * their resources from the notification's two type fields. Friend entries look up the sender in
 * the Facebook or Game Center user details and take text and resources from MessageResourcesConfig
 * by type. IsCorrect checks a built entry, and NotifIsCorrect applies matching checks to a raw
 * notification. CompareTo sorts marketing entries first and newest first within each group.
 * ClickAd forwards to the ad notification.
 */
using System;
using System.Collections.Generic;
using CoreEngine.Social;
using static Taldavex.Requests.User.Notifications;
using MiniJSON;
using UnityEngine;

namespace BelsaZa
{
    public class MessageItemData : IComparable<MessageItemData>
    {
        private const string LocalisationPrefix = "MESSAGE_";
        private const string MarketingPlaceholder = "Empty message";

        private NotificationResponse mNotif;
        // Ad Notification
        private AdNotif mAdNotif;


        public MessageItemData(NotificationResponse notif, string userId, string targetGroup)
        {
            mNotif = notif;
            Id = notif.Id;
            UserId = userId;
            TargetGroup = targetGroup;
            // The sender is lower-cased before the comparison, so "Marketing" also counts as
            // marketing.
            IsMarketing = mNotif.Sender.ToLower() == "marketing";
            var context = TaldavexSingleton.Context;
            if (!IsMarketing)
            {
                // Game Center details are keyed by Game Center id, so the sender's user id is
                // mapped back through the aliases; Facebook details are keyed by the sender
                // directly.
                string gameCenterID = GetGameCenterIdFromUserId(notif.Sender);

                UserDetail userDetail;
                // Facebook is tried first and Game Center second. When neither holds the sender,
                // Friend stays null and IsCorrect rejects the entry.
                if ((context.IsFacebook && context.FacebookUserDetails.TryGetValue(notif.Sender, out userDetail))
                    || (context.IsGameCenter && context.GameCenterUserDetails.TryGetValue(gameCenterID, out userDetail)))
                {
                    Friend = userDetail;
                    FriendData = context.CurrentUser.Get().GetFriendData(notif.Sender);
                }
                else
                {
                    Friend = null;
                    FriendData = null;
                }
            }

            Type = notif.Type1;

            if (IsMarketing)
            {
                object message = null;
                IDictionary<string, object> jsonMessage = null;
                string currentLanguage = LocalizationManager.CurrentLanguage;
                // Content that fails to parse is ignored and leaves jsonMessage null.
                try
                {
                    jsonMessage = Json.Deserialize(notif.Content) as IDictionary<string, object>;
                }
                catch (Exception)
                {

                }

                MessageText = MarketingPlaceholder;

                // A null jsonMessage enters with message still null, which gives the placeholder.
                // Otherwise the current language's entry wins and "en" is the fallback; if neither
                // key exists, the placeholder set above remains.
                if (jsonMessage == null || jsonMessage.TryGetValue(currentLanguage, out message) || jsonMessage.TryGetValue("en", out message))
                {
                    // A value that is not a string also falls back to the placeholder.
                    MessageText = message as string ?? MarketingPlaceholder;
                }

                ResourcesData = new MessageResourcesConfig.MessageResourcesData();
                ResourcesData.SetupForMarketing(notif.Type1, notif.Type2);
            }
            else
            {
                // The key is built from the type, so a type of "gift" is looked up as
                // "MESSAGE_GIFT".
                MessageText = LocalizationManager.GetLocal(LocalisationPrefix + Type.ToUpper());
                ResourcesData = SwrveConfig.Get<MessageResourcesConfig>().GetResourcesData(Type);
            }

            Date = notif.SentDate;
        }

        /// <summary>
        /// Ad entries set only the title, the image and the ad notification that ClickAd uses; id,
        /// date, type and resources keep their defaults.
        /// </summary>
        public MessageItemData(AdNotif notif)
        {
            mAdNotif = notif;
            IsAd = true;

            Title = notif.AdTitle;
            // AdImage stays null when the notification has no image.
            if (notif.AdImage != null)
            {
                AdImage = notif.AdImage;
            }

        }

        /// <summary>
        /// Referral entries use the current user's id, fixed localized text and type-based
        /// resources; Friend is not set.
        /// </summary>
        public MessageItemData(NotificationResponse notif)
        {
            mNotif = notif;

            Id = notif.Id;
            UserId = TaldavexSingleton.Context.CurrentUser.Get().EntityId.Get();
            TargetGroup = string.Empty;

			IsMarketing = false;
			IsReferral = true;

            Type = notif.Type1;
            MessageText = LocalizationManager.GetLocal("PARRAINAGE_REFERRAL_LEVEL_UP_MESSAGE");
            ResourcesData = SwrveConfig.Get<MessageResourcesConfig>().GetResourcesData(Type);
            Date = notif.SentDate;
        }

		public bool IsMarketing			{ get; private set; }

		public DateTime 					Date			{ get; private set; }
				
		public string						Id				{ get; private set; }

		public string						UserId			{ get; private set; }

		public string						TargetGroup		{ get; private set; }

		public UserDetail 					Friend			{ get; private set; }
		
		public SaveData.FriendData 			FriendData		{ get; private set; }
		
		public string						MessageText		{ get; private set; }

        public string                       Type            { get; private set; }


        public bool                      IsAd            { get; private set; }

        public MessageResourcesConfig.MessageResourcesData     ResourcesData   { get; private set; }

        public Texture2D                    AdImage         { get; private set; }



        public string Title { get; private set; }

        public bool IsReferral { get; private set; }
        //Public methods
        //-------------------------------------------------------------------------------------

        public bool IsCorrect()
        {
            // Dates are compared as ticks against FirstPlayedDate, so messages sent before the
            // user first played are rejected.
            if (Date.Ticks < TaldavexSingleton.Context.CurrentUser.Get().FirstPlayedDate.Get())
                return false;

            if (!IsMarketing && Friend == null)
                return false;

            // For marketing entries, only the date and the resource checks apply.
            return ResourcesDataIsCorrect(ResourcesData);
        }

        private static bool ResourcesDataIsCorrect(MessageResourcesConfig.MessageResourcesData resourcesData)
        {
            if (resourcesData == null)
            {
                return false;
            }

            // The quantity must be at least 1, and an image must be present.
            if (resourcesData.MessageResourcesQuantity <= 0 ||
                resourcesData.MessageResourceImage == null)
            {
                return false;
            }
            // Temporary disable SocialCoins in Mailboxe
            if (resourcesData.MessageResourceType.Equals(ResourceType.SocialCoins.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks a raw notification the same way without building an entry. It only tests whether
        /// the sender is known rather than fetching the friend details.
        /// </summary>
        public static bool NotifIsCorrect(NotificationResponse notif)
        {
            if (notif.SentDate.Ticks < TaldavexSingleton.Context.CurrentUser.Get().FirstPlayedDate.Get())
            {
                return false;
            }

            bool isMarketing = notif.Sender.ToLower() == "marketing";

            if (!isMarketing)
            {
                // game center or Facebook
                string gameCenterID = GetGameCenterIdFromUserId(notif.Sender);

                if (!(((TaldavexSingleton.Context.IsFacebook) && (TaldavexSingleton.Context.FacebookUserDetails.ContainsKey(notif.Sender)))
                   || (TaldavexSingleton.Context.IsGameCenter && TaldavexSingleton.Context.GameCenterUserDetails.ContainsKey(gameCenterID))))
                    return false;
            }
            
            MessageResourcesConfig.MessageResourcesData resourcesData;
            if (isMarketing)
            {
                resourcesData = new MessageResourcesConfig.MessageResourcesData();
                resourcesData.SetupForMarketing(notif.Type1, notif.Type2);
            }
            else
            {
                resourcesData = SwrveConfig.Get<MessageResourcesConfig>().GetResourcesData(notif.Type1);
            }

            return ResourcesDataIsCorrect(resourcesData);
        }

        /// <summary>
        /// Scans the aliases in order and returns the key of the first one whose value equals the
        /// user id, or string.Empty when none does.
        /// </summary>
        public static string GetGameCenterIdFromUserId(string userId)
        {
            foreach (KeyValuePair<string, string> alias in TaldavexSingleton.Context.GameCenterAliases.Aliases)
            {
                if (alias.Value == userId)
                    return alias.Key;
            }
            return string.Empty;
        }

        /// <summary>
        /// Example: a marketing entry comes before any friend entry, and among two friend entries
        /// the later-dated one comes first.
        /// </summary>
        public int CompareTo(MessageItemData other)
        {
            if (IsMarketing && !other.IsMarketing)
                return -1;
            if (!IsMarketing && other.IsMarketing)
                return 1;

            // Negating the date comparison reverses it, so newer dates sort earlier.
            return -Date.CompareTo(other.Date);
        }

        /// <summary>
        /// Show is called before Click. Entries that were not built from an ad notification do
        /// nothing.
        /// </summary>
        public void ClickAd()
        {
            if (mAdNotif != null)
            {
                mAdNotif.Show();
                mAdNotif.Click();
            }
        }

    }
}
