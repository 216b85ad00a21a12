using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Interface for App Link result.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the app link URL.
        /// </summary>
        /// <value>The URL.</value>
        string Url { get; }

        /// <summary>
        /// Gets the link URL for the app.
        /// </summary>
        /// <value>The target URL.</value>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the Ref for the app link.
        /// </summary>
        /// <value>The Ref.</value>
        string Ref { get; }

        /// <summary>
        /// Gets the extras for the app link.
        /// </summary>
        /// <value>The extras.</value>
        IDictionary<string, object> Extras { get; }
    }
}
