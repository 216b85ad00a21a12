/*
 * Clears the sibling Image's sprite reference when this component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlushImageReference : MonoBehaviour
{
    public void OnDestroy()
    {
        GetComponent<Image>().sprite = null;
    }
}
