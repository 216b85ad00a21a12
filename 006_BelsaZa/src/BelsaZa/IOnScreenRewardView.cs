/// <summary>
/// For an on screen reward view
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// The view for the on-screen reward.
    /// </summary>
    public interface IOnScreenRewardView : IGUIView
    {
        void Initialize ();
    }
}
