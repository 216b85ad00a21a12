/*
 * Two-button toggle: only one of Checked and Unchecked is active at a time, and the state is read
 * from whether Checked is active. Clicking either button calls Switch, which flips isOn and then
 * fires OnToggle with the new state. Setting isOn shows one button and hides the other, moves
 * LayoutContainer under the visible button and plays the "SelectBooster" clip forward or backward.
 * Calls are ignored while IsInteractable is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
    public Button Unchecked;
    public Button Checked;
    public GameObject LayoutContainer;

    public bool IsInteractable
    {
        get { return mIsInteractable; }
        set
        {
            if (value == mIsInteractable)
                return;

            // Only the Button components are enabled or disabled here; their GameObjects stay
            // active.
            Checked.enabled = value;
            Unchecked.enabled = value;

            mIsInteractable = value;
        }
    }

    // Controls the State of the button.
    public bool isOn
    {
        get { return Checked != null && Checked.gameObject.activeSelf; }
        set
        {
            // Writes to isOn are dropped while not interactable, even when they come from other
            // code rather than a click.
            if (!mIsInteractable == true)
                return;

            if (value == true)
            {
                Checked.gameObject.SetActive(true);
                Unchecked.gameObject.SetActive(false);

                // LayoutContainer is moved only in play mode, and only if it is assigned.
                if (Application.isPlaying && LayoutContainer != null)
                {
                    ChangeLayoutParent(Checked.transform);
                }
                
                // This requires an Animation component on the same object with a clip named
                // "SelectBooster".
                GetComponent<Animation>()["SelectBooster"].speed = 1.0f;
                GetComponent<Animation>().Play("SelectBooster");
            }
            else
            {
                Checked.gameObject.SetActive(false);
                Unchecked.gameObject.SetActive(true);

                if (Application.isPlaying && LayoutContainer != null)
                {
                    ChangeLayoutParent(Unchecked.transform);
                }

                // To play the clip in reverse, its time is set to its length and its speed to -1,
                // so it runs from the end back to the start.
                GetComponent<Animation>()["SelectBooster"].time = GetComponent<Animation>()["SelectBooster"].length;
                GetComponent<Animation>()["SelectBooster"].speed = -1.0f;
                GetComponent<Animation>().Play("SelectBooster");
            }
        }
    }

    /// <summary>
    /// Notifier.
    /// Invoke.
    /// </summary>
    public UnityEngine.UI.Toggle.ToggleEvent OnToggle;

    private void Awake()
    {
        Checked.onClick.AddListener(Switch);
        Unchecked.onClick.AddListener(Switch);
    }

    // Switcher
    public void Switch()
    {
        if (!mIsInteractable)
            return;

        // OnToggle receives the state after the flip.
        isOn = !isOn;

        if (OnToggle != null)
            OnToggle.Invoke(isOn);
    }

    private void ChangeLayoutParent(Transform newParent)
    {
        LayoutContainer.transform.SetParent(newParent);
        // SetParent keeps the world transform by default, which can change localScale. Resetting
        // it to one makes the container match the new parent's scale.
        LayoutContainer.transform.localScale = Vector3.one;

    }

    private bool mIsInteractable = true;
}
