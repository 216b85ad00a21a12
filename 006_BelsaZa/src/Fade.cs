/*
 * On enable, tweens the color of this object's UI Graphic to targetColor over time seconds, after
 * waiting delay seconds.
 */
using UnityEngine;
using DG.Tweening;

public class Fade : NamedMonoBehaviour
{
    public Color targetColor;
    public float time;
    public float delay;

    void OnEnable()
    {
        UnityEngine.UI.Graphic graphic = GetComponent<UnityEngine.UI.Graphic>();

        DOTween.To(()=> graphic.color, x => graphic.color = x, targetColor, time).SetDelay(delay);
    }
}
