using System;

namespace BelsaZa
{
    /// <summary>
    /// Base of every presenter: GUIManager sets the model, then connects the view, and each step
    /// calls its hook.
    /// </summary>
    public abstract class GUIPresenter : IGUIPresenter, IDisposable
    {
        protected IGUIView mView;
        protected IGUIModel mModel;

        public void SetModel(IGUIModel model)
        {
            mModel = model;
            OnModelSet();
        }

        public void ConnectView(IGUIView view)
        {
            mView = view;
            OnViewConnected();
        }

        public virtual void OnViewConnected()
        {
        }

        public virtual void OnModelSet()
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
