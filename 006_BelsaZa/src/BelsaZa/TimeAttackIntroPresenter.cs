/*
 * Presenter for the time-attack intro. When the view connects, it starts the intro and shows the
 * model's time limit. Close fires the model's ending callback, refreshes the scene timer label,
 * then closes this GUI.
 */
using Taldavex;
using UnityEngine;

namespace BelsaZa
{
    public class TimeAttackIntroPresenter : GUIPresenter
    {
        public TimeAttackIntroPresenter()
        {
        }

        ITimeAttackIntroView View { get { return mView as ITimeAttackIntroView; } }
        ITimeAttackIntroModel Model { get { return mModel as ITimeAttackIntroModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Initialize();
            View.SetTimeLabel(Model.TimeLimit);
        }

        public void Close()
        {
            Model.EndingIntro();
            Model.UpdateTimer();
            (View as GUIBaseView).CloseGui();
        }
    }
}
