/*
 * Connects the case-unlock view to its model: it pushes the cash cost and the translation warning
 * into the view and forwards button presses to the model.
 */
using Taldavex.Promise;
using System;

namespace BelsaZa
{
    public class WorldmapNewCaseUnlockPresenter : GUIPresenter
    {
        private IWorldmapNewCaseUnlockView View
        {
            get { return mView as IWorldmapNewCaseUnlockView; }
        }

        private IWorldmapNewCaseUnlockModel Model
        {
            get { return mModel as IWorldmapNewCaseUnlockModel; }
        }

        /// <summary>
        /// Expose the model's countdown state to the view.
        /// </summary>
        public bool TimerFinished { get { return Model.TimerFinished; } }
        public TimeSpan RemainingTime { get { return Model.RemainingTime; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            View.SetCost(Model.CashCost);
            View.StartUpdate();
            View.ShowTranslationWarning(!Model.IsCaseTranslated);
            // Lets the model close the view, and routes the view's close-complete event back to
            // the model so unlock and movement handling run after the popup is gone.
            Model.ClosePopup += Close;
            (View as GUIBaseView).OnCloseComplete += Model.OnCloseComplete;
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }

        public void OnSocialCoinsClicked(Action<Action> callback)
        {
            Model.OnSocialCoinsClicked(callback);
        }

        public void OnRealMoneyClicked()
        {
            Model.OnRealMoneyClicked();
        }


        public void OnWaitedClicked()
        {
            Model.OnWaitedClicked();
        }
    }

}
