using System;
using UnityEngine;
using CoreEngine;
using TaldavexApi.Users;

/// <summary>
/// This is created to manage any UI invoked or triggered event. We can handle single Mouse Down / Up Event Here. We can also handle Double Click Here. Multi-touch and Hold Touch can also be processed or handled here.
/// - Customization can persist otherwise. 
/// </summary>
/// <remarks>
/// Event Manager properties resets per Frame when LateUpdate() occurs / is called. 
/// </remarks>
public class UIEventManager : PersistentRAIISingleton<UIEventManager>
{
	/// <summary>
	/// Returns Current Event being Processed.
	/// </summary>
    public static UIEvent CurrentEvent
    {
        // Null when no event has been logged since the last LateUpdate of this manager.
        get { return RAIISingleton<UIEventManager>.Instance.mCurrentEvent; }
    }

	/// <summary>
	/// Logs the event that triggered.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="mousePosition">Mouse position.</param>
    public static void LogEvent(GameObject sender, Vector2 mousePosition)
    {
        // Holds only one event. A later call in the same frame replaces the earlier one.
        UIEvent newEvent = new UIEvent(sender, mousePosition);
        RAIISingleton<UIEventManager>.Instance.mCurrentEvent = newEvent;
    }

    /// <summary>
    /// Logs the event at the current mouse position.
    /// </summary>
    public static void LogEvent(GameObject sender)
    {
        LogEvent(sender, Input.mousePosition);
    }


    /// <summary>
    /// Clearing here limits an event logged during Update to the rest of that frame. Scripts
    /// reading it in their own LateUpdate may or may not see it, since LateUpdate order between
    /// scripts is not fixed.
    /// </summary>
    private void LateUpdate()
    {
        //reset Once LateUpdate is called:
        if (mCurrentEvent != null)
            mCurrentEvent = null;
    }

    //Current Event Being processed.
    private UIEvent mCurrentEvent;
}
