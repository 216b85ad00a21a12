/*
 * Tweens the transform's local scale from scaleFrom to targetScale after a delay. It restarts on
 * every enable and kills any earlier tween first.
 */
using UnityEngine;
using DG.Tweening;

public class Scale : AbstractAnimation {
    public float delay;
    public float scaleTime;
    public Vector3 scaleFrom;
    public Vector3 targetScale;
    public bool yoYo;
    public bool loopInfinite;

    private Tween currentTween;

    void OnEnable()
    {
        if (currentTween != null)
            currentTween.Kill();
        transform.localScale = scaleFrom;
        // Yoyo loops return to scaleFrom. Two loops go out and back in twice scaleTime, while
        // int.MaxValue loops keep the scale pulsing and leave the component enabled.
        if (loopInfinite)
            currentTween = transform.DOScale(targetScale, scaleTime * speedMultiplier).SetDelay(delay * speedMultiplier).SetLoops(int.MaxValue, LoopType.Yoyo).OnComplete(() => { enabled = false; });
        else if (yoYo)
            currentTween = transform.DOScale(targetScale, scaleTime * speedMultiplier).SetDelay(delay * speedMultiplier).SetLoops(2, LoopType.Yoyo).OnComplete(() => { enabled = false; });
        else
            currentTween = transform.DOScale(targetScale, scaleTime * speedMultiplier).SetDelay(delay * speedMultiplier).OnComplete(() => { enabled = false; });    
    }
}
