/*
 * Builds and drives the row of tactical booster buttons. Initialize pairs each configured booster
 * with a button by name, applies the happy-hours cost modifier, and binds each button to the
 * player's booster inventory so its count refreshes on change. The view also decides which booster
 * may play its inactivity feedback, greys out or activates all buttons together, and relays the
 * presenter's indice-count event to its own subscribers. SetPresenter must run before Initialize,
 * because both read Presenter. Dispose undoes the inventory bindings and the presenter
 * subscription.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using BelsaZa;
using UnityEngine;
using Action = System.Action;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUI(typeof(TacticalBoostersPresenter))]
    [MockModel(typeof(TacticalBoostersMockModel))]
    public class TacticalBoostersView : GUIBaseView, ITacticalBoostersView
    {
        /// <summary>
        /// Serialized pairing of a config name with a booster; SetCurrentBoosters matches
        /// EconomyConfig entries against Name.
        /// </summary>
        [Serializable]
        public class BoosterData
        {
            public string             Name;
            public TacticalBooster    Booster;
        }
        private const string              HighlightAnimationName   = "PulsingOutlineLegacy";
        private const string              TutorialOutlineTrigger   = "Focus";
        private const float               CostTextFreeXPosition    = 0f;
        private const float               CostTextPayingXPosition  = -13.95f;

        private const int BoosterCount = 3;
        
        [SerializeField]
        private BoosterData[]          mBoosterTemplates;
        [SerializeField]
        private TacticalBoosterButton[]  mBoosterButtons;
        [SerializeField]
        private Material                 mGrayScale;

        /// <summary>
        /// Gate for ValidateInactivityFeedback: while false, no booster is allowed to start its
        /// feedback.
        /// </summary>
        private bool mIsBoosterFeedbackActive = false;

        private List<TacticalBooster>    mCurrentBoosters;
        /// <summary>
        /// Starts as a no-op delegate so OnIndiceCountChanged can invoke it without a null check
        /// while nothing has subscribed; Dispose sets it to null.
        /// </summary>
        private Action<int>              mIndiceCountChangedEvent = _ => { };
        private bool                     mDisposed;
        /// <summary>
        /// Booster whose inactivity feedback is currently playing, or null; NotifyFeedbackEnd
        /// clears it.
        /// </summary>
        private TacticalBooster          mCurrentlyPlayingFeedback;

        public event Action<int> IndiceCountChangedEvent
        {
            add
            {
                mIndiceCountChangedEvent += value;
            }
            remove
            {
                mIndiceCountChangedEvent -= value;
            }
        }

        private TacticalBoostersPresenter Presenter { get { return mPresenter as TacticalBoostersPresenter; } }
        

        public override bool IsRoot
        {
            get { return true; }
        }
        
        
        
        /// <summary>
        /// The presenter event is hooked after base.SetPresenter has stored the presenter, because
        /// Presenter reads that stored reference; Dispose removes the hook.
        /// </summary>
        public override void  SetPresenter(IGUIPresenter presenter)
        {
            base.SetPresenter(presenter);
            Presenter.IndiceCountChangedEvent += OnIndiceCountChanged;
        }
        
        public void Initialize()
        {
            SetCurrentBoosters();
        }

        private void SetCurrentBoosters()
        {
            EconomyConfig.TacticalBoosterData[] tacticalBoosterData = Presenter.GetTacticalBoosterData();
            // The config must supply exactly one entry per button, matched by position; otherwise
            // an error is logged and no booster is set up, leaving mCurrentBoosters as it was.
            if(tacticalBoosterData == null || tacticalBoosterData.Length != mBoosterButtons.Length)
            {
                Debug.LogError("Missing TacticalBoosterData in EconomyConfig!");
                return;
            }
            SaveData.BoosterInventory boosterData = TaldavexSingleton.Context.CurrentUser.Get().GetBoosterData();
            var happyHoursConfig = SwrveConfig.Get<HappyHoursConfig>();
            
            mCurrentBoosters = new List<TacticalBooster>();
            for ( int i = 0; i < mBoosterButtons.Length; ++i )
            {
                // Config entry i picks, by name, the booster template for button i; a name with no
                // matching template yields null.
                TacticalBooster booster = GetTacticalBoosterFromPool( tacticalBoosterData[i].Name );
                // The config cost goes through the happy-hours modifier for cash before the
                // booster receives it.
                booster.Initialize(this, mBoosterButtons[i], happyHoursConfig.ApplyResourceModifier(tacticalBoosterData[i].Cost, ResourceType.Cash));
                booster.IsHappyHoursAffected = happyHoursConfig.GetCurrentHappyHours().Type ==
                                              HappyHoursConfig.HappyHoursType.BoosterCostReduced;
                mBoosterButtons[i].SetupButton( booster, mGrayScale);
                mCurrentBoosters.Add( booster );
                // The subscription keeps the count live on later changes, and the direct
                // UpdateDisplay call right after shows the current amount at once, since no change
                // event has fired yet.
                boosterData.RegisterOnChange(booster.BoosterType(), mBoosterButtons[i].UpdateDisplay);
                mBoosterButtons[i].UpdateDisplay(0, boosterData.Amount(booster.BoosterType()));
                // Passes true while the FTUE flag TacticalBoosterLearned is not set, and false
                // once it is.
                booster.ActivateBooster(!FTUEUtils.FTUEData.TacticalBoosterLearned.Get());
            }
        }
        
        /// <summary>
        /// Linear search of the templates by exact name; the first match wins, and null is returned
        /// when none matches.
        /// </summary>
        private TacticalBooster GetTacticalBoosterFromPool(string name)
        {
            for(int i = 0; i < mBoosterTemplates.Length; ++i)
            {
                if(mBoosterTemplates[i].Name == name)
                    return mBoosterTemplates[i].Booster;
            }
            return null;
        }
        
        /// <summary>
        /// Returns null for an index at or past the button count.
        /// </summary>
        public Button GetTacticalBoosterButton(int index)
        {
            if(index < mBoosterButtons.Length)
                return mBoosterButtons[index].Button;
            return null;
        }

        public string GetTacticalBoosterIconName(int index)
        {
            return mBoosterButtons[index].IconName;
        }

        public void ActivateHelperTacticalBooster(int indiceCount)
        {
            Presenter.HoView.ActivateHelperTacticalBooster(indiceCount);
        }

        public void ShowBoosters()
        {
            GetComponent<Animation>().Play("TacticalBoostersDisplaySequence");
        }

        public void ActivateInactivityFeedback(bool active)
        {
            mIsBoosterFeedbackActive = active;
        }
        
        /// <summary>
        /// Decides whether booster may start its inactivity feedback now and, if so, records it as
        /// the one playing. An equal or lower FeedbackPriority value takes over: if the current
        /// booster has priority 2 and the new one 1, then 2 &gt;= 1, so the current feedback is
        /// stopped and this returns true. With the values swapped it returns false. A booster that
        /// asks again while its own feedback is playing gets false.
        /// </summary>
        public bool ValidateInactivityFeedback(TacticalBooster booster)
        {
            if (!mIsBoosterFeedbackActive || mCurrentlyPlayingFeedback == booster)
            {
                return false;
            }
            if (mCurrentlyPlayingFeedback == null || mCurrentlyPlayingFeedback.FeedbackPriority() >= booster.FeedbackPriority())
            {
                if (mCurrentlyPlayingFeedback != null)
                {
                    mCurrentlyPlayingFeedback.StopInactivityFeedback();
                }
                mCurrentlyPlayingFeedback = booster;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when feedback finishes, so the next ValidateInactivityFeedback call starts with
        /// no booster playing.
        /// </summary>
        public void NotifyFeedbackEnd()
        {
            mCurrentlyPlayingFeedback = null;
        }

        public void SetButtonAsUsable(int index, bool usable)
        {
            mBoosterButtons[index].SetUsable( usable );
        }
        
        public void GreyOutAllBoosters(bool greyedOut = true)
        {
            for(int i = 0; i < mBoosterButtons.Length; ++i)
            {
                mBoosterButtons[i].GreyOut(greyedOut);
            }
        }
        
        /// <summary>
        /// Loops over the button count but indexes mCurrentBoosters, so SetCurrentBoosters must
        /// already have filled one booster per button.
        /// </summary>
        public void ActivateAllBoosters(bool active)
        {
            for(int i = 0; i < mBoosterButtons.Length; ++i)
            {
                mCurrentBoosters[i].ActivateBooster(active);
            }
        }

        public void RegisterOnIndiceCountChange(Action<int> onIndiceCountChange)
        {
            IndiceCountChangedEvent += onIndiceCountChange;
        }

        public void UnregisterOnIndiceCountChange(Action<int> onIndiceCountChange)
        {
            IndiceCountChangedEvent -= onIndiceCountChange;
        }
        
        /// <summary>
        /// Cleanup runs once, guarded by mDisposed, and the base Dispose is called every time.
        /// Booster i is unregistered with button i's UpdateDisplay, the same pairing
        /// SetCurrentBoosters registered. Method-group delegates with the same target and method
        /// compare equal, so the removal matches the registration.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (mCurrentBoosters != null)
                {
                    var boosterData = TaldavexSingleton.Context.CurrentUser.Get().GetBoosterData();
                    for (var i = 0; i < mCurrentBoosters.Count; ++i)
                    {
                        boosterData.UnregisterOnChange(mCurrentBoosters[i].BoosterType(), mBoosterButtons[i].UpdateDisplay);
                    }
                    mCurrentBoosters.Clear();
                    mCurrentBoosters = null;
                }
                // From here on OnIndiceCountChanged must not run, which is why the presenter
                // subscription is removed right after.
                mIndiceCountChangedEvent = null;
                if (Presenter != null)
                    Presenter.IndiceCountChangedEvent -= OnIndiceCountChanged;
                mDisposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Relays the presenter's count to every handler registered on this view's event.
        /// </summary>
        private void OnIndiceCountChanged(int val)
        {
            mIndiceCountChangedEvent (val);
        }
    }
}
