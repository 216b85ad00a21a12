using System;
using CoreEngine.Social;

/// <summary>
/// Facebook connection offered before the player has connected (a prize doubled for
/// connecting).
/// </summary>
public static class PreconnexionGiftManager
{
    /// <summary>
    /// Logs in to Facebook; onResult gets the login's result, and a login without error is then
    /// processed like any other.
    /// </summary>
    public static void ConnectToFacebook(Action<SocialResult> onResult)
    {
        SocialController.Login(SocialNetwork.Facebook, (SocialResult result) =>
        {
            onResult(result);
            SocialHelper.ProcessFacebookLoginResult(result);
        });
    }
}
