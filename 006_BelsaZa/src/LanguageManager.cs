/*
 * Chooses the game's language at startup and exposes it statically. On Awake it prefers a language
 * saved under the PlayerPrefs key "Language"; otherwise it maps the device's SystemLanguage to a
 * two-letter code through a lookup table and accepts it only if that code names a LanguageList
 * member, falling back to English. Because the result lives in a static field, GetCurrentLanguage
 * returns English until some instance has run Awake, and the chosen value is then shared by every
 * caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    #region Enumerations

    /// <summary>
    /// Member names double as language codes: they are matched against saved PlayerPrefs text and
    /// table codes. Count is a sentinel giving the number of real languages, used to cycle through
    /// them.
    /// </summary>
    public enum LanguageList
    {
        en,
        fr,
        it,
        es,
        de,
        pt,

        Count,
    }

    #endregion Enumerations

    private static LanguageList mCurrentLanguage = LanguageList.en;

    /// <summary>
    /// Built per instance in the constructor; many device languages map to codes with no
    /// LanguageList member, which Awake then rejects.
    /// </summary>
    Dictionary<SystemLanguage, string> mLanguageMapping;

    /// <summary>
    /// Maps each listed SystemLanguage to its two-letter code; a device language absent here, such
    /// as SystemLanguage.Unknown, fails the lookup in Awake and falls back to English.
    /// </summary>
    public LanguageManager()
    {
        mLanguageMapping = new Dictionary<SystemLanguage, string>()
        {
            {
                SystemLanguage.Afrikaans,
                "af"
            },
            {
                SystemLanguage.Arabic,
                "ar"
            },
            {
                SystemLanguage.Basque,
                "eu"
            },
            {
                SystemLanguage.Belarusian,
                "be"
            },
            {
                SystemLanguage.Bulgarian,
                "bg"
            },
            {
                SystemLanguage.Catalan,
                "ca"
            },
            {
                SystemLanguage.Chinese,
                "zh"
            },
            {
                SystemLanguage.Czech,
                "cs"
            },
            {
                SystemLanguage.Danish,
                "da"
            },
            {
                SystemLanguage.Dutch,
                "nl"
            },
            {
                SystemLanguage.English,
                "en"
            },
            {
                SystemLanguage.Estonian,
                "et"
            },
            {
                SystemLanguage.Faroese,
                "fo"
            },
            {
                SystemLanguage.Finnish,
                "fi"
            },
            {
                SystemLanguage.French,
                "fr"
            },
            {
                SystemLanguage.German,
                "de"
            },
            {
                SystemLanguage.Greek,
                "el"
            },
            {
                SystemLanguage.Hebrew,
                "he"
            },
            {
                SystemLanguage.Hungarian,
                "hu"
            },
            {
                SystemLanguage.Icelandic,
                "is"
            },
            {
                SystemLanguage.Indonesian,
                "id"
            },
            {
                SystemLanguage.Italian,
                "it"
            },
            {
                SystemLanguage.Japanese,
                "ja"
            },
            {
                SystemLanguage.Korean,
                "ko"
            },
            {
                SystemLanguage.Latvian,
                "lv"
            },
            {
                SystemLanguage.Lithuanian,
                "lt"
            },
            {
                SystemLanguage.Norwegian,
                "no"
            },
            {
                SystemLanguage.Polish,
                "pl"
            },
            {
                SystemLanguage.Portuguese,
                "pt"
            },
            {
                SystemLanguage.Romanian,
                "ro"
            },
            {
                SystemLanguage.Russian,
                "ru"
            },
            {
                SystemLanguage.SerboCroatian,
                "hr"
            },
            {
                SystemLanguage.Slovak,
                "sk"
            },
            {
                SystemLanguage.Slovenian,
                "sl"
            },
            {
                SystemLanguage.Spanish,
                "es"
            },
            {
                SystemLanguage.Swedish,
                "sv"
            },
            {
                SystemLanguage.Thai,
                "th"
            },
            {
                SystemLanguage.Turkish,
                "tr"
            },
            {
                SystemLanguage.Ukrainian,
                "uk"
            },
            {
                SystemLanguage.Vietnamese,
                "vi"
            },
        };
    }

    #region Public Static Methods

    public static LanguageList GetCurrentLanguage()
    {
        return mCurrentLanguage;
    }

    #endregion Public Static Methods

    #region Private Methods

    private void Awake()
    {
        // A saved choice wins over the device setting. Enum.Parse is case-sensitive and throws if
        // the stored text is not a member name, so the saved value must have been written from a
        // LanguageList name.
        if (PlayerPrefs.HasKey("Language") == true)
        {
            mCurrentLanguage = (LanguageList)System.Enum.Parse(typeof(LanguageList), PlayerPrefs.GetString("Language", LanguageList.en.ToString()));
        }
        else
        {
            // Both steps must succeed. Example: French maps to "fr", which parses to
            // LanguageList.fr; Japanese maps to "ja", which has no member, so English is used.
            if (!mLanguageMapping.TryGetValue(Application.systemLanguage, out string lSystemLanguageCode)
                || !EnumExtensions.TryParseEnum(lSystemLanguageCode, out LanguageList lParsedSystemLanguage))
            {
                Debug.Log("System language not supported (" + Application.systemLanguage + ").  Using english as default.");
                mCurrentLanguage = LanguageList.en;
            }
            else
            {
                mCurrentLanguage = lParsedSystemLanguage;
            }
        }
    }

    #endregion Private Methods
}
