using UnityEngine;

/// <summary>
/// Which store installed the application.
/// </summary>
public static class ApplicationOrigin
{
    /// <summary>
    /// The installer package of the Amazon app store.
    /// </summary>
    private const string AmazonInstaller = "com.amazon.venezia";

    public static bool ComeFromAmazon
    {
        get
        {
            return Application.platform == RuntimePlatform.Android && Application.installerName == AmazonInstaller;
        }
    }
}
