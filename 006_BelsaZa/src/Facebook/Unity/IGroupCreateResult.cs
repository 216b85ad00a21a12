namespace Facebook.Unity
{
    /// <summary>
    /// Interface for group creation results.
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        /// <summary>
        /// Gets the ID of the newly created group
        /// </summary>
        string GroupId { get; }
    }
}
