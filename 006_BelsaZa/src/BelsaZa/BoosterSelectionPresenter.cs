namespace BelsaZa
{
    /// <summary>
    /// Presenter for booster selection panel.
    /// </summary>
    public class BoosterSelectionPresenter : GUIPresenter
    {
        /// <summary>
        /// Gets the view connected to this presenter.
        /// </summary>
        private IBoosterSelectionView View
        {
            get { return this.mView as IBoosterSelectionView; }
        }

        /// <summary>
        /// Gets the model connected to this presenter.
        /// </summary>
        private IBoosterSelectionModel Model
        {
            get { return this.mModel as IBoosterSelectionModel; }
        }

        /// <summary>
        /// Called once the view has been connected to this presenter.
        /// </summary>
        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // The panel is hidden until strategic boosters are learned, but costs are still set
            // up.
            this.View.SetPanelActive(this.Model.IsStrategicBoosterLearned);
            this.View.InitializeBoosters(this.Model.BoosterValues);
        }

        #region Actions
        /// <summary>
        /// Gets the position of specified resource.
        /// </summary>
        /// <param name="resType">Resource type position is wanted for.</param>
        /// <returns>World space position of the resource.</returns>
        public UnityEngine.Vector3 GetResourcePosition(ResourceType resType)
        {
            // Booster cash animations fly to the launch controller's cash position.
            return this.Model.LaunchController.GetResourcePosition(resType);
        }
        #endregion
    }
}
