/*
 * Turns input on the scene's EventSystem off or on through a static lock flag. The singleton
 * instance applies that flag whenever it changes and after each level load.
 */
using UnityEngine;
using CoreEngine;
using UnityEngine.EventSystems;

public class EventSystemLock : PersistentRAIISingleton<EventSystemLock>
{
    private static bool         mEventSystemLocked = false;
    private static EventSystem  mCurrentEventSystem;

    static public void Lock()
    {
        mEventSystemLocked = true;

        Instance.RefreshEventSystemLock();
    }

    static public void Unlock()
    {
        mEventSystemLocked = false;

        Instance.RefreshEventSystemLock();
    }

    public void OnLevelWasLoaded(int level)
    {
        RefreshEventSystemLock();
    }

    /// <summary>
    /// Unity's == reports a destroyed EventSystem as null, so after a scene change the cached
    /// reference is replaced by EventSystem.current. If no EventSystem exists, the flag waits for
    /// the next refresh.
    /// </summary>
    private void RefreshEventSystemLock()
    {
        if (mCurrentEventSystem == null)
        {
            mCurrentEventSystem = EventSystem.current;
        }

        if (mCurrentEventSystem == null)
        {
            return;
        }

        mCurrentEventSystem.enabled = !mEventSystemLocked;
    }
}
