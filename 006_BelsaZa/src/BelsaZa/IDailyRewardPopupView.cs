/// <summary>
/// For the Daily Reward Popup Item
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// The daily reward popup view.
    /// </summary>
    public interface IDailyRewardPopupView : IGUIView
    {
        /// <summary>
        /// Inits the view.
        /// </summary>
        void Init ();

        /// <summary>
        /// Starts the animation sequence of the view
        /// </summary>
        void StartSequence ();

        /// <summary>
        /// Closes the view
        /// </summary>
        void Close ();
    }
}
