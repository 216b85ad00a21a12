using SaveData;

/// <summary>
/// Base view class for dialog boxes which are used to engage the player in spending resources
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Fills the dialog from the user's save data.
    /// </summary>
    public interface IConversionEconomicView : IGUIView
    {
        /// <summary>
        /// Request a init
        /// </summary>
        /// <param name="user">User.</param>
        void Init (UserData user);
    }
}
