/*
 * Shows the player's experience, energy, cash and star bars, driven by its presenter. Initialize
 * sets up the bars, hidden widgets and level text, and starts an idle coroutine that pulses each
 * bar in turn until a resource click restarts it. Initialize also publishes the view through a
 * static instance that the static helpers use. Model change events arrive through the change
 * handlers, which move bar targets and play feedback clips; experience overflow loops the bar and
 * refreshes level data from the presenter. Close stops idle feedback before closing through the
 * presenter, and Dispose unhooks events, drops references and clears the static instance.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Taldavex.GUI;
using Taldavex.MVP;
using Taldavex.Promise;
using UnityEngine;
using UnityEngine.UI;
using Swrve;

namespace BelsaZa
{
    [MockModel(typeof(MockResourcesModel))]
    [GUI(typeof(ResourcesPresenter))]
    public sealed class ResourcesView : GUIBaseView, IGUIView, IResourcesView
    {
        #region ResourceBars class
        /// <summary>
        /// Inspector-filled references to the four bars, their icons and three phantom objects;
        /// Init must run before Phantoms is read, as HidePhantom does.
        /// </summary>
        [System.Serializable]
        public class ResourceBars
        {
            public ProgressBar Experience;
            public ProgressBar Energy;
            public ProgressBar Cash;
            public ProgressBar CaseStars;
            public Transform ExperienceIcon;
            public Transform EnergyIcon;
            public Transform EnergyBarIcon;
            public Transform CashIcon;
            public Transform CaseStarsIcon;
            public Transform BoostEnergyIcon;
            public Dictionary<ResourceType, GameObject> Phantoms;

            [SerializeField]
            private GameObject mExperiencePhantom;

            [SerializeField]
            private GameObject mEnergyPhantom;

            [SerializeField]
            private GameObject mCashPhantom;

            public void Init()
            {
                // Only experience, energy and cash get phantoms, so lookups for stars miss and
                // HidePhantom returns early for them.
                Phantoms = new Dictionary<ResourceType, GameObject>(4);
                Phantoms.Add(ResourceType.Experience, mExperiencePhantom);
                Phantoms.Add(ResourceType.Energy, mEnergyPhantom);
                Phantoms.Add(ResourceType.Cash, mCashPhantom);
            }
        }
        #endregion

        /// <summary>
        /// Animation clip names played on the bar widgets' Animation components.
        /// </summary>
        private const string ApparitionFTUE = "FTUEApparition";

        private const string ResourceChangeFeedback = "Pulse";
        private const string InactivityFeedback = "Inactive";
        private const string LowEnergyFeedback = "LowEnergy";
        private const string BoostEnergyPulseFeedback = "BoostEnergyPulse";
        private IResourceTranslationController mController;

        [SerializeField]
        private GameObject mBackground1;
        [SerializeField]
        private FadeAndMove mAnimation;

        [SerializeField]
        private Button[] mButtonsMore;
        [SerializeField]
        private Button mBoostEnergyBarButton;
        [SerializeField]
        private GameObject mBoostEnergyBarIcon;
        [SerializeField]
        private GameObject mOriginalEnergyBarIcon;

        public ResourceBars mHUD;

        public Text mPlayerLevel;

        public GameObject mEnergyGainTimer;

        /// <summary>
        /// Seconds of inactivity before the first bar pulses. The presenter overwrites this and the
        /// interval, but a wait the coroutine has already created keeps the value it was built
        /// with.
        /// </summary>
        private float mInactivityFeedbackDelay = 20.0f;

        private float mInactivityAnimationsInterval = 4.0f;

        private IEnumerator mOnIdleCoroutine;

        private bool mDisposed = false;

        /// <summary>
        /// Set in Initialize and cleared in Dispose; the static helpers reach the live view through
        /// it.
        /// </summary>
        private static ResourcesView _instance;

        /// <summary>
        /// Starts as an empty delegate so CallOnResourceClick can invoke it with no subscribers;
        /// the presenter adds the model's handler and InitializeInactivity adds the idle reset.
        /// </summary>
        private System.Action<ResourceType> OnResourceClick = delegate { };

        private ResourcesPresenter Presenter
        {
            get { return mPresenter as ResourcesPresenter; }
        }


        public override bool IsRoot
        {
            get { return true; }
        }

        public float InactivityFeedbackDelay
        {
            set { mInactivityFeedbackDelay = value; }
        }

        public float InactivityAnimationsInterval
        {
            set { mInactivityAnimationsInterval = value; }
        }

        /// <summary>
        /// Added to every cash value shown by OnCashChanged, so with a value of 20 a real balance
        /// of 100 displays as 120; it starts at 0.
        /// </summary>
        public int CashFakedValue
        {
            get;
            set;
        }

        public void RegisterOnResourceClick(System.Action<ResourceType> callback)
        {
            OnResourceClick += callback;
        }

        public void UnregisterOnResourceClick(System.Action<ResourceType> callback)
        {
            OnResourceClick -= callback;
        }

        /// <summary>
        /// When false, OnCashChanged ignores cash updates entirely, neither moving the bar nor
        /// pulsing it; it is set through ToggleResourceAnim.
        /// </summary>
        private bool mShowResourcesAnim = true;

        public static ResourcesView Instance
        {
            get { return _instance; }
        }

        public static bool HasInstance
        {
            get { return _instance != null; }
        }

        /// <summary>
        /// Order matters here. The HUD dictionary is built before phantoms are hidden, and maximums
        /// are set before starting values. The timer visibility is worked out only after the energy
        /// target is known.
        /// </summary>
        public void Initialize(ResourcesPresenter.InitialValues data)
        {
            _instance = this;

            mHUD.Init();
            SetEnergyLowerTreshold();

            SetInvisibleResources(data.InvisibleResourceBars);
            SetInvisiblePhantoms(data.InvisiblePhantoms);

            // Set values
            SetStartingResourcesMaximum(data.ResourceStartingMaximums);
            SetStartingResourcesDisplayedValue(data.ResourceStartingValues);

            UpdateEnergyTimerVisibility();
            InitializeLevelDisplay(data.Level);
            InitializeInactivity();

            // Without an object tagged Scorescreen the first background is hidden; with one, its
            // FadeAndMove animation is switched on instead.
            if (GameObject.FindWithTag("Scorescreen") == null)
            {
                mBackground1.SetActive(false);
            }

            else
            {
                mAnimation.enabled = true;

            }
            // The more buttons stay usable only when the data allows interaction and the cash
            // tutorial step has been learned.
            if (!data.IsInteractable || !TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().ResourceCashLearned.Get())
            {
                foreach (Button button in mButtonsMore)
                {
                    button.interactable = false;
                }
            }
            // The boost energy icon replaces the plain one only on the world map or case scene
            // after the cash tutorial step; every other case shows the plain icon.
            if (Scenes.CurrentScene == Scenes.WorldMap || Scenes.CurrentScene == Scenes.CaseScene)
            {
                if (FTUEUtils.FTUEData.ResourceCashLearned.Get())
                {
                    mOriginalEnergyBarIcon.SetActive(false);
                    mBoostEnergyBarIcon.SetActive(true);
                }
                else
                {
                    mOriginalEnergyBarIcon.SetActive(true);
                    mBoostEnergyBarIcon.SetActive(false);
                }
            }
            else
            {              
                mOriginalEnergyBarIcon.SetActive(true); 
                mBoostEnergyBarIcon.SetActive(false);
            }
        }

        private void SetEnergyLowerTreshold()
        {
            EconomyConfig conf = SwrveConfig.Get<EconomyConfig>();

            // Energy under this cost counts as low, which OnEnergyChanged uses to pick the
            // LowEnergy clip.
            mHUD.Energy.SetLowerTreshold(conf.HoEnergyCost);
        }

        private void SetInvisibleResources(List<ResourceType> hiddenResources)
        {
            // A null list hides nothing and also skips the cash re-enable below.
            if (hiddenResources != null)
            {
                foreach (ResourceType resourceType in hiddenResources)
                {
                    HideResource(resourceType);
                }

                if (!hiddenResources.Contains(ResourceType.Cash))
                {
                    // Unhide cash in case the car test wasn't active
                    GameObject cashWidget = GetWidgetGameObject(ResourceType.Cash);

                    if (cashWidget != null)
                    {
                        cashWidget.SetActive(true);
                    }
                }
            }
        }

        private void SetInvisiblePhantoms(List<ResourceType> hiddenPhantoms)
        {
            if (hiddenPhantoms != null)
            {
                foreach (ResourceType resourceType in hiddenPhantoms)
                {
                    HidePhantom(resourceType);
                }
            }
        }

        private void InitializeLevelDisplay(int level)
        {
            // Init
            mPlayerLevel.text = level.ToString();

            // Need to listen to the looping event to update the final level
            mHUD.Experience.OnLooping += OnExperienceLooped;
        }

        private void InitializeInactivity()
        {
            // The enumerator is kept because StopCoroutine needs that same instance to stop it.
            mOnIdleCoroutine = OnIdle();
            StartCoroutine(mOnIdleCoroutine);

            // From here on, every resource click restarts the idle countdown from zero.
            OnResourceClick += ResetInactivityFeedback;
        }

        public void CancelInactivityFeedback()
        {
            if (mOnIdleCoroutine != null)
            {
                StopCoroutine(mOnIdleCoroutine);
            }

            mOnIdleCoroutine = null;
        }

        public void PulseEnergyBar()
        {
            mHUD.Energy.GetComponent<Animation>().Play(BoostEnergyPulseFeedback);
        }

        // Called by button
        public void OnBoostEnergyBarClicked()
        {
            // Opens the boost energy dialog with this view and the controller from SetController;
            // the controller field is null if SetController was never called.
            BoostEnergyBarModel model = new BoostEnergyBarModel(this, mController);
            GUIManager.ShowUI<BoostEnergyBarView>(model, delegate {}).Done();
        }

        /// <summary>
        /// The unused parameter gives this the Action&lt;ResourceType&gt; shape so it can subscribe
        /// to OnResourceClick; the default lets other code call it with no argument.
        /// </summary>
        public void ResetInactivityFeedback(ResourceType unused = ResourceType.None)
        {
            CancelInactivityFeedback();

            mOnIdleCoroutine = OnIdle();
            StartCoroutine(mOnIdleCoroutine);
        }

        /// <summary>
        /// Loops until stopped. With the default 20 s delay and 4 s interval, experience pulses at
        /// 20 s, energy at 24 s, cash at 28 s and stars at 32 s, and the next experience pulse
        /// comes at 52 s. PlayQueued waits for any clip running on that bar to finish first.
        /// </summary>
        private IEnumerator OnIdle()
        {
            while (true)
            {
                yield return new WaitForSeconds(mInactivityFeedbackDelay);

                mHUD.Experience.GetComponent<Animation>().PlayQueued(InactivityFeedback);

                yield return new WaitForSeconds(mInactivityAnimationsInterval);

                mHUD.Energy.GetComponent<Animation>().PlayQueued(InactivityFeedback);

                yield return new WaitForSeconds(mInactivityAnimationsInterval);

                mHUD.Cash.GetComponent<Animation>().PlayQueued(InactivityFeedback);

                yield return new WaitForSeconds(mInactivityAnimationsInterval);

                mHUD.CaseStars.GetComponent<Animation>().PlayQueued(InactivityFeedback);
            }
        }

        public void SetController(IResourceTranslationController controller)
        {
            mController = controller;
        }

        #region Methods for the event subscription in order to update the widgets

        /// <summary>
        /// The keys Experience, Energy, Cash and Star must all be present, because the dictionary
        /// indexer throws KeyNotFoundException otherwise.
        /// </summary>
        private void SetStartingResourcesDisplayedValue(Dictionary<ResourceType, int> values)
        {
            mHUD.Experience.SetTargetValue(values[ResourceType.Experience], true);
            mHUD.Energy.SetTargetValue(values[ResourceType.Energy], true);
            mHUD.Cash.SetTargetValue(values[ResourceType.Cash], true);
            mHUD.CaseStars.SetTargetValue(values[ResourceType.Star], true);
        }

        /// <summary>
        /// Only experience and energy take a maximum, so this dictionary needs both of those keys.
        /// </summary>
        private void SetStartingResourcesMaximum(Dictionary<ResourceType, int> maximums)
        {
            mHUD.Experience.Maximum = maximums[ResourceType.Experience];
            mHUD.Energy.Maximum = maximums[ResourceType.Energy];
        }

        /// <summary>
        /// Changes only the energy maximum; the current value and the timer visibility are left as
        /// they are.
        /// </summary>
        public void ReloadEnergyBarAfterBoost(int energyCap)
        {
            mHUD.Energy.Maximum = energyCap;
        }

        /// <summary>
        /// Returns null for types other than the four bars, such as None, so every caller
        /// null-checks the result.
        /// </summary>
        private GameObject GetWidgetGameObject(ResourceType type)
        {
            GameObject entry = null;

            switch (type)
            {
                case ResourceType.Experience: entry = mHUD.Experience.gameObject; break;
                case ResourceType.Energy: entry = mHUD.Energy.gameObject; break;
                case ResourceType.Cash: entry = mHUD.Cash.gameObject; break;
                case ResourceType.Star: entry = mHUD.CaseStars.gameObject; break;
                default: break;
            }

            return entry;
        }

        public Vector3 GetResourceIconPosition(ResourceType resourceType)
        {
            // Energy uses the plain icon while it is active in the hierarchy and the boost icon
            // otherwise, matching the icon swap in Initialize. Unknown types log a warning and
            // fall back to the plain energy icon position.
            switch (resourceType)
            {
                case ResourceType.Energy:
                    if (mHUD.EnergyIcon.gameObject.activeInHierarchy)
                    {
                        return mHUD.EnergyIcon.position;
                    }
                    else
                    {
                        return mHUD.BoostEnergyIcon.position;
                    }
                case ResourceType.Cash:
                    return mHUD.CashIcon.position;
                case ResourceType.Experience:
                    return mHUD.ExperienceIcon.position;
                case ResourceType.Star:
                    return mHUD.CaseStarsIcon.position;
                default:
                    Debug.LogWarning(string.Format("Sprite for resource [{0}] cannot be found", resourceType));
                    return mHUD.EnergyIcon.position;
            }
        }

        public void ShowResourceForTheFirstTime(ResourceType type)
        {
            // Counts as activity, so the idle countdown restarts.
            ResetInactivityFeedback();

            GameObject resourceWidget = GetWidgetGameObject(type);

            if (resourceWidget != null)
            {
                resourceWidget.SetActive(true);
                // Sample applies the clip's pose at once, so the newly activated widget does not
                // show its unanimated state first.
                resourceWidget.gameObject.GetComponent<Animation>().Play(ApparitionFTUE);
                resourceWidget.gameObject.GetComponent<Animation>().Sample();
            }
        }

        private void HideResource(ResourceType type)
        {
            GameObject resourceWidget = GetWidgetGameObject(type);

            if (resourceWidget != null)
            {
                resourceWidget.SetActive(false);
            }
        }

        private void HidePhantom(ResourceType type)
        {
            // Stars have no phantom entry, so they return here.
            if (!mHUD.Phantoms.ContainsKey(type))
            {
                return;
            }

            GameObject phantom = mHUD.Phantoms[type];

            if (phantom != null)
            {
                phantom.SetActive(false);
            }
        }

        public void OnExperienceChanged(int old, int current)
        {
            // Decreases are ignored: no sound plays and the bar does not change.
            if (old > current)
            {
                return;
            }

            MasterAudio.PlaySoundAndForget("Level_Increment");
            mHUD.Experience.SetTargetValue(current);

            // Overflow carries into the next level. With Maximum 100 and a new total of 130, the
            // bar loops and continues to 30, and OnExperienceLooped handles the looping event.
            if (mHUD.Experience.IsMaximumReachedByTarget)
            {
                mHUD.Experience.LoopTo(current - mHUD.Experience.Maximum);
            }

            mHUD.Experience.gameObject.GetComponent<Animation>().PlayQueued(ResourceChangeFeedback);
        }

        public void OnEnergyChanged(int old, int current)
        {
            mHUD.Energy.SetTargetValue(current);

            // Recomputed after the new target is set, so the timer hides as soon as the target
            // reaches maximum.
            UpdateEnergyTimerVisibility();

            // Only a drop that leaves the target under the low threshold plays LowEnergy; gains,
            // and drops that stay above it, play the regular pulse. Play, unlike PlayQueued,
            // interrupts a running clip.
            if (old > current && mHUD.Energy.TargetIsUnderLowerTreshold)
            {
                mHUD.Energy.gameObject.GetComponent<Animation>().Play(LowEnergyFeedback);
            }
            else
            {
                mHUD.Energy.gameObject.GetComponent<Animation>().Play(ResourceChangeFeedback);
            }
        }

        public void OnCashChanged(int old, int current)
        {
            if (mShowResourcesAnim)
            {
                mHUD.Cash.SetTargetValue(current + CashFakedValue);
                mHUD.Cash.gameObject.GetComponent<Animation>().Play(ResourceChangeFeedback);
            }
        }

        public void OnStarsChanged(int old, int current)
        {
            // Stars only move the bar; no clip plays.
            mHUD.CaseStars.SetTargetValue(current);
        }

        public void OnExperienceLooped()
        {
            // Level and the next requirement are read from the presenter, so the model must
            // already hold the new level when the bar loops.
            mPlayerLevel.text = Presenter.PlayerLevel.ToString();

            mHUD.Experience.Maximum = Presenter.NextLevelXpRequirement;
            mHUD.Experience.gameObject.GetComponent<Animation>().PlayQueued(ResourceChangeFeedback);
        }


        public void OnLevelChanged()
        {
            // Unlike OnExperienceLooped, this leaves the experience maximum unchanged.
            mPlayerLevel.text = Presenter.PlayerLevel.ToString();
            mHUD.Experience.gameObject.GetComponent<Animation>().PlayQueued(ResourceChangeFeedback);
        }


        #endregion

        public double GetSecondsLeftToEnergyGain()
        {
            // Reports 0 when no presenter is attached.
            return Presenter == null ? 0.0d : Presenter.GetSecondsLeftToEnergyGain();
        }

        private void UpdateEnergyTimerVisibility()
        {
            // Guards against the references Dispose sets to null. The timer shows only while the
            // energy bar itself is active and its target is below maximum.
            if (mEnergyGainTimer != null && mHUD != null && mHUD.Energy != null)
            {
                mEnergyGainTimer.SetActive(mHUD.Energy.gameObject.activeSelf && !mHUD.Energy.IsMaximumReachedByTarget);
            }
        }

        public void Close()
        {
            // Idle feedback is stopped and its click hook removed before the GUI closes through
            // the presenter.
            CancelInactivityFeedback();

            OnResourceClick -= ResetInactivityFeedback;

            Presenter.Close();
        }

        public void CallOnResourceClick(ResourceType type)
        {
            // Runs every subscriber, including the model's handler and the idle reset.
            OnResourceClick(type);
        }



        protected override void Dispose(bool disposing)
        {
            // Guarded so a second call skips teardown, while the base Dispose still runs each
            // time; afterwards the static helpers see no instance.
            if (!mDisposed)
            {
                if (mHUD != null)
                {
                    mHUD.Experience.OnLooping -= OnExperienceLooped;
                    mHUD = null;
                }

                mPlayerLevel = null;
                mEnergyGainTimer = null;
                OnResourceClick = null;

                if (mOnIdleCoroutine != null)
                {
                    StopCoroutine(mOnIdleCoroutine);
                }

                mOnIdleCoroutine = null;

                _instance = null;

                mDisposed = true;
            }

            base.Dispose(disposing);
        }

        public static void ToggleResourceAnim(bool show)
        {
            // Does nothing when no view is live.
            if (HasInstance)
            {
                Instance.mShowResourcesAnim = show;
            }
        }

        public static void ChangeLayer(string newLayer)
        {
            // Needs a live instance with a Canvas on itself and both a parent and a grandparent
            // transform. Canvases on those two ancestors are optional and are updated when
            // present.
            Canvas canvas = Instance.transform.GetComponent<Canvas>();
            canvas.sortingLayerName = newLayer;
            canvas = Instance.transform.parent.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingLayerName = newLayer;
            }
            canvas = Instance.transform.parent.parent.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingLayerName = newLayer;
            }
            // Each layer change also flips the buttons, so two calls restore their original
            // interactable state.
            AlterneButtonInteractable();
        }

        public static void AlterneButtonInteractable()
        {
            // Flips every more button, so calling this twice returns each button to its previous
            // state.
            for (int i = 0; i < Instance.mButtonsMore.Length; i++)
            {
                Instance.mButtonsMore[i].interactable = !Instance.mButtonsMore[i].interactable;
            }
        }
    }
}
