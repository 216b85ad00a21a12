using UnityEngine;

/// <summary>
/// For the case title of each case when we enter a case
/// It shows the case title and the current's case step
/// When the player enters or goes back to a case, it slides the current's case step to its correct position
/// It shows locked or unlocked case title
/// It shows the case title with the right alpha and scales when the player enters a case
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// The view for the case title screen; it gets every value it shows through its presenter, not
    /// through its own parameters.
    /// </summary>
    public interface ICaseTitleView : IGUIView
    {
        /// <summary>
        /// After customized some information (such as writing the case title), it finishes by moving the current's case title
        /// </summary>
        void Init ();
    }
}
