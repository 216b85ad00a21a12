/*
 * On wake, disables the attached EventTrigger and enables the assigned Button, so input goes
 * through that Button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BreakDownButton : MonoBehaviour
{
    public Button iOsButton;

    public void Awake()
    {
        GetComponent<EventTrigger>().enabled = false;
        iOsButton.enabled = true;
    }
}
