using System;
using System.Linq;
using UnityEngine;

namespace BelsaZa
{
    /// <summary>
    /// Concrete implementation of the Resources Demo model.
    /// </summary>
    public sealed class MVPC_ResourcesDemoModel : IGUIModel, MVPC_IResourcesDemoModel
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
        /// Initializes a new instance of the <see cref="MVPC_ResourcesDemoModel"/> class.
        /// </summary>
        public MVPC_ResourcesDemoModel()
        {
            Dummy = "ResourcesDemoModel";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MVPC_ResourcesDemoModel"/> class.
        /// </summary>
        /// <param name="controller">Controller.</param>
        public MVPC_ResourcesDemoModel(IResourceDemoController controller)
        {
            Dummy = "ResourcesDemoModel";

            mSceneController = controller;
        }

        #endregion


        #region IGUIModel implementation

        /// <summary>
        /// Cleanup the instance and free resources.
        /// </summary>
        public void Dispose()
        {
            mSceneController = null;

            // The event field is set to null here. If a grant arrives after Dispose, the invoke
            // below throws.
            _OnResourceBeenGranted = null;
        }

        #endregion

        #region MVPC_IResourcesDemoModel implementation

        /// <summary>
        /// Event to be notified on resource change.
        /// </summary>
        public event Action<ResourceType, float> OnResourceBeenGranted
        {
            add
            {
                _OnResourceBeenGranted += value;
            }
            remove
            {
                _OnResourceBeenGranted -= value;
            }
        }

        /// <summary>
        /// Gets the current social coin.
        /// </summary>
        /// <returns>The current social coin.</returns>
        public float GetCurrentSocialCoin()
        {
            // These values come from demo preset data, not from saved player data.
            return (mDemoData.SocialCoin);
        }

        /// <summary>
        /// Gets the current soft cash.
        /// </summary>
        /// <returns>The current soft cash.</returns>
        public float GetCurrentSoftCash()
        {
            return (mDemoData.SoftCash);
        }

        /// <summary>
        /// Gets the current hard cash.
        /// </summary>
        /// <returns>The current hard cash.</returns>
        public float GetCurrentHardCash()
        {
            return (mDemoData.HardCash);
        }

        /// <summary>
        /// Grants the player resources.
        /// </summary>
        /// <param name="resource">Resource type.</param>
        /// <param name="amount">Amount to increase in resource.</param>
        public void GrantPlayerResources(ResourceType resource, int amount)
        {
            // An unknown resource type leaves this at 0, and listeners are still told the new
            // value is 0.
            int newValue = 0;

            switch (resource)
            {
                case ResourceType.Energy:
                    // The addition is not checked for overflow, so a large amount can wrap an int.
                    mDemoData.SocialCoin = (mDemoData.SocialCoin + amount);
                    newValue = mDemoData.SocialCoin;
                    break;
                case ResourceType.Cash:
                    mDemoData.SoftCash = (mDemoData.SoftCash + amount);
                    newValue = mDemoData.SoftCash;
                    break;
                case ResourceType.Star:
                    mDemoData.HardCash = (mDemoData.HardCash + amount);
                    newValue = mDemoData.HardCash;
                    break;
                default:

                    break;
            }

            // The field starts with an empty delegate, so the invoke works with no subscribers
            // until Dispose sets it to null.
            _OnResourceBeenGranted(resource, newValue);
        }

        #endregion

        #region Private fields
           #region Class Properties

            /// <summary>
            /// Holds a reference to the scene controller instance.
            /// </summary>
            public IResourceDemoController mSceneController;

            #region Player Data

            /// <summary>
            /// Holds a reference to the current player data.
            /// </summary>
            private PresetData mDemoData = new PresetData();

            /// <summary>
            /// Represents the preset player demo data set.
            /// </summary>
            private class PresetData
            {
                /// <summary>
                /// Starting demo balances: 10 social coin, 400 soft cash, 100 hard cash.
                /// </summary>
                public int SocialCoin = 10;
                public int SoftCash = 400;
                public int HardCash = 100;
            }

            #endregion

            #region Events

            /// <summary>
            /// Holds the event for listening from the outside.
            /// </summary>
            private Action<ResourceType, float> _OnResourceBeenGranted = delegate {};

           #endregion

        #endregion

        #endregion
    }
}
