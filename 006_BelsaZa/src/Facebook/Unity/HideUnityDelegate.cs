namespace Facebook.Unity
{
    /// <summary>
    /// Isi unity shown.
    /// </summary>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
