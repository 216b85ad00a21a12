namespace BelsaZa
{
    using System;

    /// <summary>
    /// Model for helper list items, e.g. helpers and invite buttons.
    /// </summary>
    public sealed class HelperItemModel : IDisposable, IHelperItemModel
    {
        /// <summary>
        /// Helper data.
        /// </summary>
        private Helper mHelper;

        #region Delegates & Events
        /// <summary>
        /// Called when helper data has changed.
        /// </summary>
        private System.Action<Helper> mOnHelperChanged = (Helper a) => { };

        /// <summary>
        /// Called when item has been selected on helper panel.
        /// </summary>
        private System.Action<Helper> mOnItemSelection = (Helper a) => { };
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="HelperItemModel"/> class.
        /// DO NOT USE - only here to have the editor not throw a warning about a missing parameterless constructor (Code Analysis)
        /// </summary>
        public HelperItemModel()
        {
            // Leaves the helper null, which listeners must tolerate.
            this.Type = HelperItemType.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HelperItemModel"/> class.
        /// </summary>
        /// <param name="helper">Helper data.</param>
        /// <param name="type">Type of the helper item.</param>
        /// <param name="side">Side of the item (for FTUE handling of specific buttons.</param>
        /// <param name="onSelect">Callback for selecting the item.</param>
        public HelperItemModel(Helper helper, HelperItemType type, TaskData.Side side, System.Action<Helper> onSelect)
        {
            this.mHelper = helper;
            this.Type = type;
            this.Side = side;

            // Adds the callback to the empty default, so a null onSelect is tolerated.
            this.OnItemSelection += onSelect;
        }

        /// <summary>
        /// Type of helper items.
        /// </summary>
        public enum HelperItemType
        {
            /// <summary>
            /// Not defined.
            /// </summary>
            None,

            /// <summary>
            /// Generic helper (FB friend portrait).
            /// </summary>
            Generic,

            /// <summary>
            /// FB friends.
            /// </summary>
            Friend,

            /// <summary>
            /// Invite button.
            /// </summary>
            Invite,

            /// <summary>
            /// OS share button.
            /// </summary>
            OSShare,
        }

        #region Events (internal)
        /// <summary>
        /// Called when helper data has changed.
        /// </summary>
        public event System.Action<Helper> OnHelperChanged
        {
            add { this.mOnHelperChanged += value; }
            remove { this.mOnHelperChanged -= value; }
        }

        /// <summary>
        /// Called when item has been selected on helper panel.
        /// </summary>
        public event System.Action<Helper> OnItemSelection
        {
            add { this.mOnItemSelection += value; }
            remove { this.mOnItemSelection -= value; }
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Gets or sets the helper data of this item.
        /// </summary>
        public Helper Helper
        {
            get { return this.mHelper; }
            set
            {
                this.mHelper = value;
                // Every assignment notifies listeners, even when the value is unchanged.
                this.mOnHelperChanged(this.mHelper);
            }
        }

        /// <summary>
        /// Gets or sets type of the helper item.
        /// </summary>
        public HelperItemType Type { get; set; }

        /// <summary>
        /// Gets or sets the side of this item.
        /// </summary>
        public TaskData.Side Side { get; set; }
        #endregion

        #region Actions
        /// <summary>
        /// Selects the item.
        /// </summary>
        public void SelectItem()
        {
            // After Dispose the delegates are null, so selecting a disposed item throws.
            this.mOnItemSelection(this.Helper);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Dispose of system resources.
        /// </summary>
        public void Dispose()
        {
            this.mHelper = null;
            // Clearing delegates drops listener references so presenters can be collected.
            this.mOnHelperChanged = null;
            this.mOnItemSelection = null;
        }
        #endregion
    }
}
