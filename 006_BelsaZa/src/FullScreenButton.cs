/*
 * Button that triggers fullscreen on pointer press, not on click.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FullScreenButton : Button 
{
    public override void OnPointerDown(PointerEventData eventData)
    {
        FullscreenWrapper.TriggerFullscreen();
    }
}
