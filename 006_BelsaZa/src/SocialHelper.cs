using CoreEngine.Social;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// What follows a sign-in: a Facebook login makes the Facebook user the game's user (their save,
/// their friends); Google Play Games signs back in a player who accepted it before.
/// </summary>
public static class SocialHelper
{
    /// <summary>
    /// When the login left a Facebook user logged in: marks the metric, fetches the profile and
    /// the friends, then switches the game to the save of that user (keyed by the hashed id).
    /// </summary>
    public static void ProcessFacebookLoginResult(SocialResult result)
    {
        if (!string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
        {
            return;
        }

        TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().ConnectedFacebookOnce.Set(true);

        SocialController.FetchUserDetail(SocialNetwork.Facebook, (SocialResult detail) =>
        {
            SocialController.FetchAllFriends(SocialNetwork.Facebook, (SocialResult friends) =>
            {
                TaldavexSingleton.Context.SetFacebookId(FacebookUtil.HashFacebookID(detail.UserDetail.UserId)).Done();
            });
        });
    }

    public static void GooglePlayGamesInit()
    {
        if (Application.platform != RuntimePlatform.Android || !SocialController.HasInstance())
        {
            return;
        }

        SocialController.Init(SocialNetwork.GooglePlayGames, () =>
        {
            if (PlayerPrefs.GetInt(GooglePlayGamesImpl.PlayerConnectedPrefKey, 0) != 0 && !SocialController.IsLoggedIn(SocialNetwork.GooglePlayGames))
            {
                SocialController.Login(SocialNetwork.GooglePlayGames, (SocialResult login) => { });
            }
        });
    }
}
