using System;
using UnityEngine;

/// <summary>
/// This model handler a popup which informs the user that a new clue has been found
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Data for the popup that announces a newly found clue.
    /// </summary>
    public interface IClueFoundModel : IDisposable, IGUIModel

    {
        /// <summary>
        /// Returns the name of the clue found
        /// </summary>
        string ClueName { get; set; }

        /// <summary>
        /// Returns the name of the image we should pin on the board
        /// </summary>
        Sprite ClueSprite { get; set; }

        /// <summary>
        /// Returns the name of the image we should pin on the board
        /// </summary>
        string SpriteName { get; set; }
    }
}
