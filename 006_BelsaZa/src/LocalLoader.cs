/*
 * Reads localisation text into string dictionaries. General and achievement tables come from
 * TextAssets loaded through the bundle asset loader, while the embedded table is read from
 * StreamingAssets/Locales, through a coroutine on WebGL and synchronously elsewhere. Every source
 * ends in LoadContent, which parses one key=value pair per line. When no language is given,
 * LocalizationManager.CurrentLanguage is used.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class LocalLoader
{
    /// <summary>
    /// Initial dictionary capacity only; a table can grow past it.
    /// </summary>
    const int NbEntriesHint = 1024;
    /// <summary>
    /// Upper bound, in milliseconds, of the Android wait in ReadStringFromPath.
    /// </summary>
    const int WWWDelayInMS = 1000;

    private readonly static string mLocalPath = Application.streamingAssetsPath + "/Locales/";
    /// <summary>
    /// Format string filled with the language code, e.g. "fr" gives
    /// .../Locales/EmbeddedLocal_fr.txt.
    /// </summary>
    static string EmbededLocalPath => mLocalPath + "EmbeddedLocal_{0}.txt";

    #region Local File Loader

    public static Dictionary<string, string> LoadGeneralLocals(string language = null)
    {
        if (string.IsNullOrEmpty(language))
        {
            language = LocalizationManager.CurrentLanguage;
        }

        // A missing asset is logged and an empty table returned, so lookups fall through to other
        // tables instead of failing.
        TextAsset reFile = CoreEngine.BundleManager.AssetLoader.LoadAsset<TextAsset>(string.Format("General_{0}", language));
        if (reFile != null)
        {
            return LoadContent(reFile.text);
        }
        else
        {
            Debug.LogError(string.Format("General_{0}.txt was not found!", language));
            return new Dictionary<string, string>();
        }
    }

    public static Dictionary<string, string> LoadAchievementLocals(string language = null)
    {
        if (string.IsNullOrEmpty(language))
        {
            language = LocalizationManager.CurrentLanguage;
        }

        TextAsset reFile = CoreEngine.BundleManager.AssetLoader.LoadAsset<TextAsset>(string.Format("InGame_Achievements_{0}", language));
        if (reFile != null)
        {
            return LoadContent(reFile.text);
        }
        else
        {
            Debug.LogError(string.Format("InGame_Achievements_{0}.txt was not found!", language));
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// On non-WebGL platforms the callback runs before this method returns; on WebGL it runs after
    /// the download finishes.
    /// </summary>
    public static void LoadEmbeddedLocalsAsync(System.Action<Dictionary<string, string>> callback, string language = null)
    {
        if (string.IsNullOrEmpty(language))
        {
            language = LocalizationManager.CurrentLanguage;
        }

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            CoreEngine.CoroutineHelper.StartCoroutine(_LoadEmbeddedLocalsAsync(callback, language));
        }
        else
        {
            callback(LoadContent(ReadStringFromPath(string.Format(EmbededLocalPath, language))));
        }
    }

    public static IEnumerator _LoadEmbeddedLocalsAsync(System.Action<Dictionary<string, string>> callback, string language)
    {
        WWW local = new WWW(string.Format(EmbededLocalPath, language));
        yield return local;
        callback(LoadContent(local.text));
    }

    public static Dictionary<string, string> LoadSpecificCase(TextAsset content)
    {
        return LoadContent(content.text);
    }

    public static Dictionary<string, string> LoadAchievementsFile(TextAsset content)
    {
        return LoadContent(content.text);
    }

    #endregion Local File Loader

    public static Dictionary<string, string> LoadContent(string content)
    {
        char[] splitChar = "=".ToCharArray();
        string currentKeyInFile;

        Dictionary<string, string> dictionary = new Dictionary<string, string>(NbEntriesHint);
        StringReader reader = new StringReader(content);
        while ((currentKeyInFile = reader.ReadLine()) != null)
        {
            string[] keyValue = currentKeyInFile.Split(splitChar, 2);
            if (keyValue.Length == 2)
            {
                string key = keyValue[0].TrimAndLowerFast();
                string value = DecodeLocale(keyValue[1]);
                dictionary[key] = value;
            }
            else
            {
                Debug.Log("Empty locale " + MiniJSON.Json.Serialize(keyValue));
            }
        }
        return dictionary;
    }

    #region Utility

    static string DecodeLocale(string locale)
    {
        return locale.Trim().Replace("@@", "\n");
    }

    static string ReadStringFromPath(string path)
    {
        // On an Android player the file is fetched through WWW and polled every 10 ms for up to
        // WWWDelayInMS; the text is returned whether or not the request finished within that time.
        if (Application.isEditor == false && Application.platform == RuntimePlatform.Android)
        {
            WWW www = new WWW(path);
            for (int i = 0; i < WWWDelayInMS; i += 10)
            {
                if (www.isDone)
                    break;
                System.Threading.Thread.Sleep(10);
            }
            return www.text;
        }
        else
        {
            return File.ReadAllText(path);
        }
    }

    #endregion Utility
}
