/*
 * Supplies the text for a bundle pack sold for cash: the target bundle id plus a title and
 * description in six languages, each filled from its own config resource. GetTitle and
 * GetDescription pick the field for the current UI language on each call, so a language change
 * shows up without reloading. ImageName always returns an empty string, unlike the energy bundle
 * config that implements the same interface.
 */
using UnityEngine;

public sealed class MarketCashBundlePackConfig : SwrveConfig, IBundlePackConfig
{
    #region members

    #region excelize

    [SwrveResource("TargetBundle")]
    [SerializeField]
    string mTargetBundle = string.Empty;

    /// <summary>
    /// Every localized field defaults to an empty string, so a language left blank in config shows
    /// empty text and does not fall back to English.
    /// </summary>
    [SwrveResource("Title_FR")]
    [SerializeField]
    string mTitle_FR = string.Empty;
    [SwrveResource("Description_FR")]
    [SerializeField]
    string mDescription_FR = string.Empty;

    [SwrveResource("Title_EN")]
    [SerializeField]
    string mTitle_EN = string.Empty;
    [SwrveResource("Description_EN")]
    [SerializeField]
    string mDescription_EN = string.Empty;

    [SwrveResource("Title_IT")]
    [SerializeField]
    string mTitle_IT = string.Empty;
    [SwrveResource("Description_IT")]
    [SerializeField]
    string mDescription_IT = string.Empty;

    [SwrveResource("Title_ES")]
    [SerializeField]
    string mTitle_ES = string.Empty;
    [SwrveResource("Description_ES")]
    [SerializeField]
    string mDescription_ES = string.Empty;

    [SwrveResource("Title_DE")]
    [SerializeField]
    string mTitle_DE = string.Empty;
    [SwrveResource("Description_DE")]
    [SerializeField]
    string mDescription_DE = string.Empty;

    [SwrveResource("Title_PT")]
    [SerializeField]
    string mTitle_PT = string.Empty;
    [SwrveResource("Description_PT")]
    [SerializeField]
    string mDescription_PT = string.Empty;
    #endregion

    #endregion

    #region getters
    public string TargetBundle
    {
        get { return mTargetBundle; }
    }

    public string ImageName
    {
        // This pack type has no image resource, so callers always receive an empty name.
        get { return string.Empty; }
    }

    public string GetTitle()
    {
        switch (LocalizationManager.CurrentUILanguage)
        {
            case LanguageManager.LanguageList.fr:
                return mTitle_FR;
            case LanguageManager.LanguageList.en:
                return mTitle_EN;
            case LanguageManager.LanguageList.it:
                return mTitle_IT;
            case LanguageManager.LanguageList.es:
                return mTitle_ES;
            case LanguageManager.LanguageList.de:
                return mTitle_DE;
            case LanguageManager.LanguageList.pt:
                return mTitle_PT;
            // Any UI language other than the six handled here gets the English title.
            default:
                return mTitle_EN;
        }
    }

    public string GetDescription()
    {
        switch (LocalizationManager.CurrentUILanguage)
        {
            case LanguageManager.LanguageList.fr:
                return mDescription_FR;
            case LanguageManager.LanguageList.en:
                return mDescription_EN;
            case LanguageManager.LanguageList.it:
                return mDescription_IT;
            case LanguageManager.LanguageList.es:
                return mDescription_ES;
            case LanguageManager.LanguageList.de:
                return mDescription_DE;
            case LanguageManager.LanguageList.pt:
                return mDescription_PT;
            // Uses the same English fallback as GetTitle for languages that have no case of their
            // own.
            default:
                return mDescription_EN;
        }
    }
    #endregion
}
