/*
 * Supplies the text and image for an energy bundle pack: the target bundle id, an image name, and
 * a title and description in six languages, each loaded from its own config resource. GetTitle and
 * GetDescription read LocalizationManager.CurrentUILanguage on every call and return the matching
 * field, using English for any other language. It behaves like the cash bundle config, except that
 * ImageName is read from config and is not always empty.
 */
using UnityEngine;

public sealed class MarketEnergyBundlePackConfig : SwrveConfig, IBundlePackConfig
{
    #region members

    #region excelize

    [SerializeField]
    [SwrveResource("TargetBundle")]
    string mTargetBundle = string.Empty;

    /// <summary>
    /// ImageName returns this value unchanged, and an unset resource leaves the empty default.
    /// </summary>
    [SwrveResource("ImageName")]
    [SerializeField]
    string mImageName = string.Empty;

    /// <summary>
    /// Localized fields default to empty, so a blank translation yields empty text and does not
    /// fall back to English.
    /// </summary>
    [SerializeField]
    [SwrveResource("Title_FR")]
    string mTitle_FR = string.Empty;
    [SwrveResource("Description_FR")]
    [SerializeField]
    string mDescription_FR = string.Empty;

    [SerializeField]
    [SwrveResource("Title_EN")]
    string mTitle_EN = string.Empty;
    [SerializeField]
    [SwrveResource("Description_EN")]
    string mDescription_EN = string.Empty;

    [SwrveResource("Title_IT")]
    [SerializeField]
    string mTitle_IT = string.Empty;
    [SerializeField]
    [SwrveResource("Description_IT")]
    string mDescription_IT = string.Empty;

    [SwrveResource("Title_ES")]
    [SerializeField]
    string mTitle_ES = string.Empty;
    [SwrveResource("Description_ES")]
    [SerializeField]
    string mDescription_ES = string.Empty;

    [SerializeField]
    [SwrveResource("Title_DE")]
    string mTitle_DE = string.Empty;
    [SerializeField]
    [SwrveResource("Description_DE")]
    string mDescription_DE = string.Empty;

    [SerializeField]
    [SwrveResource("Title_PT")]
    string mTitle_PT = string.Empty;
    [SerializeField]
    [SwrveResource("Description_PT")]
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
        get { return mImageName; }
    }

    public string GetTitle()
    {
        // The language is read fresh on every call, so the result follows the current UI language
        // and not the one set at load time.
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
            // Languages without their own case get the English title.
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
            // Languages without their own case get the English description.
            default:
                return mDescription_EN;
        }
    }

    #endregion
}
