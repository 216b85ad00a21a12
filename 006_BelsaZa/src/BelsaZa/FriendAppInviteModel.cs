/*
 * Static entry points for inviting friends, plus the model behind the invite popup.
 * LaunchAppInvite picks either the in-game friend list or the native Facebook request. The native
 * path blocks input and keeps the caller's callback in the shared static OnClose until
 * OnInviteCallback arrives. On success that callback grants once-a-day cash and counts invite
 * achievements, then releases input and runs the caller's callback. Without a Facebook login, the
 * popup opens in its non-base form instead.
 */
using System;

using CoreEngine;
using Taldavex;
using Taldavex.Promise;
using SaveData;
using UserAccounts;
using CoreEngine.Social;

using UnityEngine;

namespace BelsaZa
{
    public class FriendAppInviteModel : IDisposable, IGUIModel, IFriendAppInviteModel
    {
        private bool mIsBasePopup = false;
        
        private static Action OnClose;
        public FriendAppInviteModel() {}
        public FriendAppInviteModel(bool isBasePopup)
        {
            mIsBasePopup = isBasePopup;
        }

        public void Dispose() {}
        public bool IsBasePopup()
        {
            return this.mIsBasePopup;
        }

        public static void LaunchAppInvite(Action callback = null)
        {
            // The config flag chooses the native request; otherwise the multi-select
            // FriendInviteView opens in Invite mode.
            if(SwrveConfig.Get<FriendInviteConfig>().UseAppInvite)
            {
                LaunchNativeAppInvite(callback);
            }
            else
            {
                FriendInviteModel friendInviteModel = new FriendInviteModel(FriendInviteType.Invite);
                GUIManager.ShowUI<FriendInviteView>(friendInviteModel, callback, true, null, true, false, true).Done();
            }
        }

        public static void LaunchNativeAppInvite(Action callback = null)
        {
            // Check if native invite are available
            if(FacebookNativeAppInvite.CanShowNativeAppInvite())
            {
                InputBlockerMask.AddBlockValue(1);
                // Assigning rather than adding drops any handler left from an earlier unanswered
                // request; the input block added above stays on until OnInviteCallback runs this
                // handler.
                OnClose = () =>
                {
                    // Removing callback here does not stop it from running in the current call,
                    // because a delegate's invocation list is fixed at the moment it is invoked.
                    OnClose -= callback;

                    InputBlockerMask.AddBlockValue(-1);
                };
                OnClose += callback;
                // Launch native invite with default invite data
                FriendInviteConfig config = SwrveConfig.Get<FriendInviteConfig>();
                FacebookNativeAppInvite.NativeAppInvite(config.AppURL, config.ImgURL);
            }
            else
            {
                FriendAppInviteModel friendAppInviteModel = new FriendAppInviteModel(false);
                GUIManager.ShowUI<FriendAppInviteView>(friendAppInviteModel, callback:()=> { if (callback != null) callback.Invoke();}).Done();
            }
        }

        public static void OpenAppInvitePopup()
        {
            FriendAppInviteModel friendAppInviteModel = new FriendAppInviteModel(true);
            GUIManager.ShowUI<FriendAppInviteView>(friendAppInviteModel, callback:()=> {}).Done();
        }

        public static void OnInviteCallback(string result)
        {
            // Only this exact string, which FacebookNativeAppInvite sends for a finished request,
            // grants the reward and achievements; any other result just closes.
            if(result == "succes")
            {
                ManageCashGain();
                UpdateInviteFriendsAchievement();
            }

            if(OnClose != null)
            {
                OnClose.Invoke();
                // Cleared so that the handlers fire only once per request.
                OnClose = null;
            }
        }

        public static void ManageCashGain()
        {
            // The reward is granted at most once per calendar day, and only after the cash
            // tutorial step has been learned.
            if(HasAlreadyInvitedToday() || !FTUEUtils.FTUEData.ResourceCashLearned.Get())
            {
                return;
            }

            int cash = SwrveConfig.Get<SocialConfig>().CashGain_InviteFriend;

            ResourcesHelper.GiveResource(ResourceType.Cash, cash, false);

            var user = TaldavexSingleton.Context.CurrentUser.Get();
            //set time to today so that player cant invite again
            user.LastInviteFriendDate.Value = DateTime.Now.Date.Ticks;
            TaldavexSingleton.Context.Logger.Debug("InviteFriend cash gain: " + cash + " NewTotal = " + user.Cash.Value);
            TaldavexSingleton.Context.Save(false);

            OnScreenRewardView.LoadView(ResourceType.Cash, cash, UnityEngine.GameObject.FindObjectOfType<ResourcesView>(), () => { }).Done();
        }

        public static void UpdateInviteFriendsAchievement()
        {
            AchievementManager.ReportCountAchievementById("invitexfriendseasy", 1);
            AchievementManager.ReportCountAchievementById("invitexfriendsmedium", 1);
            AchievementManager.ReportCountAchievementById("invitexfriendshard", 1);
            AchievementManager.ReportCountAchievementById("invitexfriends_step2", 1);
        }

        public static bool HasAlreadyInvitedToday()
        {
            var user = TaldavexSingleton.Context.CurrentUser.Get();
            // Compares dates only. Today's stored midnight ticks give equal dates, so this returns
            // true; a stored day of yesterday returns false.
            if (new DateTime(user.LastInviteFriendDate.Value).Date >= System.DateTime.Now.Date)
            {
               return true;
            }
            return false;
        }
        #region FriendAppInviteView Actions
        public void OnFacebookClicked()
        {
            // View CloseGui has been called, tells the presenter to continue to feature
            LaunchAppInvite();
        }
        #endregion

    }
}
