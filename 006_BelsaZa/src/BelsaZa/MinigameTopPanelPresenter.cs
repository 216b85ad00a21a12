/*
 * Passes values from the panel's model to its view. When the view connects, the presenter copies
 * the title, side, filter objects and animation settings across, then calls CompleteInitialisation
 * last so the view has every value when it builds its state.
 */
using UnityEngine;

namespace BelsaZa
{
    public class MinigameTopPanelPresenter : GUIPresenter
    {
        public int CurrentStep
        {
            get { return Model.CurrentStep; }
        }

        public float StepProgress
        {
            // Each read advances the model's own timer by Time.deltaTime before computing
            // progress.
            get { return Model.StepProgress; }
        }        

        private IMinigameTopPanelView View
        {
            get { return mView as IMinigameTopPanelView; }
        }

        private IMinigameTopPanelModel Model
        {
            get { return mModel as IMinigameTopPanelModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            View.TitleText = Model.TitleText;
            View.CurrentSide = Model.CurrentSide;
            View.WhiteSideFilter = Model.WhiteSideFilter;
            View.BlackSideFilter = Model.BlackSideFilter;
            View.EnergyAnimationLength = Model.EnergyAnimationLength;
            View.RewardUpdateAnimName = Model.RewardUpdateAnimName;
            View.SimpleScaleAnimName = Model.SimpleScaleAnimName;
            View.CompleteInitialisation(Model.DisplayTitle);
        }
    }
}
