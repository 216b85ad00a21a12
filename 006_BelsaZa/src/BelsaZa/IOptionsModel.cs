/*
 * Model contract for the options screen. It supplies the initial settings for
 * IOptionsView.Initialize and the version text for SetDisplayedInfo, and toggles music, sound,
 * notifications, offers and download. It also reports a problem, opens the legal and Facebook
 * pages, copies the support id and saves local settings.
 */
using System;

namespace BelsaZa
{
    public interface IOptionsModel : IDisposable, IGUIModel
    {
        OptionsPresenter.BaseSettings InitialSettings ();

        void ToggleMusic (bool on);

        void ToggleSound (bool on);

        void ToggleNotifications (bool on);

        void ToggleUpdatesAndOffers (bool on);

        void ToggleDownload (bool on);

        void ReportProblem ();

        void OpenLegalInfoPage ();

        void OpenFacebookPage ();

        string GetGameVersionLabelContent ();

        void CopySupportIdToClipboard ();

        void SaveLocalSettings ();
    }
}
