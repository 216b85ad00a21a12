/*
 * A demo section built from a model, a presenter and a view. The model passes the section-loaded
 * notice and the button-name request on to an optional controller, and returns an empty list when
 * there is no controller. Once its view is connected, the presenter initializes that view and
 * hands it the model's names. The view writes the first four names onto four button labels, and
 * its click handlers only log.
 */
using TaldavexDexter.Social;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    //////////////////////////////////////////////////////////////
    /// MVPC Section Demo : Model
    //////////////////////////////////////////////////////////////
    public sealed class MVPC_SectionDemoModel : IDisposable, IGUIModel, MVPC_ISectionDemoModel
    {
        /// <summary>
        /// Only the second constructor sets this, and Dispose clears it. With no controller, both
        /// forwarding methods below do nothing useful.
        /// </summary>
        private ISectionDemoController mController;

        public string Dummy { get; set; }

        public MVPC_SectionDemoModel()
        {
            Dummy = "SectionDemoModel";
        }

        public MVPC_SectionDemoModel(ISectionDemoController controller)
        {
            Dummy = "SectionDemoModel";
            mController = controller;
        }

        public void Dispose()
        {
            mController = null;
        }

        public void SectionLoaded()
        {
            // With no controller (default constructor, or after Dispose) the notice is dropped.
            if (mController == null) return;
            mController.SectionLoaded();
        }

        public List<string> GetButtonsNames()
        {
            // Returns a new empty list so callers can always read Count. SetupButtonsNames then
            // returns at once and leaves every label unchanged.
            if (mController == null) return new List<string>();
            return mController.GetSectionNames();
        }
    }

    //////////////////////////////////////////////////////////////
    /// MVPC Section Demo : Presenter
    //////////////////////////////////////////////////////////////
    public class MVPC_SectionDemoPresenter : GUIPresenter
    {
        /// <summary>
        /// Both properties cast the base class's fields with `as`, so they assume the connected
        /// view and model implement the section-demo interfaces; otherwise they yield null.
        /// </summary>
        private MVPC_ISectionDemoView View { get { return mView as MVPC_ISectionDemoView; } }
        private MVPC_ISectionDemoModel Model { get { return mModel as MVPC_ISectionDemoModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // The view is initialized before it gets the names, so any setup in Initialize comes
            // before the labels are written.
            View.Initialize();
            View.SetupButtonsNames(Model.GetButtonsNames());
        }

        public void DoSomething()
        {
        }
    }

    //////////////////////////////////////////////////////////////
    /// MVPC Section Demo : View
    //////////////////////////////////////////////////////////////
    [GUIAttribute(typeof(MVPC_SectionDemoPresenter))]
    public class MVPC_SectionDemoView : GUIBaseView, IGUIView, MVPC_ISectionDemoView
    {
        public string Dummy { get; set; }

        private MVPC_SectionDemoPresenter Presenter { get { return mPresenter as MVPC_SectionDemoPresenter; } }

        public override bool IsRoot
        {
            get { return true; }
        }

        [SerializeField]
        private Text mButtonTextAlpha;
        [SerializeField]
        private Text mButtonTextBravo;
        [SerializeField]
        private Text mButtonTextCharlie;
        [SerializeField]
        private Text mButtonTextDelta;

        public void DoSomething()
        {
            Presenter.DoSomething();
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Each click handler only logs its button's letter and does not call the presenter.
        /// </summary>
        public void OnAlphaButtonClick()
        {
            Debug.Log("Alpha");
        }

        public void OnBravoButtonClick()
        {
            Debug.Log("Bravo");
        }

        public void OnCharlieButtonClick()
        {
            Debug.Log("Charlie");
        }

        public void OnDeltaButtonClick()
        {
            Debug.Log("Delta");
        }

        public void SetupButtonsNames(List<string> buttonsNames)
        {
            // The list needs at least four names, or no label changes at all. Names past the
            // fourth are ignored: with five names, labels Alpha to Delta get entries 0 to 3; with
            // three, nothing is written.
            if (buttonsNames.Count < 4) return;
            mButtonTextAlpha.text = buttonsNames[0];
            mButtonTextBravo.text = buttonsNames[1];
            mButtonTextCharlie.text = buttonsNames[2];
            mButtonTextDelta.text = buttonsNames[3];
        }
    }
}
