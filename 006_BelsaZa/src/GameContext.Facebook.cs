using CoreEngine.Social;

public partial class GameContext
{
    /// <summary>
    /// The entity ID of the signed-in Facebook user: the hash of the Facebook user ID, the same key
    /// the friend lists use. Null while no Facebook user is known.
    /// </summary>
    static string HashedFacebookID {
        get {
            var user = SocialController.GetUserDetail(SocialNetwork.Facebook);
            return user != null ? FacebookUtil.HashFacebookID(user.UserId) : null;
        }
    }
}
