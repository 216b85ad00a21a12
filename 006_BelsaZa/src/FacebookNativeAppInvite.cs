/*
 * Bridges Facebook app requests to FriendAppInviteModel. It sends a request with a localized
 * message and title, and maps the SDK result to the string that OnInviteCallback expects.
 * OnNativeAppInvite passes a raw result string through unchanged.
 */
using CoreEngine;
using CoreEngine.Social;

using UnityEngine;

using Facebook.Unity;

public class FacebookNativeAppInvite : PersistentSceneSingleton<FacebookNativeAppInvite>
{
    public static void NativeAppInvite(string url, string imgUrl)
    {
        FB.AppRequest(
        LocalizationManager.GetLocal("FACEBOOK_FRIEND_INVITE_DESCRIPTION"),
        data: string.Empty,
        title: LocalizationManager.GetLocal("FRIEND_INVITE_POPUP_TITLE"),
        callback: OnAndroidInviteCallback);
    }

    public static bool CanShowNativeAppInvite()
    {
        // Native invites need only a Facebook login.
        return SocialController.IsLoggedIn(SocialNetwork.Facebook);
    }

    public void OnNativeAppInvite(string result)
    {
        BelsaZa.FriendAppInviteModel.OnInviteCallback(result);
    }

    public static void OnAndroidInviteCallback(Facebook.Unity.IResult res)
    {
        // Reports success only when the request finished without cancel or error, so only sent
        // invites reach the cash and achievement step.
        if (res == null || res.Cancelled || !string.IsNullOrEmpty(res.Error))
        {
            // A result that is both cancelled and in error reports "cancelled"; a null result
            // reports "error".
            BelsaZa.FriendAppInviteModel.OnInviteCallback(res != null && res.Cancelled ? "cancelled" : "error");
            return;
        }
        BelsaZa.FriendAppInviteModel.OnInviteCallback("succes");
    }
}
