namespace Facebook.Unity
{
    /// <summary>
    /// Delegate for when sdk finished initializing 
    /// </summary>
    public delegate void InitDelegate();
}
