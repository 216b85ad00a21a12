using UnityEngine;

/// <summary>
/// Paths the game keeps its files under.
/// </summary>
public static class PathUtils
{
    /// <summary>
    /// The folder for files that may be thrown away (the temporary entity cache).
    /// </summary>
    public static string TemporaryCachePath
    {
        get { return Application.temporaryCachePath; }
    }
}
