/*
 * On enable, tweens the second image to opaque white, then, once that completes, fades the first
 * image to transparent white, each over time seconds.
 */
using UnityEngine;
using DG.Tweening;

public class CrossFadeImages : MonoBehaviour
{
    public UnityEngine.UI.RawImage firstImage;
    public UnityEngine.UI.RawImage secondImage;
    public float time;

    void OnEnable()
    {
        DOTween.To(()=> secondImage.color, x => secondImage.color = x, Color.white, time).OnComplete(() =>
        {
            DOTween.To(()=> firstImage.color, x => firstImage.color = x, new Color(1,1,1,0), time);
        });
    }
}
