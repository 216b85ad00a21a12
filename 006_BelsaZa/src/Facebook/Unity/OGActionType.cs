namespace Facebook.Unity
{
    /// <summary>
    /// OGA ction type.
    /// </summary>
    public enum OGActionType
    {
        /// <summary>
        /// Send action type.
        /// </summary>
        SEND,

        /// <summary>
        /// Ask for action type
        /// </summary>
        ASKFOR,

        /// <summary>
        /// Turn action type
        /// </summary>
        TURN
    }
}
