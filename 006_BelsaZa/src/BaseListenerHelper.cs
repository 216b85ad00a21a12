using System;

/// <summary>
/// The answers to the in-app message last sent: InitInAppCallback says what to do when the
/// player clicks it, dismisses it or it is shown (no in-app message service in this build
/// answers). The investigation menu sends at most one message per visit, and only once it has
/// been through one visit already.
/// </summary>
public static class BaseListenerHelper
{
    private static Action sOnClicked;
    private static Action sOnDismissed;
    private static Action sOnShown;

    /// <summary>
    /// Set by the investigation menu once its first visit has run.
    /// </summary>
    public static bool IsInvestigationMenuActionReady { get; set; }

    public static void InitInAppCallback(Action onClicked, Action onDismissed, Action onShown)
    {
        sOnClicked = onClicked;
        sOnDismissed = onDismissed;
        sOnShown = onShown;
    }

    public static void ResetCallback()
    {
        sOnClicked = null;
        sOnDismissed = null;
        sOnShown = null;
    }

    public static bool IsReadyForReception()
    {
        return IsInvestigationMenuActionReady;
    }
}
