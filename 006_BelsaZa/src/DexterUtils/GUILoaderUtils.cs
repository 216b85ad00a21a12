/*
 * Static helpers that choose which popup to show when a resource is lacking, when friends are
 * invited or when a Facebook connection is needed, based on network status and Facebook login.
 * Callbacks passed as null are replaced with empty delegates, so later code can call them without
 * null checks. Every GUIManager.ShowUI call ends its promise chain with Done().
 */
using Taldavex.Promise;
using UnityEngine;
using CoreEngine;
using CoreEngine.Social;
using BelsaZa;

namespace DexterUtils
{
    public class GUILoaderUtils
    {
		/// <summary>
		/// True only when the network status is Full. Any other status sends the invite and connect
		/// helpers to the connection-failure popup.
		/// </summary>
		static private bool ShowFacebookPopup
		{
			get
			{
				return NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full;
			}
		}

		static public void LoadLackResource(ResourceType resourceType, System.Action popupCallback = null, System.Action needVipAction = null, System.Action<SocialResult> facebookCallback = null)
		{
			if (popupCallback == null)
			{
				popupCallback = delegate
				{ 
				};
			}

			if (facebookCallback == null)
			{
				facebookCallback = delegate
				{ 
				};
			}

            if (needVipAction == null)
            {
                needVipAction = delegate
                { 
                };
            }

			// For SocialCoins the network is checked before the Facebook login, and the
			// lack-resource popup comes last. Every other resource type goes straight to the
			// lack-resource popup, whatever the network or login state.
			if (resourceType == ResourceType.SocialCoins && NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
			{
                GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), popupCallback, true).Done();
			}
			else if (resourceType == ResourceType.SocialCoins && !SocialController.IsLoggedIn(SocialNetwork.Facebook))
			{
                // popupCallback is not used on this branch: the view gets an empty close callback,
                // and facebookCallback reaches the result through the model.
                GUIManager.ShowUI<FacebookConnectView>(new FacebookConnectModel(facebookCallback), delegate { },  true).Done();
			}
			else
			{
                // Once the show promise resolves, the view's Canvas sortingOrder goes up by one,
                // so it sorts above canvases that share its previous order.
                GUIManager.ShowUI<LackResourceView>(new LackResourceModel(resourceType, needVipAction), popupCallback, true, null, true)
                    .Then((LackResourceView view) => { view.GetComponent<Canvas>().sortingOrder++; })
                    .Done();
			}
		}

        /// <summary>
        /// Online and logged in, it starts the invite. Online and logged out, it shows the Facebook
        /// connect view. Offline, it shows the connection-failure popup, which gets
        /// onPopupCloseCallback.
        /// </summary>
        static public void LoadInviteFriend(System.Action onPopupCloseCallback = null, System.Action<SocialResult> onFacebookDoneCallback = null, bool forceInvitePopup = false)
        {
            if (onPopupCloseCallback == null)
            {
                onPopupCloseCallback = delegate {};
            }

            if (onFacebookDoneCallback == null)
            {
                onFacebookDoneCallback = delegate {};
            }

			if (ShowFacebookPopup)
			{
	            if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
	            {
	                if (forceInvitePopup)
	                {
	                    // On the forced path onPopupCloseCallback is not passed on. Only
	                    // LaunchAppInvite receives it.
	                    FriendAppInviteModel.OpenAppInvitePopup();
	                }
	                else
	                {
	                    FriendAppInviteModel.LaunchAppInvite(onPopupCloseCallback);
	                }
	            }
	            else
	            {
                    GUIManager.ShowUI<FacebookConnectView>(new FacebookConnectModel(onFacebookDoneCallback), delegate { }, true).Done();
	            }
			}
			else
			{
                GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), onPopupCloseCallback, true, null, true).Done();
			}
        }

        /// <summary>
        /// When online, showUI false connects through the model without showing a view, and
        /// customMessageLocal goes to the model either way. When offline, the failure popup appears
        /// even if showUI is false.
        /// </summary>
        static public void LoadFacebookConnect(System.Action popupCallback = null, System.Action<SocialResult> facebookCallback = null, bool showUI = true, string customMessageLocal = null)
        {
            if (popupCallback == null)
            {
                popupCallback = delegate {};
            }

            if (facebookCallback == null)
            {
                facebookCallback = delegate {};
            }

			if (ShowFacebookPopup)
			{
                FacebookConnectModel  lFBmodel = new FacebookConnectModel(facebookCallback, customMessageLocal);
                if (showUI)
                {
                    GUIManager.ShowUI<FacebookConnectView>(lFBmodel, delegate { }, true).Done();
                }
                else
                {
                    lFBmodel.Connect();
                }
			}
			else
			{
                GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), popupCallback, true, null, true).Done();
			}
        }
    }
}
