/*
 * Runs the fortune wheel button. On connection it sets up the view's countdown from the model's
 * last press time and delay. Each press, or a wheel reset from the model, checks whether the spin
 * is free, restarts the cooldown if it is, and opens the wheel with a close callback that brings
 * back the timer label.
 */
namespace BelsaZa
{
    public class FortuneWheelButtonPresenter : GUIPresenter
    {
        public FortuneWheelButtonPresenter()
        {
        }

        private IFortuneWheelButtonView View
        {
            get{ return mView as IFortuneWheelButtonView; }
        }

        private IFortuneWheelButtonModel Model
        {
            get{ return mModel as IFortuneWheelButtonModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            this.View.Init(this.GetShowTimer());
            this.View.StartTimer(Model.LastPressTime, Model.DelayBetweenUses);
            this.View.ActivateCheats();
            this.Model.OnWheelReset += OnPress;
        }

        public bool GetShowTimer()
        {
            return Model.GetShowTimer();
        }

        public void OnPress()
        {
            bool isFreeWheel = View.IsTimerDone;

            if (isFreeWheel)
            {
                // Reset must come first, because StartTimer then reads the new LastPressTime and
                // the cooldown restarts from this press.
                this.Model.ResetFortuneWheelLastUseTime();
                this.View.StartTimer(Model.LastPressTime, Model.DelayBetweenUses);
            }

            this.Model.ShowFortuneWheel(isFreeWheel, WheelClose);
        }

        private void WheelClose()
        {
            this.View.ShowTimer();
            this.Model.UnegisterOnWheelCloseComplete(WheelClose);
        }
    }
}
