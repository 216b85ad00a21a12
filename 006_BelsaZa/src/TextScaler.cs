/*
 * Sets the sibling Text's font size once at start from the screen profile: Big_16x9 and HDWide use
 * FontSize16_9, every other profile uses FontSize4_3.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextScaler : MonoBehaviour
{
    [SerializeField] int FontSize4_3 = 0;
    [SerializeField] int FontSize16_9 = 0;

    void Start()
    {
        Text lText = GetComponent<Text>();

        ScreenProfileHelper.Profile lProfile = ScreenProfileHelper.ScreenProfile();

        if (lProfile == ScreenProfileHelper.Profile.Big_16x9 || lProfile == ScreenProfileHelper.Profile.HDWide)
        {
            lText.fontSize = FontSize16_9;
        }
        else
        {
            lText.fontSize = FontSize4_3;
        }
    }
}
