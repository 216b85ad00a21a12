using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// For the cheat menu
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Cheat registry keyed by name. Each Added event carries the key it was stored under, and
    /// RemoveItemEvent carries only that key.
    /// </summary>
    public interface ICheatMenuModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// Event for Toggle creation requests
        /// </summary>
        event Action<string, CheatToggleEntry> ToggleAddedEvent;

        /// <summary>
        /// Event for Action creation requests
        /// </summary>
        event Action<string, CheatActionEntry> ActionAddedEvent;

        /// <summary>
        /// Event for Label creation requests
        /// </summary>
        event Action<string, CheatLabelEntry> LabelAddedEvent;

        /// <summary>
        /// Event for item removal requests
        /// </summary>
        event Action<string> RemoveItemEvent;

        /// <summary>
        /// Event for close requests
        /// </summary>
        event Action CloseRequestEvent;

        /// <summary>
        /// These are the same keys the events carry, so a view can rebuild every item from these
        /// maps.
        /// </summary>
        IDictionary<string, CheatToggleEntry> Toggles { get; }

        IDictionary<string, CheatActionEntry> Actions { get; }

        IDictionary<string, CheatLabelEntry> Labels { get; }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        void Close ();
    }
}
