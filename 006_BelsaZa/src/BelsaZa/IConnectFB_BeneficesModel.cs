using System;

/// <summary>
/// Model used for dialogs inviting to connect user to Facebook
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// The base interface for a connect Facebook benefits model
    /// </summary>
    public interface IConnectFB_BeneficesModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// Ask to connect user to Facebook
        /// </summary>
        void FacebookConnect ();

        /// <summary>
        /// Close popup without connecting user to Facebook
        /// </summary>
        void CloseWithoutConnecting ();

        /// <summary>
        /// Register an action that will be done if Facebook connection is success
        /// </summary>
        void RegisterOnFacebookConnected (Action onFacebookConnected);
    }
}
