/*
 * Drives the fortune wheel button's look from a countdown timer. StartTimer builds the timer and
 * forces a first setup. Update then refreshes the timer text and switches the button to its free
 * state once the countdown ends. The free state shows flashing lights, the ticket animation and
 * the spin label. Otherwise the button shows constant lights and, when Init enabled it, the timer
 * label. Cheat menu entries are added on connect and removed again in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUI(typeof(FortuneWheelButtonPresenter))]
	public class FortuneWheelButtonView : GUIBaseView, IGUIView, IFortuneWheelButtonView
	{
        [SerializeField]
        private GameObject mFlashingLights;

        [SerializeField]
        private GameObject mConstantLights;
        
        [SerializeField]
        private Button mWheelDisplayButton;
		
        [SerializeField]
        private Text mTimerLabel;
        
        [SerializeField]
        private Text mSpinLabel;
		
		[SerializeField]
		private Animator mFreeTicket;
		private const string VisibleTicketBool = "Visible";
		
		private DexterUtils.CountdownTimer mButtonCooldown = null;

        private bool mShowTimer = false;
        /// <summary>
        /// Starts true so that SetupWheelType does nothing until StartTimer forces the first setup.
        /// </summary>
        private bool mIsSetupForFreeWheel = true;
		
		private FortuneWheelButtonPresenter Presenter
		{
			get{ return mPresenter as FortuneWheelButtonPresenter; }
		}
		
		public override bool IsRoot
		{
			get{ return true; }
		}
		
		public bool IsTimerDone
		{
			get
			{
				return mButtonCooldown != null && mButtonCooldown.IsTimerDone();
			}
		}

        /// <summary>
        /// True when at least one label is hidden, meaning SetButtonLabel has already picked one;
        /// both labels active counts as not yet set.
        /// </summary>
        private bool IsLabelInitialized
        {
            get
            {
                return !mTimerLabel.IsActive() || !mSpinLabel.IsActive();
            }
        }
		
		public void Update()
		{
            if (mButtonCooldown != null)
            {
                UpdateTimer();
                SetupWheelType(mButtonCooldown.IsTimerDone(), false);
            }
        }

        public void Init(bool showTimer)
        {
            mShowTimer = showTimer;
        }

        public void OnPress()
        {
            Presenter.OnPress();
        }

        public void StartTimer(DateTime startTime, TimeSpan duration)
        {
            this.mButtonCooldown = new DexterUtils.CountdownTimer(startTime, duration);

            SetupWheelType(mButtonCooldown.IsTimerDone(), true);
        }

        public void ShowTimer()
        {
            // Needs StartTimer to have run first, and only switches to the timer label while the
            // cooldown is still running.
            if (!mButtonCooldown.IsTimerDone())
                SetButtonLabel(false);
        }

        private void SetupWheelType(bool isFreeWheel, bool forceInitialization = false)
        {
            // Once the button is in its free state, the per-frame calls from Update stop here;
            // only the forced call from StartTimer can put it back into the cooldown look.
            if (mIsSetupForFreeWheel && !forceInitialization)
                return;

            if (isFreeWheel || !IsLabelInitialized)
                SetButtonLabel(isFreeWheel);

            mIsSetupForFreeWheel = isFreeWheel;
            mConstantLights.SetActive(!isFreeWheel);
            mFlashingLights.SetActive(isFreeWheel);
            mFreeTicket.SetBool(VisibleTicketBool, isFreeWheel);
        }
		
		private void SetButtonLabel(bool interactable)
        {
            // With mShowTimer false the spin label always shows and the timer label never does;
            // with it true, interactable shows the spin label and not interactable shows the timer
            // label.
            mSpinLabel.gameObject.SetActive(interactable || !mShowTimer);
            mTimerLabel.gameObject.SetActive(!interactable && mShowTimer);

            this.UpdateTimer();
        }
		
		private void UpdateTimer()
		{
            if (mTimerLabel.gameObject.activeSelf)
                mTimerLabel.text = this.mButtonCooldown.GetTimerDisplayTime();
        }
		
#region Cheat Menu
		public void ActivateCheats()
		{
            CheatMenu.AddAction("EndWheel", "End wheel btn delay", KeyCode.Alpha1, () =>
            {
                // Replaces the cooldown with one that ends two seconds from now, so Update flips
                // the button to free shortly after.
                this.mButtonCooldown = new DexterUtils.CountdownTimer(DateTime.Now, TimeSpan.FromSeconds(2));
            });

            CheatMenu.AddToggle("reduceWheelDelay", "Reduce Wheel Delay", KeyCode.Alpha2);
        }
#endregion Cheat Menu

        public override void OnDestroy()
        {
            CheatMenu.RemoveItem("EndWheel");
            CheatMenu.RemoveItem("reduceWheelDelay");

            base.OnDestroy();
        }
    }
}
