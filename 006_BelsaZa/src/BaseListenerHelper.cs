using System;

/// <summary>
/// The answers to the in-app message last sent: InitInAppCallback says what to do when the
/// player clicks it, dismisses it or it is shown; no in-app message service in this build
/// answers, so the callbacks are not kept. The investigation menu sends at most one message per
/// visit, and only once it has been through one visit already.
/// </summary>
public static class BaseListenerHelper
{
    /// <summary>
    /// Set by the investigation menu once its first visit has run.
    /// </summary>
    public static bool IsInvestigationMenuActionReady { get; set; }

    public static void InitInAppCallback(Action onClicked, Action onDismissed, Action onShown)
    {
    }

    public static void ResetCallback()
    {
    }

    public static bool IsReadyForReception()
    {
        return IsInvestigationMenuActionReady;
    }
}
