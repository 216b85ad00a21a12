/*
 * Keeps four string tables, general, case-specific, embedded and achievements, in a persistent
 * singleton and answers text lookups from them. The language code is held in a static string;
 * setting CurrentLanguage reloads the general table, and CurrentUILanguage mirrors that code as a
 * LanguageList value. Start seeds the language from LanguageManager, while ResetCurrentLanguage
 * saves a new one to PlayerPrefs and reloads the general, achievement and open case tables. The
 * static entry points forward to Instance, so they need the singleton to exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ArticyEngine;
using ArticyEngine.Structures;
using CoreEngine;
using CoreEngine.BundleManager;
using FlowTool;
using UnityEngine;

public class LocalizationManager : PersistentSceneSingleton<LocalizationManager>
{
    public static LanguageManager.LanguageList CurrentUILanguage { get; private set; }

    private Dictionary<string, string> mGenericLocal = new Dictionary<string, string>();
    private Dictionary<string, string> mSpecificCaseLocal = new Dictionary<string, string>();
    private Dictionary<string, string> mEmbeddedLocal = new Dictionary<string, string>();
    private Dictionary<string, string> mAchievementLocal = new Dictionary<string, string>();

    public const string FallbackLanguage = "en";

    private static string mCurrentLanguage;
    public static string CurrentLanguage
    {
        get { return mCurrentLanguage;}
        set
        {
            mCurrentLanguage = value;
            LoadGeneralLocales();
            Debug.Log("<color=blue>Set local setter:</color> " + mCurrentLanguage);
        }
    }

    /// <summary>
    /// True when the language string differs from the UI enum name; e.g. CurrentLanguage "en" with
    /// CurrentUILanguage en gives false. The string comparison is case-sensitive.
    /// </summary>
    public static bool IsFallingBack
    {
        get
        {
            return CurrentLanguage != CurrentUILanguage.ToString();
        }
    }

    #region Unity Around

    void Start()
    {
        // Assigns the backing field directly, so no table is loaded here; the general table loads
        // when the setter or LoadGeneralLocales runs.
        mCurrentLanguage = LanguageManager.GetCurrentLanguage().ToString();
        SetCurrentUILanguage(mCurrentLanguage);
        // The cheat label embeds the current code, and ToggleLanguage removes the item by
        // rebuilding that same label, so the format strings must stay identical.
        CheatMenu.AddAction(string.Format("SetLanguage ({0})", mCurrentLanguage), KeyCode.None, () => ToggleLanguage());
        CheatMenu.AddToggle("csToggleLabelValidator", KeyCode.G, () => LabelValidator.IsRunning,
            (value)=>
            {
                if (value)
                    LabelValidator.StartLabelValidation();
                else
                    LabelValidator.StopLabelValidation();
            }
        );
    }

    #endregion Unity Around

    public static void LoadEmbeddedLocals(Action onLocalesLoaded)
    {
        Instance.LoadEmbeddedLocalsImpl(onLocalesLoaded);
    }

    /// <summary>
    /// Replaces the embedded table wholesale once loading finishes, then notifies the caller; the
    /// callback may be null.
    /// </summary>
    void LoadEmbeddedLocalsImpl(Action onLocalesLoaded)
    {
        LocalLoader.LoadEmbeddedLocalsAsync(
            locales =>
            {
                mEmbeddedLocal = locales;
                onLocalesLoaded?.Invoke();
            }
        );
    }

    void ResetCurrentLanguage(string language)
    {
        Debug.Log("Reseting current language to " + language);
        // Writes under the same "Language" key that LanguageManager.Awake reads, so the choice is
        // picked up on the next start.
        PlayerPrefs.SetString("Language", mCurrentLanguage = language);
        PlayerPrefs.Save();
        LoadGeneralLocales();
        LoadAchievementLocales();
        // The case table is reloaded only while a case is open.
        if (!string.IsNullOrEmpty(NavigationController.CurrentCase))
            LoadLocalesForCase(NavigationController.CurrentCase);
    }

    void ToggleLanguage()
    {
        // Finds the current code's enum position case-insensitively, defaulting to en if none
        // matches, then steps to the next one modulo Count. Example: pt is 5, and (5 + 1) % 6
        // wraps to en.
        var lanLength = (int)LanguageManager.LanguageList.Count;
        LanguageManager.LanguageList currentLanguage = LanguageManager.LanguageList.en;

        for (int i = 0; i < lanLength; i++)
        {
            var indexedLanguage = (LanguageManager.LanguageList)i;
            if (string.Compare(mCurrentLanguage, indexedLanguage.ToString(), true) == 0)
            {
                currentLanguage = indexedLanguage;
                break;
            }
        }
        CheatMenu.RemoveItem(string.Format("SetLanguage ({0})", mCurrentLanguage));
        currentLanguage = (LanguageManager.LanguageList)(((int)currentLanguage + 1) % lanLength);
        ResetCurrentLanguage(currentLanguage.ToString());
        CheatMenu.AddAction(string.Format("SetLanguage ({0})", mCurrentLanguage), KeyCode.None, () => ToggleLanguage());
    }

    #region Locals Loader

    public static void LoadGeneralLocales(string language = null)
    {
        Instance.LoadGeneralLocalesImpl(language);
    }

    /// <summary>
    /// A null language makes both the loader and SetCurrentUILanguage use CurrentLanguage.
    /// </summary>
    void LoadGeneralLocalesImpl(string language)
    {
        Instance.mGenericLocal = LocalLoader.LoadGeneralLocals(language);
        SetCurrentUILanguage(language);
    }

    public static void LoadAchievementLocales(string language = null)
    {
        Instance.LoadAchievementLocalesImpl(language);
    }

    void LoadAchievementLocalesImpl(string language)
    {
        Instance.mAchievementLocal = LocalLoader.LoadAchievementLocals(language);
        SetCurrentUILanguage(language);
    }

    void SetCurrentUILanguage(string language)
    {
        // Enum.Parse throws for codes that are not LanguageList names, so language must be one of
        // them or null.
        CurrentUILanguage = (LanguageManager.LanguageList)System.Enum.Parse(typeof(LanguageManager.LanguageList), language ?? CurrentLanguage);
    }

    #endregion

    /// <summary>
    /// An empty case name clears the case table; otherwise the table is loaded for
    /// CurrentUILanguage, from a loose file in the tool build or from a bundle asset.
    /// </summary>
    public static void LoadLocalesForCase(string caseName)
    {
        if (string.IsNullOrEmpty(caseName))
        {
            Instance.mSpecificCaseLocal.Clear();
            return;
        }

        var language = CurrentUILanguage.ToString();

        if (FlowToolUtils.IsFlowTool)
            LoadLocalesInFlowTool(caseName, language);
        else
            LoadLocalesForCaseNormal(caseName, language);
    }

    static void LoadLocalesInFlowTool(string caseName, string language)
    {
        // Relative path, resolved against the process working directory; a missing file sets
        // NoLocale and leaves the previous table in place.
        var localeFilename = $"{caseName}_{language}.txt";
        if (File.Exists(localeFilename))
        {
            var localeContent = File.ReadAllText(localeFilename);
            Debug.Log("<color=cyan>Loading ext lg file:</color> " + localeContent);
            Instance.mSpecificCaseLocal = LocalLoader.LoadContent(localeContent);
        }
        else
        {
            FlowToolUtils.NoLocale = true;
            Debug.LogError("No external locale file for case: " + localeFilename);
        }
    }

    static void LoadLocalesForCaseNormal(string caseName, string language)
    {
        string localesId = $"{caseName}_{language}";
        TextAsset reFile = AssetLoader.LoadAsset<TextAsset>(localesId);
        if (reFile != null)
        {
            Instance.mSpecificCaseLocal = LocalLoader.LoadSpecificCase(reFile);
        }
        else
        {
            // On failure the previous case table stays in place.
            Debug.LogError(string.Format("No localization found: {0}", localesId));
        }
    }

    #region Get Local

    public static string GetLocal(string technicalName, string id)
    {
        return GetLocal($"{technicalName}.{id}");
    }

    /// <summary>
    /// Keys are prefixed with the object's technical name; e.g. id "title" on an entity named Door
    /// looks up "Door.title".
    /// </summary>
    public static string GetLocal(string id, IArticyObject obj)
    {
        Entity entity = new Entity(obj.Ref);
        return GetLocal($"{entity.TechnicalName}.{id}");
    }

    /// <summary>
    /// Lookup order sets priority: a key in the general table hides the same key in the case,
    /// embedded and achievement tables. An unknown id is returned as is, after lowercasing;
    /// ContainsKey here is case-sensitive.
    /// </summary>
    public static string GetLocal(string id)
    {
        if (string.IsNullOrEmpty(id))
            return "id not found";

        // When testing a tool scene before the initialization, the LocalizationManager instance is not initialized. Ensure it is before access it.
        if (HasInstance)
        {
            id = id.ToLower();
            if (Instance.mGenericLocal.ContainsKey(id))
                return Instance.mGenericLocal[id];
            else if (Instance.mSpecificCaseLocal.ContainsKey(id))
                return Instance.mSpecificCaseLocal[id];
            else if (Instance.mEmbeddedLocal.ContainsKey(id))
                return Instance.mEmbeddedLocal[id];
            else if (Instance.mAchievementLocal.ContainsKey(id))
                return Instance.mAchievementLocal[id];
            else
                return id;
        }
        else
        {
            return "No localization";
        }
    }

    #endregion Get Local
}
