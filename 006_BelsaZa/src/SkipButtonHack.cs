/*
 * Swaps two buttons with this component's active state: enabling it hides buttonToDisable and
 * shows buttonToEnable, and disabling it reverses the swap.
 */
using UnityEngine;


public class SkipButtonHack : MonoBehaviour
{
    [SerializeField]
    GameObject buttonToDisable;
    [SerializeField]
    GameObject buttonToEnable;

    private void OnEnable()
    {
        buttonToDisable.SetActive(false);
        buttonToEnable.SetActive(true);
    }

    private void OnDisable()
    {
        buttonToDisable.SetActive(true);
        buttonToEnable.SetActive(false);
    }
}
