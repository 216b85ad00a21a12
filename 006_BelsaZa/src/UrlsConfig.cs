using UnityEngine;

using Match_3.Backend;
using Match_3.Gameplay;
using Match_3.Gameplay.BonusLevel;
using Match_3.Gameplay.Powerups;
using Match_3.Offers;
using Match_3.SeasonPass;
using Match_3.Themes;

/// <summary>
/// Global configuration that holds all external URL settings
/// </summary>
public class UrlsConfig : SwrveConfig
{
    /// <summary>
    /// The Eula URL key
    /// </summary>
    [SerializeField]
    [SwrveResource("EULA_Url")]
    private string mEULAUrl;

    /// <summary>
    /// The Legal disclaimer URL key
    /// </summary>
    [SerializeField]
    [SwrveResource("LegalDisclaimerUrl")]
    private string mLegalDisclaimerUrl;

    /// <summary>
    /// The facebook page URL key
    /// </summary>
    [SerializeField]
    [SwrveResource("URL_FacebookPageUrl")]
    private string mFacebookPageUrl;

    /// <summary>
    /// The format for the facebook urls for the open graph files
    /// </summary>
    [SerializeField]
    [SwrveResource("FacebookOpenGraphFileUrl")]
    private string mFacebookOpenGraphUrl;

    /// <summary>
    /// The url key for all products published on facebook
    /// </summary>
    [SerializeField]
    [SwrveResource("FacebookAllProductsUrl")]
    private string mFacebookAllProductsUrl;

    /// <summary>
    /// The CBS bundles URL
    /// </summary>
    [SerializeField]
    [SwrveResource("CBSShopURL")]
    private string mCBSShopURL;

    /// <summary>
    /// The url for the CBS shop
    /// </summary>
    public string CBSShopURL
    {
        get
        {
            return mCBSShopURL;
        }
    }

    public void OpenEULAUrl()
    {
        LocalizeAndOpenUrl(mEULAUrl);
    }

    public void OpenLegalDisclaimerUrl()
    {
        LocalizeAndOpenUrl(mLegalDisclaimerUrl);
    }

    public void OpenFacebookPageUrl()
    {
        LocalizeAndOpenUrl(mFacebookPageUrl);
    }

    private void LocalizeAndOpenUrl(string url)
    {
        // Anything short of full connectivity shows the connection-failure popup instead of the
        // web view.
        if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
        {
            BelsaZa.InternetConnexionFailModel model = new BelsaZa.InternetConnexionFailModel();
            PromiseExtensions.Done(BelsaZa.GUIManager.ShowUI<BelsaZa.InternetConnexionFailView>(model, () => { }));
        }
        else
        {
    
            // The stored URL is a format string whose {0} takes the current language; literal
            // braces elsewhere in it would make string.Format throw.
            url = string.Format(url, LocalizationManager.CurrentLanguage);
            EtceteraWrapper.showWebView("CREDITS", url, false);
        }
    }

    public string FormatFacebookOpenGraphUrl(string baseURl, string productId)
    {
        // The format uses {0} for the base URL, {1} for the product ID and {2} for the UI
        // language, which comes from CurrentUILanguage, not CurrentLanguage.
        return string.Format(mFacebookOpenGraphUrl, baseURl, productId, LocalizationManager.CurrentUILanguage);
    }

    public string FormatFacebookAllProductsUrl(string currency)
    {
        // Only {0} is filled, with the currency.
        return string.Format(mFacebookAllProductsUrl, currency);
    }
}
