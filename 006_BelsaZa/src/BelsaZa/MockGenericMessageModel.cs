/*
 * Fixed-text model for GenericMessageView. Unlike the real model, its title and message are not
 * localized, and it subscribes its own handler to the first close.
 */
namespace BelsaZa
{
    using System;
    using UnityEngine;

    /// <summary>
    /// View model for the GUI Dialog.
    /// </summary>
    public sealed class MockGenericMessageModel : IDisposable, IGUIModel, IGenericMessageModel // This could instead be a base IGUIModel
    {
        private Action mCloseEvent = () => { };

        public MockGenericMessageModel()
        {
            Title = "Test title";
            Message = "Oh no! Something bad happened!";
            CloseEvent += OnCloseClicked;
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
            mCloseEvent = null;
        }

        public void Close()
        {
            mCloseEvent();
        }

        private void OnCloseClicked()
        {
            Debug.Log("Close clicked!");
            // The handler removes itself during the invocation, so a second Close runs only the
            // empty initial delegate and logs nothing.
            CloseEvent -= OnCloseClicked;
        }
    }
}
