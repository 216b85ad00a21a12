/*
 * Fills the sibling Text component with localised text at Start, using the desktop id instead of
 * the default one when it is set and the platform is not mobile.
 */
using UnityEngine;
using UnityEngine.UI;

public class Localizer : MonoBehaviour
{
    [SerializeField]
    string mLocalId;

    [SerializeField]
    string mDesktopLocalId;

    #region Unity Around

    void Start()
    {
        SetLocale();
    }

    #endregion Unity Around

    public string LocaleId => !string.IsNullOrEmpty(mDesktopLocalId) && !PlatformConfig.IsMobile
        ? mDesktopLocalId
        : mLocalId;

    public void SetLocale()
    {
        var localizeText = LocalizationManager.GetLocal(LocaleId);
        GetComponent<Text>().text = localizeText;
    }
}
