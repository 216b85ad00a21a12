using UnityEngine;

namespace BelsaZa
{
    /// <summary>
    /// Concrete implementation of the model for the Container Demo.
    /// Please see <see cref="MVPC_IContainerDemoModel"/> for more details on
    /// the interface.
    /// </summary>
    public sealed class MVPC_ContainerDemoModel : IGUIModel, MVPC_IContainerDemoModel
    {
        #region Class Properties

        /// <summary>
        /// Gets or sets the dummy.
        /// </summary>
        /// <value>The dummy.</value>
        public string Dummy
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BelsaZa.MVPC_ContainerDemoModel"/> class.
        /// </summary>
        public MVPC_ContainerDemoModel()
        {
            // The parameterless constructor sets no controller, so a Buy call on this instance
            // would throw.
            Dummy = "ContainerDemoModel";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MVPC_ContainerDemoModel"/> class.
        /// </summary>
        /// <param name="controller">Controller.</param>
        public MVPC_ContainerDemoModel(IContainerDemoController controller)
        {
            Dummy = "ContainerDemoModel";

            // The controller is used by every Buy call and is released in Dispose.
            mController = controller;
        }

        #endregion

        #region IGUIModel implementation

        /// <summary>
        /// Cleanup the instance and free resources.
        /// </summary>
        public void Dispose()
        {
            // Any Buy call after Dispose throws, because the controller is gone.
            mController = null;
        }


        #endregion

        #region MVPC_IContainerDemoModel implementation

        public void BuySocialCoin(int quantity)
        {
            // Social coin is sent to the controller as ResourceType.Energy. This matches how
            // GrantPlayerResources in the resources demo maps Energy.
            mController.ContentBeenPurchased(quantity, ResourceType.Energy);
        }

        public void BuySoftCash(int quantity)
        {
            // Soft cash is sent as ResourceType.Cash.
            mController.ContentBeenPurchased(quantity, ResourceType.Cash);
        }

        public void BuyHardCash(int quantity)
        {
            // Hard cash is sent as ResourceType.Star.
            mController.ContentBeenPurchased(quantity, ResourceType.Star);
        }

        #endregion



        #region Private fields

           #region References

            /// <summary>
            /// Holds a reference to the controller instance.
            /// </summary>
            private IContainerDemoController mController;

           #endregion //END References

        #endregion //END Private fields
    }
}
