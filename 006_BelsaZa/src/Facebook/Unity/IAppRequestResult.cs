using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Interface for App Request result.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the request ID.
        /// </summary>
        /// <value>The request ID.</value>
        string RequestID { get; }

        /// <summary>
        /// Gets the user ids the request was sent to.
        /// </summary>
        /// <value>To.</value>
        IEnumerable<string> To { get; }
    }
}
