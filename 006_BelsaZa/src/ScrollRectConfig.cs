using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attach this script to the ScrollRect owner, when you need to configure its sensitivity and/or position,
/// accordingly to the platform.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectConfig : MonoBehaviour
{
    [SerializeField] private bool mOverrideDefaultDesktopPosition;
    [SerializeField] private Vector2 mDesktopPosition;
    [SerializeField] private float mDesktopScrollSensitivity = 20f;
    [SerializeField] private ScrollRect.MovementType mDesktopMovementType = ScrollRect.MovementType.Clamped;

    private void Start()
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();

        // Mobile platforms keep the ScrollRect's inspector values, so only desktop gets the
        // settings below.
        if (!Application.isMobilePlatform)
        {
            scrollRect.scrollSensitivity = mDesktopScrollSensitivity;
            scrollRect.movementType = mDesktopMovementType;

            if (mOverrideDefaultDesktopPosition)
            {
                // Both components of the position are normalized, so each runs from 0 to 1.
                scrollRect.normalizedPosition = mDesktopPosition;
            }
        }
    }
}
