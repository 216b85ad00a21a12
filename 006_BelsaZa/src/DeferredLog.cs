using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Log messages from any thread, written to the engine log on the main thread: messages are queued
/// and a pump object made by Init writes them out each frame.
/// </summary>
public static class DeferredLog
{
    private static readonly Queue<KeyValuePair<bool, string>> mPending = new Queue<KeyValuePair<bool, string>>();
    private static Pump mPump;

    /// <summary>
    /// Makes the pump, once; it is kept across scene loads. Call it from the main thread.
    /// </summary>
    public static void Init()
    {
        if (mPump != null)
        {
            return;
        }
        var go = new GameObject("DeferredLog");
        Object.DontDestroyOnLoad(go);
        mPump = go.AddComponent<Pump>();
    }

    public static void Log(string message)
    {
        Enqueue(false, message);
    }

    public static void LogError(string message)
    {
        Enqueue(true, message);
    }

    private static void Enqueue(bool isError, string message)
    {
        lock (mPending)
        {
            mPending.Enqueue(new KeyValuePair<bool, string>(isError, message));
        }
    }

    private class Pump : MonoBehaviour
    {
        private void Update()
        {
            lock (mPending)
            {
                while (mPending.Count > 0)
                {
                    var entry = mPending.Dequeue();
                    if (entry.Key)
                    {
                        Debug.LogError(entry.Value);
                    }
                    else
                    {
                        Debug.Log(entry.Value);
                    }
                }
            }
        }
    }
}
