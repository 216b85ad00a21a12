namespace Facebook.Unity
{
    /// <summary>
    /// Interface for publishing results.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Gets the callback id.
        /// </summary>
        /// <value>The callback id.</value>
        string CallbackId { get; }
    }
}
