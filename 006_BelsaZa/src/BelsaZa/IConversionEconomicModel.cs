using System;
using SaveData;

/// <summary>
/// Model used for dialog boxes which are used to engage the player in spending resources
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Base interface
    /// </summary>
    public interface IConversionEconomicModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// Returns User
        /// </summary>
        /// <value>The user.</value>
        UserData User { get; }
    }
}
