/*
 * Downloading state; when it is left, the view plays the blood animation if the case has no saved
 * progression, the user is logged in to Facebook and the tactical booster lesson has been learned.
 */
using TaldavexDexterApi;
using static FTUEUtils;
using CoreEngine.Social;

public class WorldMapCaseInfoDownloading : WorldMapCaseInfoState
{
    public override void LeaveState()
    {
        base.LeaveState();

        SaveData.UserData currentUser = TaldavexSingleton.Context.CurrentUser.Get();
        if (string.IsNullOrEmpty(currentUser.GetCaseData(mParent.GetMarketData().Name).Progression.Get())
            && SocialController.IsLoggedIn(SocialNetwork.Facebook) 
            && FTUEData.TacticalBoosterLearned.Get())
        {
            mParent.ShowBloodAnim();
        }
    }
}
