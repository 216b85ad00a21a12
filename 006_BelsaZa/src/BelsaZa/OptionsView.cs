/*
 * Shows the options screen. Initialize sets the five toggles from the model's settings and shows
 * the update, permission and button sections. SetDisplayedInfo fills the version and support ID
 * labels. Each toggle handler reads the toggle's current state, passes it to the presenter and
 * plays the switch sound. Close and the button handlers forward to the presenter, whose Close
 * saves the settings.
 */
using Taldavex;
using UnityEngine;

using UnityEngine.UI;
using DarkTonic.MasterAudio;

using FenteRa.Analytics;

using BelsaZa.StoreView;
using CoreEngine.GUI;

namespace BelsaZa
{
  /// <summary>
  /// Pairs this view with MockOptionModel as its mock model and with OptionsPresenter as its
  /// presenter.
  /// </summary>
  [MockModelAttribute(typeof(MockOptionModel))]
  [GUIAttribute(typeof(OptionsPresenter))]
  public class OptionsView : GUIBaseView, IOptionsView
  {
    public Toggle mMusicToggle;

    public Toggle mSoundToggle;

    public Toggle mNotificationsToggle;

    public Toggle mUpdatesAndOffersToggle;

    public Toggle mDownloadToggle;

    public Text mGameVersion;

    [SerializeField]
    Text mSupportID;

    [SerializeField]
    GameObject mUpdateAndOffer;

    [SerializeField]
    GameObject mSubMenuPermission;

    [SerializeField]
    GameObject mSectionButtons;

    protected OptionsPresenter Presenter { get { return mPresenter as OptionsPresenter; } }

    public void Initialize(OptionsPresenter.BaseSettings settings)
    {
      mMusicToggle.isOn = settings.MusicOn;
      mSoundToggle.isOn = settings.SoundOn;
      mNotificationsToggle.isOn = settings.NotificationOn;
      mUpdatesAndOffersToggle.isOn = settings.UpdatesAndOffersOn;
      mDownloadToggle.isOn = settings.DownloadOn;   
      // The three sections are always made active on initialize, whatever the settings are.
      mUpdateAndOffer.SetActive(true);
      mSubMenuPermission.SetActive(true);
      mSectionButtons.SetActive(true);
    }

    public void SetDisplayedInfo(string version)
    {      
      mGameVersion.text = version;
      // The localized prefix is followed by the short ID, then by the server keywords code as at
      // least four uppercase hex digits, so a code of 255 shows as (00FF).
      mSupportID.text = string.Format(LocalizationManager.GetLocal("OPTION_SUPPORT_ID_TEXT") + " {0} ({1:X4})", TaldavexSingleton.Context.CurrentUser.Get().ShortSwrveID.Get().ToString(), SimpleDownloadController.ServerKeywordsCode);
    }

    public void OnCloseClicked()
    {
      Presenter.Close();
    }

    public void OnMusicToggle()
    {
      Presenter.OnMusicToggle(mMusicToggle.isOn);
      MasterAudio.PlaySoundAndForget("Option_Switch");
    }

    public void OnSoundToggle()
    {
      Presenter.OnSoundToggle(mSoundToggle.isOn);
      MasterAudio.PlaySoundAndForget("Option_Switch");
    }

    public void OnNotificationsToggle()
    {
      Presenter.OnNotificationsToggle(mNotificationsToggle.isOn);
      MasterAudio.PlaySoundAndForget("Option_Switch");
    }

    public void OnUpdatesAndOffersToggle()
    {
      Presenter.OnUpdatesAndOffersToggle(mUpdatesAndOffersToggle.isOn);
      MasterAudio.PlaySoundAndForget("Option_Switch");
    }

    public void OnDownloadToggle()
    {
      Presenter.OnDownloadToggle(mDownloadToggle.isOn);
      MasterAudio.PlaySoundAndForget("Option_Switch");
    }

    public void OnBugReportClick()
    {
      Presenter.OnBugReportClick();
    }

    public void OnLegalInfoClicked()
    {
      Presenter.OnLegalInfoClicked();
    }

    public void OnVisitFacebookClick()
    {
      Presenter.OnVisitFacebookClick();
    }

    public void OnTechnicalInfoClick()
    {
      Presenter.OnTechnicalInfoClicked();
    }
  }
}
