using System;

/// <summary>
/// For the case title of a case, when we enter a case
/// It shows the case title and the current's case step
/// When the player enters or goes back to a case, it slides the current's case step to its correct position
/// It shows locked or unlocked case title
/// It shows the case title with the right alpha and scales when the player enters a case
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Model for the case title screen. It also extends ILoading_BaseModel, so the loading screen
    /// can ask it whether tips are allowed.
    /// </summary>
    public interface ICaseTitleModel : IDisposable , IGUIModel, ILoading_BaseModel
    {
        ///<summary>
        /// True if the case we entered is a Lk or a TBC
        ///</summary>
        bool IsLK { get; }

        /// <summary>
        /// Kept separate from IsLK so the view can tell the two kinds of case apart even though
        /// IsLK covers both.
        /// </summary>
        bool IsToBeContinued { get; }

        void DoCloseAction ();
    }
}
