/*
 * Implements the options model without touching stored settings. Each toggle and button writes one
 * line to the Unity console, and InitialSettings returns a new BaseSettings with all five flags
 * on. The version label is built from fixed strings. SaveLocalSettings and Dispose do nothing.
 * OptionsView names this class in its MockModelAttribute, and OptionsPresenter calls it through
 * IOptionsModel exactly as it calls OptionsModel.
 */
using UnityEngine;

using System;
using SaveData;

namespace BelsaZa
{
  public sealed class MockOptionModel : IDisposable, IGUIModel, IOptionsModel
  {
    public MockOptionModel()
    {    
    }

    public OptionsPresenter.BaseSettings InitialSettings()
    {
        return new OptionsPresenter.BaseSettings();
    }

    public void ToggleMusic(bool on)
    {
      LogTogglePlaceholder("music", on);
    }

    public void ToggleSound(bool on)
    {
      LogTogglePlaceholder("sound", on);
    }

    public void ToggleNotifications(bool on)
    {
      LogTogglePlaceholder("notifications", on);
    }

    public void ToggleUpdatesAndOffers(bool on)
    {
      LogTogglePlaceholder("updates and offers", on);
    }

    public void ToggleDownload(bool on)
    {
      LogTogglePlaceholder("download", on);
    }

    public void ReportProblem()
    {
      LogButtonPlaceholder("Report problem");
    }

    public void OpenLegalInfoPage()
    {
      LogButtonPlaceholder("Legal informations");
    }

    public void OpenFacebookPage()
    {
      LogButtonPlaceholder("Visit our Facebook");
    }

    /// <summary>
    /// Puts a fixed version string into a fixed template instead of reading app info or
    /// localization.
    /// </summary>
    public string GetGameVersionLabelContent()
    {
      var formatedVersionMessage = "Dexter version {0}";
      var versionWithDate = "1.1.1b";
      return string.Format(formatedVersionMessage, versionWithDate);
    }

    public void CopySupportIdToClipboard()
    {
      LogButtonPlaceholder("Copy support ID");
    }

    public void SaveLocalSettings()
    {
    }

    void LogButtonPlaceholder(string option)
    {
      Debug.Log("Clicked on '" + option + "' button.");
    }

    /// <summary>
    /// Writes ON or OFF after the option name, so ("music", true) logs "Toggled music: ON" and
    /// ("music", false) logs "Toggled music: OFF".
    /// </summary>
    void LogTogglePlaceholder(string option, bool on)
    {
      if (on)
      {
        Debug.Log("Toggled " + option + ": ON");
      }
      else
      {
        Debug.Log("Toggled " + option + ": OFF");
      }
    }

    public void Dispose()
    {
    }
  }
}
