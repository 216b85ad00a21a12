using UnityEngine;

/// <summary>
/// Base behaviour of a popup with generic content:
/// A visual picture
/// A textual title
/// A textual content
/// and a close callback
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Base behaviour of a popup with generic content
    /// </summary>
    public interface IGenericMessageView : IGUIView
    {
        /// <summary>
        /// Gets or sets the picture.
        /// </summary>
        /// <value>The picture.</value>
        Sprite Picture { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        string Message { get; set; }
    }
}
