/*
 * Backs the options screen with the current settings object. InitialSettings copies the five
 * stored flags into a BaseSettings for the view, each toggle writes its flag at once, and
 * SaveLocalSettings persists them when the presenter closes the screen. The class also builds the
 * problem report link, opens the legal and social pages from config, formats the localized version
 * label and copies the support ID to the clipboard.
 */
using System;
using SaveData;
using UnityEngine;

namespace BelsaZa
{
  public sealed class OptionsModel : IDisposable, IGUIModel, IOptionsModel
  {
    const string VersionLocalId = "OPTION_LABEL_VERSION";

    public OptionsModel()
    {
    }

    public OptionsPresenter.BaseSettings InitialSettings()
    {
      var settings = new OptionsPresenter.BaseSettings();

      var localSettings = TaldavexSingleton.Context.CurrentSettings.Get();
      // Each flag comes from the current local settings and replaces the all-true default in
      // BaseSettings.
      settings.MusicOn = localSettings.MusicOn.Get();
      settings.SoundOn = localSettings.SoundOn.Get();
      settings.NotificationOn = localSettings.NotificationsOn.Get();
      settings.UpdatesAndOffersOn = localSettings.UpdatesAndOffersOn.Get();
      settings.DownloadOn = localSettings.DownloadOn.Get();

      return settings;
    }

    public void ToggleMusic(bool on)
    {
      TaldavexSingleton.Context.CurrentSettings.Get().MusicOn.Set(on);
    }

    public void ToggleSound(bool on)
    {
      TaldavexSingleton.Context.CurrentSettings.Get().SoundOn.Set(on);
    }

    public void ToggleNotifications(bool on)
    {
      TaldavexSingleton.Context.CurrentSettings.Get().NotificationsOn.Set(on);
    }

    public void ToggleUpdatesAndOffers(bool on)
    {
      TaldavexSingleton.Context.CurrentSettings.Get().UpdatesAndOffersOn.Set(on);
    }

    public void ToggleDownload(bool on)
    {
      TaldavexSingleton.Context.CurrentSettings.Get().DownloadOn.Set(on);
    }

    public void ReportProblem()
    {
      OpenProblemReportForm();
    }

    /// <summary>
    /// Static, so it can be called without an instance. Every query value is URL-escaped. The
    /// language fills both the lang and language parameters. The timestamp is local time on a
    /// 12-hour clock with an AM/PM designator. The region stays empty when no current region is
    /// available.
    /// </summary>
    public static void OpenProblemReportForm()
    {
      string lang = WWW.EscapeURL(LocalizationManager.CurrentLanguage);
      string version = WWW.EscapeURL(AppInfos.VersionAndRevision);
      string swrvi = WWW.EscapeURL(TaldavexSingleton.Context.CurrentUser.Get().ShortSwrveID.Get());
      string device = WWW.EscapeURL(SystemInfo.deviceModel);
      string os = WWW.EscapeURL(SystemInfo.operatingSystem);
      string dt = WWW.EscapeURL(DateTime.Now.ToString("yyyy/MM/dd h:mm tt"));
      string IsFacebookLogged = WWW.EscapeURL("No");
      if (TaldavexSingleton.Context.IsFacebook == true)
      {
        IsFacebookLogged = WWW.EscapeURL("Yes");
      }

      var region = string.Empty;

      if(System.Globalization.RegionInfo.CurrentRegion != null)
        region = WWW.EscapeURL(System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName);

      var url = string.Format("http://www.support.example/private/dexter_support/?lang={0}&product=Dexter&version={1}&supportid={2}&language={0}&device={3}&OS={4}&datetime={5}&facebookconnected={6}&region={7}",lang, version, swrvi, device, os, dt, IsFacebookLogged, region);

      // The link is built in every case, but the web view opens only with full network status;
      // otherwise a connection failure dialog is shown.
      if(NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
      {
        var noInternentConnexionModel = new InternetConnexionFailModel();

        GUIManager.ShowUI<InternetConnexionFailView>(noInternentConnexionModel, () => { }, true, null, true, false).Done();
      }
      else
      {
        EtceteraWrapper.showWebView("FEEDBACK", url, false);
      }
    }

    public void OpenLegalInfoPage()
    {
      SwrveConfig.Get<UrlsConfig>().OpenLegalDisclaimerUrl();
    }

    public void OpenFacebookPage()
    {
      SwrveConfig.Get<UrlsConfig>().OpenFacebookPageUrl();
    }

    public string GetGameVersionLabelContent()
    {
      string localizedVersionMessage = LocalizationManager.GetLocal(VersionLocalId);
      string gameVersionAndDate = AppInfos.VersionAndRevision;
      // The version and revision replace {0} in the localized template. If the template has no
      // {0}, it is returned unchanged.
      localizedVersionMessage = string.Format(localizedVersionMessage, gameVersionAndDate);
      return localizedVersionMessage;
    }

    public void CopySupportIdToClipboard()
    {
      string swriId = TaldavexSingleton.Context.CurrentUser.Get().ShortSwrveID.Get();
      ClipboardUtils.Copy("ID: " + swriId);
    }

    public void SaveLocalSettings()
    {
      TaldavexSingleton.Context.SaveLocalSettings();
    }

    public void Dispose()
    {
    }
  }
}
