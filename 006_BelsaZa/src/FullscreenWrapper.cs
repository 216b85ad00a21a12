using UnityEngine;

public class FullscreenWrapper
{
    /// <summary>
    /// Static fullscreen entry point with an empty body, so calling it does nothing.
    /// </summary>
    public static void TriggerFullscreen()
    {
    }
}
