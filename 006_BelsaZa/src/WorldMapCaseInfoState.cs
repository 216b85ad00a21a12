/*
 * Base for the popup's states: entering stores the parent view and activates the state's object,
 * leaving deactivates it, and the button handler does nothing unless a subclass overrides it.
 */
using UnityEngine;
using UnityEngine.UI;

using BelsaZa;

public class WorldMapCaseInfoState : MonoBehaviour
{
    [SerializeField]
    protected Button mButton;

    /// <summary>
    /// Null until the first EnterState; subclasses call back into this view from their button
    /// handlers.
    /// </summary>
    protected WorldmapCaseInfoView mParent;

    public virtual void EnterState(BelsaZa.WorldmapCaseInfoView parent)
    {
        mParent = parent;
        gameObject.SetActive(true);
    }

    public virtual void LeaveState()
    {
        gameObject.SetActive(false);
    }

    public virtual void OnButtonClicked()
    {
    }
}
