using UnityEngine;

/// <summary>
/// The device's network state as the game sees it: Full when the internet is reachable, None when
/// it is not.
/// </summary>
public static class NetworkStatusWatcher
{
    public enum Status
    {
        None,
        Full
    }

    public static Status NetworkStatus
    {
        get
        {
            return Application.internetReachability == NetworkReachability.NotReachable ? Status.None : Status.Full;
        }
    }
}
