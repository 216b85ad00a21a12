/*
 * On each enable, slides this RectTransform in from the left back to the position it had when
 * enabled, then disables this component.
 */
using UnityEngine;
using DG.Tweening;

public class MoveStretched : MonoBehaviour
{
    public float moveTime;
    private RectTransform cachedRectTransform;

    void Awake()
    {
        cachedRectTransform = gameObject.GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        Vector2 fullScreenPosition = cachedRectTransform.anchoredPosition;
        // Shifts it left by its own width; for example, width 800 at x 0 starts at x -800.
        cachedRectTransform.anchoredPosition = new Vector2(-cachedRectTransform.rect.width,cachedRectTransform.anchoredPosition.y);

        DOTween.To(()=> (Vector2)cachedRectTransform.anchoredPosition, x => cachedRectTransform.anchoredPosition = x, fullScreenPosition, moveTime).OnComplete(()=>
        {
            enabled = false;
        });
    }
}
