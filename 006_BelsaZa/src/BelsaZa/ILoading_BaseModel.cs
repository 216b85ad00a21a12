using System;

/// <summary>
/// Base class for the Loading Screen
/// preferably inherit from this model if the game is divided in scenes, and each scene requires a loading window
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Base model for loading screens that may show tips.
    /// </summary>
    public interface ILoading_BaseModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// True if the screen is allowed to display tips.  false otherwise
        /// </summary>
        bool AllowsTip { get; }
    }
}
