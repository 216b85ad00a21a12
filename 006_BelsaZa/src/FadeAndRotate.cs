/*
 * Plays a one-shot spin on a UI element: it fades the first child Graphic in, rotates it around Z
 * from originalRotation to targetRotation, and fades it out at the end. It then fires onComplete
 * and deactivates the GameObject. Deactivation runs OnDisable, which restores the start rotation
 * and zero alpha, so the next activation starts from the same state. Re-enabling first kills any
 * tweens still running from an earlier play.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class FadeAndRotate : AbstractAnimation {
    public float delay;
    public float fadeInTime;
    public float fadeOutTime;
    public float rotationTime;
    public float originalRotation;
    public float targetRotation;
    public UnityEvent onComplete;
    
    private Graphic graphic;
    private RectTransform cachedRectTransform;

    private Tween rotationTween;
    private Tween fadeInTween;
    private Tween fadeOutTween;

    private float currentRotation;

    void Awake()
    {
        graphic = gameObject.GetComponentInChildren<Graphic>();
        cachedRectTransform = gameObject.GetComponent<RectTransform>();

        if (graphic != null)
            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0f);
    }

    void OnEnable()
    {
        if (rotationTween != null)
            rotationTween.Kill();
        if (fadeInTween != null)
            fadeInTween.Kill();
        if (fadeOutTween != null)
            fadeOutTween.Kill();
        if (graphic != null)
        {
            fadeInTween = DOTween.To(() => graphic.color, x => graphic.color = x, new Color(graphic.color.r, graphic.color.g, graphic.color.b, 1), fadeInTime * speedMultiplier).SetDelay(delay * speedMultiplier);
            // The fade-out delay makes it end when the rotation ends: with delay 0.5, rotationTime
            // 2 and fadeOutTime 0.4, it starts at 2.1 and finishes at 2.5, before speedMultiplier
            // scaling.
            fadeOutTween = DOTween.To(() => graphic.color, x => graphic.color = x, new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0), fadeOutTime * speedMultiplier).SetDelay((rotationTime - fadeOutTime + delay) * speedMultiplier);
        }

        currentRotation = originalRotation;
        // Rotation is tweened as a float and applied as a Z Euler angle on each update, so a span
        // beyond 360 shows as full turns.
        rotationTween = DOTween.To(() => currentRotation, x => currentRotation = x, targetRotation, rotationTime * speedMultiplier).SetDelay(delay * speedMultiplier).OnUpdate(() => 
        {
            cachedRectTransform.localRotation = Quaternion.Euler(0f, 0f, currentRotation);
        }).OnComplete(() =>
        {
            onComplete.Invoke();
            gameObject.SetActive(false);
        });
    }

    void OnDisable()
    {
        cachedRectTransform.localRotation = Quaternion.Euler(0f, 0f, originalRotation);
        if (graphic != null)
            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0f);
    }
}
