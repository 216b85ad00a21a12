/*
 * Connects the options view to an IOptionsModel. Each view event becomes one model call, and
 * closing saves the settings before the view shuts.
 */
namespace BelsaZa
{
  public class OptionsPresenter : GUIPresenter
  {
    public OptionsPresenter()
    {
    }

    IOptionsView View { get { return mView as IOptionsView; } }
    IOptionsModel Model { get { return mModel as IOptionsModel; } }

    public override void OnViewConnected()
    {
        // The view gets its stored settings and version label before the base setup runs.
        View.Initialize(Model.InitialSettings());
        View.SetDisplayedInfo(Model.GetGameVersionLabelContent());
        base.OnViewConnected();
    }

    public void Close()
    {
      // Saved before closing so that every toggle changed while the screen was open is persisted.
      Model.SaveLocalSettings();
      (View as GUIBaseView).CloseGui();
    }

    public void OnMusicToggle(bool isOn)
    {
      Model.ToggleMusic(isOn);
    }

    public void OnSoundToggle(bool isOn)
    {
      Model.ToggleSound(isOn);
    }

    public void OnNotificationsToggle(bool isOn)
    {
      Model.ToggleNotifications(isOn);
    }

    public void OnUpdatesAndOffersToggle(bool isOn)
    {
      Model.ToggleUpdatesAndOffers(isOn);
    }

    public void OnDownloadToggle(bool isOn)
    {
      Model.ToggleDownload(isOn);
    }

    public void OnBugReportClick()
    {
      Model.ReportProblem();
    }

    public void OnLegalInfoClicked()
    {
      Model.OpenLegalInfoPage();
    }

    public void OnVisitFacebookClick()
    {
      Model.OpenFacebookPage();
    }

    public void OnTechnicalInfoClicked()
    {
      Model.CopySupportIdToClipboard();
    }

    /// <summary>
    /// Every flag defaults to on. OptionsModel overwrites the flags from stored settings, while
    /// MockOptionModel returns them unchanged.
    /// </summary>
    public class BaseSettings
    {
      public bool MusicOn = true;
      public bool SoundOn = true;
      public bool NotificationOn = true;
      public bool UpdatesAndOffersOn = true;
      public bool DownloadOn = true;     
    }
  }
}
