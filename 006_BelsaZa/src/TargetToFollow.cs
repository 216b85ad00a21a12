/*
 * Exposes a RectTransform to follow, falling back to this object's own when none is assigned.
 */
using UnityEngine;

public class TargetToFollow : MonoBehaviour
{
    [SerializeField]
    private RectTransform mTarget;
    public RectTransform Target
    {
        get
        {
            return (mTarget == null) ? gameObject.GetComponent<RectTransform>() : mTarget;
        }
    }
}
