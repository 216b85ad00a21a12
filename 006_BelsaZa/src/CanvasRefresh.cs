using UnityEngine;

/// <summary>UGUI bug when layout is not updated and disappear if being refreshed </summary>
public static class CanvasRefresh
{
    // NOTE: => Attempt to scale by 0.5 then back, to make the canvas refresh.. 
    public static void ForceRefresh(this Canvas canvas)
    {
        var scale = canvas.scaleFactor;
        // The scale has to actually change before being restored; assigning the same value alone
        // would not trigger the rebuild.
        canvas.scaleFactor *= 0.5f;
        canvas.scaleFactor = scale;
    }
}
