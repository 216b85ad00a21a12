using System;
using UnityEngine;

/// <summary>
/// Calls back when the network comes back: every registered callback runs each time
/// NetworkStatusWatcher goes from None to Full. The status is read once per frame by a hidden
/// object that lives across scenes.
/// </summary>
public static class ConnectionDetector
{
    private static Action sOnConnectionFound = () => { };
    private static Watcher sWatcher;

    public static void RegisterOnConnectionFoundCallback(Action callback)
    {
        sOnConnectionFound += callback;

        if (sWatcher == null)
        {
            GameObject watcherObject = new GameObject("ConnectionDetector");
            UnityEngine.Object.DontDestroyOnLoad(watcherObject);
            sWatcher = watcherObject.AddComponent<Watcher>();
        }
    }

    private class Watcher : MonoBehaviour
    {
        private NetworkStatusWatcher.Status mLastStatus;

        void Awake()
        {
            mLastStatus = NetworkStatusWatcher.NetworkStatus;
        }

        void Update()
        {
            NetworkStatusWatcher.Status status = NetworkStatusWatcher.NetworkStatus;
            if (mLastStatus == NetworkStatusWatcher.Status.None && status == NetworkStatusWatcher.Status.Full)
            {
                sOnConnectionFound();
            }
            mLastStatus = status;
        }
    }
}
