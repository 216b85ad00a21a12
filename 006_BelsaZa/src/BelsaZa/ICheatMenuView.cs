using UnityEngine.UI;
using System;

/// <summary>
/// For the cheat menu
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Each Add method returns an opaque handle, and that handle is the only way RemoveWidget can
    /// find the widget again.
    /// </summary>
    public interface ICheatMenuView : IGUIView
    {
        /// <summary>
        /// Request to create a new toggle item in the cheat UI
        /// </summary>
        /// <param name="caption">Text to show on the toggle label.</param>
        object AddToggle (string caption, Func<bool> getCurrentValueDelegate, Action<bool> toggleDelegate);

        /// <summary>
        /// Request to create a new action button in the cheat UI
        /// </summary>
        /// <param name="caption">Text to show on the toggle label.</param>
        object AddAction (string caption, Action actionDelegate);

        /// <summary>
        /// The delegate is asked for the text, so the label can change after it is created.
        /// </summary>
        object AddLabel (Func<string> getLabelValue);

        void RemoveWidget (object widget);
    }
}
