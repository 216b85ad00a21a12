using UnityEngine;

namespace BelsaZa
{
	/// <summary>
    /// Container Demo Presenter
    /// </summary>
    public class MVPC_ContainerDemoPresenter : GUIPresenter
    {
        #region Protected and private methods

        #region Accessors
		
        /// <summary>
        /// Gets the typed reference to the view instance.
        /// </summary>
        /// 
        /// <value>Returns the typed reference to the View.</value>
        private MVPC_IContainerDemoView View
        {
            // Null if the connected view does not implement this interface.
            get { return mView as MVPC_IContainerDemoView; }
        }

        /// <summary>
        /// Gets the typed reference to the model.
        /// </summary>
        /// 
        /// <value>Returns the typed reference to the model instance.</value>
        private MVPC_IContainerDemoModel Model
        {
            // Null if the model does not implement this interface, so the button handlers would
            // then throw.
            get { return mModel as MVPC_IContainerDemoModel; }
        }

        #endregion //END Accessors

        #endregion //END Protected and private methods

		#region MVP implementation

        /// <summary>
	    /// Sets up the presenter and populates the view elements with
	    /// data from the model.
	    /// </summary>
        public override void OnViewConnected()
		{
            // Adds nothing of its own. The view needs no setup from the model.
            base.OnViewConnected();
		}

        #endregion MVP implementation

        /// <summary>
        /// Buttons 01 to 03 buy 100 of social coin, soft cash and hard cash in that order. Buttons
        /// 04 to 06 buy 500 of each.
        /// </summary>
        public void Button01Clicked()
        {
            Model.BuySocialCoin(100);
        }

        public void Button02Clicked()
        {
            Model.BuySoftCash(100);
        }

        public void Button03Clicked()
        {
            Model.BuyHardCash(100);
        }

        public void Button04Clicked()
        {
            Model.BuySocialCoin(500);
        }

        public void Button05Clicked()
        {
            Model.BuySoftCash(500);
        }

        public void Button06Clicked()
        {
            Model.BuyHardCash(500);
        }
	}
}
