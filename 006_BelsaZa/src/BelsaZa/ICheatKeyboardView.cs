using System;
using UnityEngine;

/// <summary>
/// For the cheat menu keyboard shortcuts
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Cheat items bound to keys. RemoveItem finds an item by the name it was added under.
    /// </summary>
    public interface ICheatKeyboardView : IGUIView
    {
        /// <summary>
        /// The getter reads the current state, so the shown value follows outside changes.
        /// </summary>
        void AddToggle (string name, KeyCode keyCode, Func<bool> getCurrentValueDelegate, Action<bool> toggleDelegate);

        void AddAction (string name, KeyCode keyCode, Action actionDelegate);

        void RemoveItem (string name);
    }
}
