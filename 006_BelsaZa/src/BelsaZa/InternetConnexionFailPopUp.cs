/*
 * Shows a popup holding one localized message and a close button, split into a model, a presenter
 * and a view. The model turns a localization id into text, the presenter pushes that text into the
 * view once the view is connected, and the view's close handler goes back through the presenter to
 * close the GUI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUIAttribute(typeof(InternetConnexionFailPresenter))]
    public sealed class InternetConnexionFailModel : IDisposable, IGUIModel, IInternetConnexionFailModel
    {
        private string mLocalId;

        public InternetConnexionFailModel()
        {

        }

        /// <summary>
        /// Only this constructor sets the id; the parameterless one leaves it null, so Description
        /// is empty.
        /// </summary>
        public InternetConnexionFailModel(string localId)
        {
            this.mLocalId = localId;
        }

        public string Description
        {
            get
            {
                // With no id, lookup is skipped and an empty string comes back.
                if (!string.IsNullOrEmpty(mLocalId)) {
                    return LocalizationManager.GetLocal(mLocalId);
                }

                return string.Empty;
                
            }
        }

        public void Dispose()
        {

        }
    }

    public class InternetConnexionFailPresenter : GUIPresenter
    {
        private IInternetConnexionFailView View { get { return this.mView as IInternetConnexionFailView; } }
        private IInternetConnexionFailModel Model { get { return this.mModel as IInternetConnexionFailModel; } }

        public override void OnViewConnected()
        {
            // The base runs first, so the view is fully connected before the text is pushed.
            base.OnViewConnected();

            this.View.SetDescription(this.Model.Description);
        }

        public void Close()
        {
            (this.View as GUIBaseView).CloseGui();
        }
    }

    [GUIAttribute(typeof(InternetConnexionFailPresenter))]
    public class InternetConnexionFailView : GUIBaseView, IInternetConnexionFailView
    {
        [SerializeField]
        Text mDescription;

        private InternetConnexionFailPresenter Presenter { get { return this.mPresenter as InternetConnexionFailPresenter; } }

        public override string SortingLayerName
        {
            get
            {
                return "GUI";
            }
        }

        public void SetDescription(string description)
        {
            // An empty description leaves whatever text the Text component already holds.
            if (!string.IsNullOrEmpty(description))
            {
                this.mDescription.text = description;
            }
        }

        public void OnCloseClicked()
        {
            this.Presenter.Close();
        }
    }

}
