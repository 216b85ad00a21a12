/*
 * Holds a serialized vertical text offset, default 3, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode] //-- DONT DELETE ME --//
public class TextVerticalFix : MonoBehaviour
{
    [SerializeField]
    private int TextYOffset = 3;
}
