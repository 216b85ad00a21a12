/*
 * On enable, tweens the fillAmount of this object's UI Image linearly to targetFill over time
 * seconds, starting after delay seconds.
 */
using UnityEngine;
using DG.Tweening;

public class Fill : NamedMonoBehaviour
{
    public float targetFill;
    public float time;
    public float delay;
    private UnityEngine.UI.Image fillImage;

    void OnEnable()
    {
        fillImage = GetComponent<UnityEngine.UI.Image>();

        DOTween.To(()=> fillImage.fillAmount, x => fillImage.fillAmount = x, targetFill, time).SetDelay(delay).SetEase(Ease.Linear);
    }
}
