/*
 * Adds incrementAmount to the number shown in a Text once per enable. It then turns itself off, so
 * the next enable adds again.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Globalization;

public class IncrementTextAdditive : MonoBehaviour {
    public int incrementAmount;

    private Text cachedText;
    private System.Globalization.NumberFormatInfo mNumberFormatInfo;

    void Awake()
    {
        cachedText = GetComponent<Text>();

        mNumberFormatInfo = new NumberFormatInfo
        {
            NumberGroupSeparator = " ",
            NumberDecimalDigits = 0
        };
    }

    void OnEnable()
    {
        // The text must parse as an integer with space group separators; otherwise int.Parse
        // throws.
        int number = int.Parse(cachedText.text, NumberStyles.AllowThousands, mNumberFormatInfo);
        cachedText.text = (number + incrementAmount).ToStringWithThousandsSeparator();
        enabled = false;
    }
}
