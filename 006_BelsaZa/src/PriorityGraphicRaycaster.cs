/*
 * Lets the inspector-set Priority decide this raycaster's order among the event system's
 * raycasters.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriorityGraphicRaycaster : GraphicRaycaster {
    public int Priority;

    public override int sortOrderPriority 
    {
        get
        {
            return Priority;
        }
    }
}
