/*
 * Model for the generic message popup, plus GenericMessagePopup, a static helper that builds the
 * model and opens GenericMessageView through GUIManager. Title and message keys are localized
 * once, at construction, and Close fires CloseEvent subscribers.
 */
namespace BelsaZa
{
    using System;
    using UnityEngine;

    /// <summary>
    /// View model for the GUI Dialog.
    /// </summary>
    public sealed class GenericMessageModel : IDisposable, IGUIModel, IGenericMessageModel // This could instead be a base IGUIModel
    {
        /// <summary>
        /// Starts as an empty delegate, so Close can invoke it when no one has subscribed.
        /// </summary>
        private Action mCloseEvent = () => { };

        public GenericMessageModel() : this(string.Empty, string.Empty) {}

        public GenericMessageModel(string title, string message, Sprite picture = null)
        {
            Title = LocalizationManager.GetLocal(title);
            Message = LocalizationManager.GetLocal(message);
            Picture = picture;
        }

        public event Action CloseEvent
        {
            add { mCloseEvent += value; }
            remove { mCloseEvent -= value; }
        }

        public Sprite Picture { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public void Dispose()
        {
            // Close must not follow Dispose: from here on the delegate is null, and invoking it
            // throws.
            mCloseEvent = null;
        }

        public void Close()
        {
            mCloseEvent();
        }
    }
}

public static class GenericMessagePopup
{
    public static void Show(string title, string message, System.Action onClose)
    {
        // This overload forwards a null picture so that onClose can be given on its own.
        Show(title, message, null, onClose);
    }

    public static void Show(string title, string message, UnityEngine.Sprite picture = null, System.Action onClose = null)
    {
        var model = new BelsaZa.GenericMessageModel(title, message, picture);
        // Passing true for showModal makes SetupShowModal mark a popup as open.
        BelsaZa.GUIManager.ShowUI<BelsaZa.GenericMessageView>(model, onClose, true).Done();
    }
}
