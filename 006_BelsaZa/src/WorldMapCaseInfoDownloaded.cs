/*
 * Downloaded state of the case info popup. Entering it plays a sound and hides the language flag.
 * It shows the blood and share objects only when the case has no saved progression and the user is
 * logged in to Facebook. Its button launches the case.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TaldavexDexterApi;
using static FTUEUtils;
using CoreEngine.Social;

public class WorldMapCaseInfoDownloaded : WorldMapCaseInfoState
{
    [SerializeField]
    private GameObject mBlood;

    [SerializeField]
    private GameObject mShare;

    public override void EnterState(BelsaZa.WorldmapCaseInfoView parent)
    {
        base.EnterState(parent);

        MasterAudio.PlaySoundAndForget("New_Task");
        parent.HideEnglishFlag();

        var isloggedIn = SocialController.IsLoggedIn(SocialNetwork.Facebook);
        var currentUser = TaldavexSingleton.Context.CurrentUser.Get();
        // Empty progression means the case was never started; any saved progression hides both
        // objects.
        if (string.IsNullOrEmpty(currentUser.GetCaseData(parent.GetMarketData().Name).Progression.Get()))
        {
            mBlood.SetActive(isloggedIn);
            mShare.SetActive(isloggedIn);
        }
        else
        {
            mBlood.SetActive(false);
            mShare.SetActive(false);
        }
    }

    public override void OnButtonClicked()
    {
        mParent.OnLaunchCase();
    }
}
