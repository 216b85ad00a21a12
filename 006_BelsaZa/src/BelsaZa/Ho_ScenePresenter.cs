/*
 * Coordinates the hidden-object scene by relaying between the scene controller, the model and the
 * view. When the view connects, the presenter stores itself as the static instance, subscribes to
 * controller callbacks and model events, and, for Swap or TimeAttack games, starts a mode-specific
 * initialization whose completion events feed back into the view. Data usually flows from a
 * controller callback into the model, then through model events or direct calls out to the view.
 * The timer only runs once OnStartFindingObject has set isGameStarted. Hint use spends one indice
 * and shows one or two hints, depending on the game type and the DoubleHint booster.
 */
using UnityEngine;

namespace BelsaZa
{
    public class Ho_ScenePresenter : GUIPresenter
    {
        /// <summary>
        /// Found in the scene by type when the view connects, so it may be null; only the mode
        /// setup and OnGUIClicked check for that, and the other methods assume it was found.
        /// </summary>
        private HiddenObjectSceneController mController;

        /// <summary>
        /// Set in OnStartFindingObject and never cleared here; until it is true, StartTimer does
        /// nothing.
        /// </summary>
        private bool isGameStarted;

        /// <summary>
        /// Both accessors cast the base-class fields with as, so a view or model of another type
        /// yields null.
        /// </summary>
        private IHo_SceneView View
        {
            get
            {
                return mView as IHo_SceneView;
            }
        }

        private IHo_SceneModel Model
        {
            get
            {
                return mModel as IHo_SceneModel;
            }
        }

        public float CurrentTime
        {
            get { return Model.CurrentTime; }
            set { Model.CurrentTime = value; }
        }

        public float TimeAttackTimeCap
        {
            get { return Model.TimeAttackTimeCap; }
        }

        /// <summary>
        /// Set in OnViewConnected and cleared only by ClearInstance, so it holds whichever
        /// presenter connected last.
        /// </summary>
        public static Ho_ScenePresenter Instance
        {
            get
            {
                return _instance;
            }
        }

        private static Ho_ScenePresenter _instance;

        /// <summary>
        /// Order matters here: the handlers for the Swap and TimeAttack completion events are
        /// subscribed before InitializeSwap or InitializeTimeAttack is called, so a completion
        /// raised during that call still reaches the presenter; PresenterReady and StartHO come
        /// last, after all wiring is in place.
        /// </summary>
        public override void OnViewConnected()
        {
            _instance = this;

            mController = Object.FindObjectOfType<HiddenObjectSceneController>();

            HiddenObjectSceneController.RegisterToObjectCollectedCallback(OnObjectCollected);

            HiddenObjectSceneController.RegisterOnStartCountdown(OnStartCountdown);

            HiddenObjectSceneController.RegisterOnStartFindingObject(OnStartFindingObject);

            HiddenObjectSceneController.RegisterOnFindingObjectCompleted(StopTimer);
            HiddenObjectSceneController.RegisterMissClick(OnMissClick);

            SetFoundObject();

            Model.OnTimerChange += OnTimeUpdated;

            Model.OnProgressBarChange += OnProgressBarUpdated;

            Model.OnScoreChange += OnScoreChange;

            HelperHolder.SelectedHelperChangedEvent += View.PrepareHelper;


            if (mController != null)
            {
                if (mController.mGameType == HiddenObjectSceneController.GameType.Swap)
                {
                    // Swap setup is a handshake: the model's OnSwapInitializationCompleted drives
                    // View.InitializeSwap, and the view's OnSwapViewInitializationCompleted passes
                    // the element dictionary back to Model.Dispersion.
                    View.OnSwapElementFound += OnSwapElementFound;

                    Model.OnSwapInitializationCompleted += OnModelSwapInitializationCompleted;

                    View.OnSwapViewInitializationCompleted += OnViewSwapInitializationCompleted;

                    Model.InitializeSwap();
                }
                else if (mController.mGameType == HiddenObjectSceneController.GameType.TimeAttack)
                {
                    Model.OnTAInitializationCompleted += TimeAttackInitialized;

                    Model.InitializeTimeAttack();
                }

            }

            Model.OnMultiplierBoosterActivation += View.SwapMultiplierBar;

            Model.PresenterReady(this);

            View.StartHO();
        }

        /// <summary>
        /// Detaches only the score event; OnObjectCollected and OnSwapElementFound still push
        /// Model.Score to the view directly.
        /// </summary>
        public void RemoveUpdateScoreCallback()
        {
            Model.OnScoreChange -= OnScoreChange;
        }

        /// <summary>
        /// TimeAttack passes true and 10 to the label, while other game types pass false and 0.
        /// </summary>
        private void OnTimeUpdated(float value)
        {
            if (mController.mGameType == HiddenObjectSceneController.GameType.TimeAttack)
            {
                View.SetTimeLabel(value, true, false, 10);
            }
            else
            {
                View.SetTimeLabel(value, false, false, 0);
            }
        }

        private void OnProgressBarUpdated(float value)
        {
            View.SetMultiplier(value);
        }

        /// <summary>
        /// Collect runs first, and the won points and current step are read before StepUp, so the
        /// floating label shows the step the object was collected at; the label position copies
        /// only x and y, so z is 0.
        /// </summary>
        private void OnObjectCollected(HiddenObject o)
        {
            Model.Collect(mController.GetFoundObject());

            View.ShowFloatingScoreLabel(Model.GetWonPoints(mController.GetFoundObject()),
                                        Model.GetCurrentStep(),
                                        new Vector3(o.transform.position.x, o.transform.position.y));

            View.SetScore(Model.Score);

            Model.StepUp();
        }

        private void OnScoreChange(int score)
        {
            View.SetScore(score);
        }


        public void SetFoundObject()
        {
            View.SetFoundObject(mController.GetFoundObject(), mController.GetHiddenObjectToFind(), false);
        }

        /// <summary>
        /// Music depends on the game type. After FTUE, the TimeAttack tutorial is shown while it is
        /// not yet learned; otherwise TutorialPlayer runs, then re-enables GUI input and starts the
        /// countdown. Before FTUE, the countdown starts at once.
        /// </summary>
        public void OnStartCountdown()
        {
            if (mController.mGameType == HiddenObjectSceneController.GameType.Swap)
            {
                View.PlaySwapMusic();
            }
            else
            {
                View.PlayMusic();
            }

            if (FTUEUtils.IsFtueCompleted)
            {
                if (!FTUEUtils.FTUEData.TimeAttackLearned.Get() && IsTimeAttack())
                {
                    Model.ShowTimeAttackTutorial(StartCountdown);
                }
                else
                {
                    TutorialPlayer.PlayTutorials(NavigationController.CurrentTaskData, mController, delegate ()
                   {
                       LockInputManager.DisableGUIInput(false);
                       StartCountdown();
                   });
                }

            }
            else
            {
                StartCountdown();
            }

        }

        bool IsTimeAttack()
        {
            return HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.TimeAttack;
        }

        /// <summary>
        /// With BulletTime enabled, CreateCountdown is handed to the bullet-time sequence as its
        /// callback instead of being called directly.
        /// </summary>
        void StartCountdown()
        {
            if (BoosterData.isEnabled(BoosterType.BulletTime))
            {
                Model.CreateBulletTime(Model.CreateCountdown, View.BulletTimeContainer);
            }
            else
            {
                Model.CreateCountdown();
            }
        }

        public void OnMissClick()
        {
            Model.Reset();
        }

        /// <summary>
        /// Unregisters itself so it handles the countdown end once; the StartTimer call takes
        /// effect only if finding has already started.
        /// </summary>
        private void OnEndCountDown()
        {
            HiddenObjectSceneController.UnregisterOnEndCountdown(OnEndCountDown);
            StartTimer();
        }

        /// <summary>
        /// The flag is set before StartTimer, which would otherwise ignore the call.
        /// </summary>
        public void OnStartFindingObject()
        {
            isGameStarted = true;
            LockInputManager.EnableGUIInput(false); //After StartFindingObject Triggered, we can click meaningful button again

            StartTimer();

            if (mController.mGameType != HiddenObjectSceneController.GameType.Swap)
            {
                View.StartDisplayWorldListAnimation();
            }
            
            View.UpdateHelper();
            View.ActivateHelper();
        }

        public void OnGameCompleted()
        {
            HelperHolder.SelectedHelperChangedEvent -= View.PrepareHelper;
            GUIManager.CloseCompleted(mView);
        }

        public void StopTimer()
        {
            Model.StopTimer();
        }

        public void StartTimer()
        {
            if (isGameStarted)
            {
                Model.StartTimer();
            }
        }


        /// <summary>
        /// With the sorted-display cheat on, this pages through sorted objects; otherwise it clears
        /// the view list before the controller shuffles.
        /// </summary>
        public void ShuffleObject()
        {
            if (!HiddenObjectSceneController.DisplaySortedHiddenObjectCheat)
            {
                View.ResetObjectList();

                mController.ShuffleCurrentHiddenObject();
            }
            else
            {
                mController.ShowNextSortedPage();
            }

        }

        public void OnGUIClicked()
        {
            if (mController != null)
            {
                mController.OnGuiClicked();
            }
        }

        /// <summary>
        /// Negative feedback plays when no indice is available, when the view cannot reactivate the
        /// hint, or, outside Swap, when no objects are active. Any successful path returns before
        /// that line. Example: with DoubleHint, ActiveObjectsCount 1 and ObjectsBeingPickedUp 2,
        /// the hint is deferred until pickups finish.
        /// </summary>
        public void UseHelper()
        {
            if (HelperHolder.HelperData.HasIndiceAvailable && View.CanReactiveHelperHint)
            {
                if (HiddenObjectSceneController.ActiveObjectsCount > 0 || HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.Swap)
                {

                    HelperHolder.HelperData.SpendIndice();

                    View.PlayHelperPositiveFeedback();

                    View.UpdateHelper();

                    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Hint_Use", 1f, null, 0f, null);
                    QuestController.SendAddEvent(QuestController.QuestAction.UseHint, 1);

                    // When the last indice has just been spent, the helper reload is delayed and
                    // the controller's inactivity hint is paused.
                    if (!HelperHolder.HelperData.HasIndiceAvailable)
                    {
                        View.ReloadHelperDelayed();
                        mController.PauseHintInactivityFeedback();
                    }

                    // Swap hints target swap objects, with a count of 2 under DoubleHint and 1
                    // otherwise, and the helper is deactivated first.
                    if (HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.Swap)
                    {
                        View.DeactivateHelper();

                        if (BoosterData.isEnabled(BoosterType.DoubleHint))
                        {
                            HiddenObjectSceneController.ShowHintOnSwapObject(2);
                        }
                        else
                        {
                            HiddenObjectSceneController.ShowHintOnSwapObject(1);
                        }
                    }
                    else
                    {
                        if (BoosterData.isEnabled(BoosterType.DoubleHint)
                            && HiddenObjectSceneController.ActiveObjectsCount < 2
                            && HiddenObjectSceneController.ObjectsBeingPickedUp > 1)
                        {
                            // Blocks further hint use while waiting; ShowDelayedHint fires on each
                            // finished collection.
                            View.CanReactiveHelperHint = false;
                            HiddenObjectSceneController.RegisterToObjectCollectFinishCallback(ShowDelayedHint);
                        }
                        else
                        {
                            ShowHint();
                        }
                    }


                    return;
                }
            }
            //Color Feedback on Helper if no Hint available
            View.PlayHelperNegativeFeedback();
        }

        /// <summary>
        /// Returns while any pickup is still in progress, so the hint appears only after the last
        /// one ends. At that point it unregisters itself, so it fires once.
        /// </summary>
        void ShowDelayedHint(HiddenObject dummy)
        {
            if (HiddenObjectSceneController.ObjectsBeingPickedUp > 0)
            {
                return;
            }

            HiddenObjectSceneController.UnregisterToObjectCollectFinishCallback(ShowDelayedHint);
            ShowHint();
        }

        /// <summary>
        /// The second hint requires DoubleHint and more than one active object; with only one
        /// active object, a single hint is shown.
        /// </summary>
        void ShowHint()
        {
            HiddenObjectSceneController.ShowHintOnRandomObject();
            if (BoosterData.isEnabled(BoosterType.DoubleHint) && HiddenObjectSceneController.ActiveObjectsCount > 1)
            {
                HiddenObjectSceneController.ShowHintOnRandomObject();
            }
        }

        public void AddAvailableIndice()
        {
            HelperHolder.HelperData.AddAvailableIndice();
        }

        public void ResumeHintInactivityFeedback()
        {
            mController.ResumeHintInactivityFeedback();
        }

        public void OnModelSwapInitializationCompleted(int size, int nbSwap, int height, int width)
        {
            View.InitializeSwap(size, nbSwap, height, width);
        }

        public void TimeAttackInitialized()
        {
            View.InitializeTimeAttack((int)Model.CurrentTime);

        }

        public void OnViewSwapInitializationCompleted(System.Collections.Generic.Dictionary<int, GameObject> elements)
        {
            Model.Dispersion(elements);
        }

        /// <summary>
        /// Ignored until the view reports the swap has started. The score is the base one-object
        /// score plus the multiplier bonus at the current step, read before StepUp advances it.
        /// </summary>
        public void OnSwapElementFound(SwapElement element)
        {
            if (View.IsSwapStarted)
            {
                int score = SwrveConfig.Get<EconomyConfig>().GetHoObjectCollectedScore(1) + SwrveConfig.Get<EconomyConfig>().GetMultiplierBonus(Model.GetCurrentStep());

                View.ShowFloatingScoreLabel(score,
                                            Model.GetCurrentStep(),
                                            new Vector3(element.transform.position.x,
                                                        element.transform.position.y));
                Model.StepUp();

                Model.ElementFound();

                View.SetScore(Model.Score);

                View.UpdatePieceLeft(Model.SwapPieceLeft.ToString());

                element.PlayFlashEffect();
            }
        }

        #region Hint
        public int GetHelperHintLeft()
        {
            return HelperHolder.HelperData.IndiceCount;
        }

        public void ForceTacticalBoostersDisplay()
        {
            View.DisplayTacticalBooster(true);
        }

        /// <summary>
        /// Writes the count directly to HelperData, then refreshes the helper display.
        /// </summary>
        public void SetHelperIndiceCount(int count)
        {
            HelperHolder.HelperData.IndiceCount = count;
            View.UpdateHelper();
        }

        /// <summary>
        /// Subscribes the caller to HelperHolder's static event, so it stays attached until
        /// UnregisterOnIndiceCountChange is called with the same delegate.
        /// </summary>
        public void RegisterOnIndiceCountChange(System.Action<int> onIndiceCountChange)
        {
            HelperHolder.HintCountChangedEvent += onIndiceCountChange;
        }

        public void UnregisterOnIndiceCountChange(System.Action<int> onIndiceCountChange)
        {
            HelperHolder.HintCountChangedEvent -= onIndiceCountChange;
        }
        #endregion


        #region Multiplier Booster
        public float GetMultiplierProgress()
        {
            return Model.Progress;
        }

        public bool IsMultiplierBoosterActive()
        {
            return Model.IsMultiplierBoosterActive;
        }

        public void BoostProgress()
        {
            Model.BoostProgress();
        }
        #endregion

        /// <summary>
        /// Lets another presenter take over Instance; without this call, Instance keeps pointing at
        /// this presenter after it closes.
        /// </summary>
        public void ClearInstance()
        {
            _instance = null;
        }
    }

}
