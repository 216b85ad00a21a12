/*
 * A minimal title editor built as a model, a presenter and a view. When the view is connected, the
 * presenter copies the model's title into the view's Text label. Save copies the label's current
 * text back into the model, calls the model's Save (which only logs), and then closes the GUI. The
 * view forwards its Save and Close button clicks to the presenter.
 */
using TaldavexDexter;
using TaldavexDexterGUI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    //////////////////////////////////////////////////////////////
    /// MVP Sample : Model
    //////////////////////////////////////////////////////////////
    public sealed class MVP_SampleModel : IDisposable, IGUIModel, IMVP_SampleModel
    {
        public string TitleText { get; set; }

        public MVP_SampleModel()
        {
            // A model made with the default constructor shows this placeholder title.
            TitleText = "Default Text";
        }

        public MVP_SampleModel(string title)
        {
            TitleText = title;
        }

        public void Dispose()
        {
        }

        public void Save()
        {
            Debug.Log("Data Saved");
        }
    }

    //////////////////////////////////////////////////////////////
    /// MVP Sample : Presenter
    //////////////////////////////////////////////////////////////
    public sealed class MVP_SamplePresenter : GUIPresenter
    {
        private IMVP_SampleView View { get { return mView as IMVP_SampleView; } }
        private IMVP_SampleModel Model { get { return mModel as IMVP_SampleModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // The model's value goes into the view only here, at connection; later changes to the
            // model are not pushed to the view.
            View.TitleText = Model.TitleText;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void Save()
        {
            // The title is copied from the view before Model.Save, so the saved value is whatever
            // the label holds at that moment. Close then runs whether or not anything changed.
            Model.TitleText = View.TitleText;
            Model.Save();
            Close();
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }

    //////////////////////////////////////////////////////////////
    /// MVP Sample : View
    //////////////////////////////////////////////////////////////
    [GUIAttribute(typeof(MVP_SamplePresenter))]
    public class MVP_SampleView : GUIBaseView, IGUIView, IMVP_SampleView
    {
        /// <summary>
        /// A public field, so Unity serializes it and it can be set in the inspector.
        /// </summary>
        public Text mTitle;

        private MVP_SamplePresenter Presenter { get { return mPresenter as MVP_SamplePresenter; } }

        /// <summary>
        /// There is no separate storage behind this property: reads and writes go straight to the
        /// label's text.
        /// </summary>
        public string TitleText 
        { 
            get { return mTitle.text; }
            set { mTitle.text = value; }
        }

        public void OnSaveClicked()
        {
            Presenter.Save();
        }

        public void OnCloseClicked()
        {
            Presenter.Close();
        }
    }
}
