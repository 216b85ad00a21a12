using UnityEngine;

namespace BelsaZa
{
	/// <summary>
    /// Resources Demo Presenter
    /// </summary>
    public class MVPC_ResourcesDemoPresenter : GUIPresenter
    {
		#region Destructor

		/// <summary>
		/// Holds if this object has been disposed.
		/// </summary>
		private bool mDisposed;

		#endregion
		
        #region Accessors
		
        /// <summary>
        /// Gets the typed reference to the view instance.
        /// </summary>
        /// 
        /// <value>Returns the typed reference to the View.</value>
        private MVPC_IResourcesDemoView View
        {
            get { return mView as MVPC_IResourcesDemoView; }
        }

        /// <summary>
        /// Gets the typed reference to the model.
        /// </summary>
        /// 
        /// <value>Returns the typed reference to the model instance.</value>
        private MVPC_IResourcesDemoModel Model
        {
            get { return mModel as MVPC_IResourcesDemoModel; }
        }

        #endregion //END Accessors

		#region MVP implementation

        /// <summary>
	    /// Sets up the presenter and populates the view elements with
	    /// data from the model.
	    /// </summary>
        public override void OnViewConnected()
		{
            base.OnViewConnected();

            // The labels are filled before callbacks are registered, so the first grant updates
            // labels that already hold a value.
            SetupPlayerInterface();
            RegisterCallbacks();
		}

        /// <summary>
        /// Configures the player interface with data from the model.
        /// </summary>
        private void SetupPlayerInterface()
        {
            View.SetPlayerSocialCoin(Model.GetCurrentSocialCoin());
            View.SetPlayerSoftCash(Model.GetCurrentSoftCash());
            View.SetPlayerHardCash(Model.GetCurrentHardCash());
        }

		#endregion MVP implementation

		#region Model change notification callbacks

        /// <summary>
        /// Registers the callbacks.
        /// </summary>
        private void RegisterCallbacks()
        {
            Model.OnResourceBeenGranted += GrantPlayerResources;
        }

        /// <summary>
        /// Unregisters the callbacks.
        /// </summary>
        private void UnregisterCallbacks()
        {
            // The null check covers a model that is missing or of another type at dispose time.
            if (Model != null)
            {
                Model.OnResourceBeenGranted -= GrantPlayerResources;
            }
        }

        /// <summary>
        /// Dispose the specified disposing.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected override void Dispose(bool disposing)
        {
            //if not disposed yet
            if (!mDisposed)
            {
                UnregisterCallbacks();
                //Change status
                mDisposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Grants the player resources.
        /// </summary>
        /// <param name="resource">Resource type.</param>
        /// <param name="amount">Amount to grant.</param>
        public void GrantPlayerResources(ResourceType resource, float amount)
        {
            // The amount is the new total, not the increment, and it replaces the label text.
            switch (resource)
            {
                case ResourceType.Energy:
                    View.SetPlayerSocialCoin(amount, true);
                    break;
                case ResourceType.Cash:
                    View.SetPlayerSoftCash(amount, true);
                    break;
                case ResourceType.Star:
                    View.SetPlayerHardCash(amount, true);
                    break;
                default:

                    break;
            }
        }



         #endregion Model change notification callbacks
	}
}
