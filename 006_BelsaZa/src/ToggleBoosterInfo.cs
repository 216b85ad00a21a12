/*
 * Flips a flag on each click and shows or hides the booster info panel to match. Hover does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleBoosterInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject mBoosterInfoPanel;

    private bool mIsToggled;

	public void OnToggleClick()
    {
        this.mIsToggled = !this.mIsToggled;
        this.mBoosterInfoPanel.SetActive(this.mIsToggled);
    }

    public void OnToggleHover()
    {
        
    }
}
