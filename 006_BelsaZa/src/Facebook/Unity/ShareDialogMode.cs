namespace Facebook.Unity
{
    /// <summary>
    /// Share dialog mode.
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// AUTOMATIC lets the SDK choose; the rest force one dialog kind.
        /// </summary>
        AUTOMATIC,

        /// <summary>
        /// NATIVE uses the installed app's dialog.
        /// </summary>
        NATIVE,

        WEB,

        FEED,
    }
}
