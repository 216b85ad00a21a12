/*
 * Counts a Text from baseAmount to targetAmount as an integer tween after a delay. It rewrites the
 * text with thousands separators on every update.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class IncrementText : AbstractAnimation {
    public float delay;
    public float incrementTime;
    public int baseAmount;
    public int targetAmount;

    private Text cachedText;
    private Tween currentTween;
    private int currentAmount;

    void Awake()
    {
        cachedText = gameObject.GetComponent<Text>();
    }

    void OnEnable()
    {
        if (currentTween != null)
            currentTween.Kill();
        // The start value is written at once, so the text is right during the delay.
        cachedText.text = baseAmount.ToStringWithThousandsSeparator();
        currentAmount = baseAmount;
        currentTween = DOTween.To(() => currentAmount, x => currentAmount = x, targetAmount, incrementTime * speedMultiplier).SetDelay(delay * speedMultiplier).OnUpdate(() => cachedText.text = currentAmount.ToStringWithThousandsSeparator());    
    }
}
