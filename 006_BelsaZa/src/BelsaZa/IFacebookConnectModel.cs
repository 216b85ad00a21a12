using System;

/// <summary>
/// For the Facebook connexion proposal popup
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Popup that offers a reward for connecting to Facebook: CashGain cash plus ItemGain packs of
    /// RewardItemType.
    /// </summary>
    public interface IFacebookConnectModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// Requests a connection
        /// </summary>
        void Connect ();

        /// <summary>
        /// Callback for the result of the Login request
        /// </summary>
        Action<CoreEngine.Social.SocialResult> LoginCallback { get; set; }

        int CashGain { get; }

        int ItemGain { get; }

        EconomyConfig.EnergyPackType RewardItemType { get; }

        /// <summary>
        /// The view gets this message through Init.
        /// </summary>
        string ConnectMessageLocal { get; }
    }
}
