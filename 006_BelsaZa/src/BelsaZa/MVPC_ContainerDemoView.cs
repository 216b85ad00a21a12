/*
 * Relays six purchase buttons to MVPC_ContainerDemoPresenter. Each click handler first logs its
 * button object and the mouse position through UIEventManager, then calls the matching presenter
 * method, which asks the model to buy a fixed amount of one resource. The presenter comes from
 * casting the base class's mPresenter, so this view must be connected to that presenter, as its
 * GUIAttribute declares, before a click arrives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    /// <summary>
    /// MVPC Container Demo view
    /// </summary>
    [GUIAttribute(typeof(MVPC_ContainerDemoPresenter))]
    public class MVPC_ContainerDemoView : GUIBaseView, MVPC_IContainerDemoView
    {
        #region GUIBaseView implementation

        /// <summary>
        /// Overriden to de defined as the top-level view.
        /// </summary>
        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Buttons 1 to 3 buy 100 each of Energy, Cash and Star, and buttons 4 to 6 buy 500 of the
        /// same three, via the presenter and model.
        /// </summary>
        public void OnButton01Click()
        {
            UIEventManager.LogEvent(mButton01, Input.mousePosition);
            // Logging runs before this call, so the click is recorded even if the purchase fails.
            Presenter.Button01Clicked();
        }

        public void OnButton02Click()
        {
            UIEventManager.LogEvent(mButton02, Input.mousePosition);
            Presenter.Button02Clicked();
        }

        public void OnButton03Click()
        {
            UIEventManager.LogEvent(mButton03, Input.mousePosition);
            Presenter.Button03Clicked();
        }

        public void OnButton04Click()
        {
            UIEventManager.LogEvent(mButton04, Input.mousePosition);
            Presenter.Button04Clicked();
        }

        public void OnButton05Click()
        {
            UIEventManager.LogEvent(mButton05, Input.mousePosition);
            Presenter.Button05Clicked();
        }

        public void OnButton06Click()
        {
            UIEventManager.LogEvent(mButton06, Input.mousePosition);
            Presenter.Button06Clicked();
        }

        public string Dummy
        {
            get;
            set;
        }

        #region Private methods

           #region Accessors

            /// <summary>
            /// Gets a typed reference to the presenter.
            /// </summary>
            /// 
            /// <value>Returns the typed reference to the Presenter.</value>
            private MVPC_ContainerDemoPresenter Presenter
            {
                // The as-cast yields null rather than throwing when mPresenter is another type.
                get { return mPresenter as MVPC_ContainerDemoPresenter; }
            }

           #endregion //END Accessors

        #endregion //END Private methods

        #region Private fields

           #region UI Elements

        /// <summary>
        /// Set in the inspector and used only as the logged target of each click.
        /// </summary>
        [SerializeField]
        private GameObject mButton01;
        
        [SerializeField]
        private GameObject mButton02;
        
        [SerializeField]
        private GameObject mButton03;

        [SerializeField]
        private GameObject mButton04;

        [SerializeField]
        private GameObject mButton05;

        [SerializeField]
        private GameObject mButton06;

           #endregion

        #endregion
    }
}
