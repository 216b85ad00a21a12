using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// This view shows a popup to the user when a new clue has been found
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Popup for a found clue; Init gives it the name, the image and the sprite name used when
    /// pinning the clue to the board.
    /// </summary>
    public interface IClueFoundView : IGUIView

    {
        /// <summary>
        /// Returns the name of the clue found
        /// </summary>
        string ClueName { get; set; }

        /// <summary>
        /// Returns the name of the image we should pin on the board
        /// </summary>
        Image Clue { get; set; }

        /// <summary>
        /// Initializes the popup with clue's name and clue's sprite
        /// </summary>
        /// <param name="clueName">Name of the clue</param>
        /// <param name="clueSprite">Sprite of the clue</param>
        /// <param name="spriteName">Name of the sprite when add to the board</param>
        void Init(string clueName, Sprite clueSpirte, string spriteName);
    }
}
