namespace BelsaZa
{
    /// <summary>
    /// Presenter for helper list items, e.g. helpers and invite buttons.
    /// </summary>
    public class HelperItemPresenter : GUIPresenter
    {
        /// <summary>
        /// Gets the view connected to this presenter.
        /// </summary>
        private IHelperItemView View
        {
            get { return this.mView as IHelperItemView; }
        }

        /// <summary>
        /// Gets the model connected to this presenter.
        /// </summary>
        private IHelperItemModel Model
        {
            get { return this.mModel as IHelperItemModel; }
        }

        /// <summary>
        /// Gets the helper data.
        /// </summary>
        public Helper Helper
        {
            get { return this.Model.Helper; }
        }

        /// <summary>
        /// Gets the type of this helper item.
        /// </summary>
        public HelperItemModel.HelperItemType Type
        {
            get { return this.Model.Type; }
        }

        /// <summary>
        /// Called once the view has been connected to this presenter.
        /// </summary>
        public override void OnViewConnected()
        {
            base.OnViewConnected();

            // Only later helper changes rebind the view; the current helper is not bound here.
            this.Model.OnHelperChanged += this.HandleOnHelperChanged;
        }

        /// <summary>
        /// Event handler for helper data change events.
        /// </summary>
        /// <param name="helper">Helper with new data.</param>
        private void HandleOnHelperChanged(Helper helper)
        {
            // The view is cleared before binding so state from the previous helper does not
            // remain.
            this.View.Reset();
            this.View.Bind(helper, this.Model.Type);
        }

        /// <summary>
        /// Gets side of current helper item.
        /// </summary>
        /// <returns>Side of the helper item.</returns>
        public TaskData.Side GetCurrentSide()
        {
            return this.Model.Side;
        }

        #region Actions
        /// <summary>
        /// Selects the item.
        /// </summary>
        public void SelectItem()
        {
            this.Model.SelectItem();
        }

        /// <summary>
        /// Notify about cooldown having ended, e.g. refresh OS share button, if selected.
        /// </summary>
        public void CooldownEnded()
        {
            // Rebinds with the current data so cooldown-dependent state refreshes.
            this.View.Reset();
            this.View.Bind(this.Model.Helper, this.Model.Type);
        }
        #endregion
    }
}
