namespace Facebook.Unity
{
    /// <summary>
    /// Share result.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Id of the created post; empty or null when the share was cancelled or failed.
        /// </summary>
        string PostId { get; }
    }
}
