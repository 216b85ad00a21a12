/*
 * Holds the score, timer and multiplier-bar state of a hidden-object scene and reports changes to
 * listeners through events. The constructor hooks HandleTimer and HandleProgressBar into a
 * per-frame update and adds cheat actions, and Dispose removes both and nulls the delegates. Time
 * counts up in normal play, but after InitializeTimeAttack it counts down and raises OnTimeEnd at
 * zero. The bar decays in fifths, and its current step is the multiplier used by the score
 * methods. Swap play sizes the puzzle in InitializeSwap, scatters pieces in Dispersion and ends
 * the game once ElementFound has counted every misplaced piece.
 */
using Taldavex;
using Taldavex.Promise;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BelsaZa;
using DarkTonic.MasterAudio;
using Logger = Taldavex.Logger.Logger;

namespace BelsaZa
{
	public sealed class Ho_SceneModel : IDisposable, IGUIModel, IHo_SceneModel
	{
		/// <summary>
		/// Each delegate starts as an empty lambda so it can be invoked without a null check.
		/// Dispose sets them to null, so they must not be raised after Dispose.
		/// </summary>
		private System.Action<bool> mOnMultiplierBoosterActivation = ( a ) => { };
		private System.Action<float> mOnTimerChange = ( a ) => { };
		private System.Action<float> mOnProgressBarChange = ( a ) => { };
		private System.Action<int> mOnScoreChange = ( a ) => { };
		private System.Action mOnEndCountdown = () => { };
		private System.Action mOnTimeEnd = () => { };

		/// <summary>
		/// Cleared when the bar falls below a step it had reached, or by Reset.
		/// </summary>
		private bool mIsPerfectScore = true;

		private const int mBaseValue = 20000;
		private const int mBonusValue = 5000;

		/// <summary>
		/// Added to the time-attack multiplier while the booster is active.
		/// </summary>
		public const int MultiplierBoostedDifference = 3;

		private int mScore;
		private bool mIsMultiplerBoosterActive;
		private float mTime;
		private bool mIsTimerStarted;
		/// <summary>
		/// Set by InitializeTimeAttack. It flips the timer to counting down and switches
		/// CalculateScore to the time-attack formula.
		/// </summary>
		private bool mIsCountDown;

		/// <summary>
		/// Step seen on the previous frame, used to detect the bar dropping a step.
		/// </summary>
		private int mOldStep;
		private float mCurrentProgress;
		/// <summary>
		/// Bar fraction lost per second. One step divided by the config value, so that value is the
		/// seconds needed to lose one step; 4 gives 0.05 per second.
		/// </summary>
		private float mDropPerSeconde;

		#region Swap
				
		private const string TimeAttackTutorialLocal = "TUTORIAL_TIMEATTACK";
		/// <summary>
		/// Five steps fill the bar from 0 to 1.
		/// </summary>
		private const float mOneStep = 0.2f;

		/// <summary>
		/// Maps each chosen piece index to the next chosen index, as built by Dispersion.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, int> move = new System.Collections.Generic.Dictionary<int, int>();
		private Dictionary<int, GameObject> mElements = new Dictionary<int, GameObject>();
		private Dictionary<int, GameObject> mMisplacedElement = new Dictionary<int, GameObject>();

		/// <summary>
		/// Defaults, replaced by InitializeSwap before Dispersion uses mSwap.
		/// </summary>
		private int mSize = 4;
		private int mSwap = 6;
		private int mTotalToFind;
		private int mTotalFound;

		#endregion

		public event Action<bool> OnMultiplierBoosterActivation
		{
			add { mOnMultiplierBoosterActivation += value; }
			remove { mOnMultiplierBoosterActivation -= value; }
		}

		public event Action<float> OnTimerChange
		{
			add { mOnTimerChange += value; }
			remove { mOnTimerChange -= value; }
		}

		public event Action<float> OnProgressBarChange
		{
			add { mOnProgressBarChange += value; }
			remove { mOnProgressBarChange -= value; }
		}

		public event Action<int> OnScoreChange
		{
			add { mOnScoreChange += value; }
			remove { mOnScoreChange -= value; }
		}

		public event Action OnEndCountdown
		{
			add { mOnEndCountdown += value; }
			remove { mOnEndCountdown -= value; }
		}

		public event Action OnTimeEnd
		{
			add { mOnTimeEnd += value; }
			remove { mOnTimeEnd -= value; }
		}

		#region Swap event

		private Action<int, int, int, int> mOnSwapInitializationCompleted = (a, b, c, d) => { };

		private Action mOnTAInitializationCompleted = () => { };

		public event Action<int, int, int, int> OnSwapInitializationCompleted
		{
			add { mOnSwapInitializationCompleted += value; }
			remove { mOnSwapInitializationCompleted -= value; }
		}

		public event Action OnTAInitializationCompleted
		{
			add { mOnTAInitializationCompleted += value; }
			remove { mOnTAInitializationCompleted -= value; }
		}

		#endregion

		public Ho_SceneModel()
		{
			// A config value of zero gives an infinite rate, which empties the bar on the first
			// running frame.
			mDropPerSeconde = mOneStep/SwrveConfig.Get<ho_config>().MultiplicatorBarDecrease;
						
			MVPMonoBehaviour.Instance.OnUpdate += HandleTimer;
			MVPMonoBehaviour.Instance.OnUpdate += HandleProgressBar;
			
			// These keys must match the ones Dispose removes.
			CheatMenu.AddAction("hoPerfMax", "Performance full", KeyCode.Q, () => mCurrentProgress = 1f);
			CheatMenu.AddAction("hoPerfAdd", "Performance +1", KeyCode.A, () => StepUp());
			CheatMenu.AddAction("hoPerfMin", "Performance 0", KeyCode.W, () => Reset());
			CheatMenu.AddLabel("HoName", HiddenObjectSceneController.CurrentHOsName);
		}

		/// <summary>
		/// StopTimer and CreateBulletTime use the controller, so they need this constructor.
		/// </summary>
		public Ho_SceneModel(HiddenObjectSceneController controller)
			:this()
		{
		mController = controller;
		}

		#region IHo_ScenePresenter implementation

		public int Score
		{
			get { return mScore; }
			set 
			{
				mScore = value;
				mOnScoreChange(mScore);
			}
		}

		public int SwapPieceLeft
		{
			get { return mTotalToFind - mTotalFound; }
			// Ignored, since the value is derived from the two counters.
			set { }
		}

		public bool IsMultiplierBoosterActive
		{
			get { return mIsMultiplerBoosterActive; }
		}

		public float CurrentTime
		{
			get { return mTime; }
			set { mTime = value; }
		}

		public bool IsTimerStarted
		{
			get { return mIsTimerStarted; }
		}

		public float Progress
		{
			get { return mCurrentProgress; }
		}

		public bool IsPerfectScore
		{
			get { return mIsPerfectScore; }
		}

		public TaskData.Side Side
		{
			get;
			set;
		}

		public float TimeAttackTimeCap
		{
			get { return mTimeAttackTimeCap; }
		}

		#endregion

		#region IGUIModel implementation

		/// <summary>
		/// Update handlers are unhooked before the delegates are nulled, so no frame runs with null
		/// delegates. The tutorial fields are cleared before their Dispose is called.
		/// </summary>
		public void Dispose()
		{
            CheatMenu.RemoveItem("hoPerfMax");
            CheatMenu.RemoveItem("hoPerfAdd");
            CheatMenu.RemoveItem("hoPerfMin");
            CheatMenu.RemoveItem("HoName");

            MVPMonoBehaviour.Instance.OnUpdate -= HandleTimer;
			MVPMonoBehaviour.Instance.OnUpdate -= HandleProgressBar;

			mOnMultiplierBoosterActivation = null;
			mOnTimerChange = null;
			mOnProgressBarChange = null;
			mOnScoreChange = null;
			mOnEndCountdown = null;
			mOnTimeEnd = null;

			mOnSwapInitializationCompleted = null;
			mOnTAInitializationCompleted = null;
						
			mElements.Clear();
			mMisplacedElement.Clear();

			if(mTAView != null)
			{
				var view = mTAView;
				mTAView = null;
				view.Dispose();
			}

			if(mTAModel != null)
			{
				var model = mTAModel;
				mTAModel = null;
				model.Dispose();
			}

			mHaloView = null;
			mController = null;
		}

		#endregion

		private void HandleTimer()
		{
			if(mIsTimerStarted)
			{
				if(!mIsCountDown)
					mTime += Time.deltaTime;
				else
				{
					// The upper bound is the current time, so this only floors the value at zero.
					mTime = Mathf.Clamp(mTime - Time.deltaTime, 0f, mTime);

					if (mTime <= 0)
					{
						// While the timer stays started at zero, this fires on every frame until
						// StopTimer is called, and OnTimerChange is skipped.
						mOnTimeEnd();

						return;
					}
				}

				mOnTimerChange(mTime);
			}
		}

		public void StartTimer()
		{
			mIsTimerStarted = true;
		}

		public void StopTimer()
		{
			// Reads mController, so it requires the controller constructor.
			if(mController.mGameType == HiddenObjectSceneController.GameType.TimeAttack)
				MasterAudio.StopAllOfSound("Times_Up_Loop");

			mIsTimerStarted = false;
		}

		private void HandleProgressBar()
		{
			if(mIsTimerStarted)
			{
				if(mCurrentProgress > 0f)
				{
					// For example, decay from 0.41 (step 3) to 0.39 (step 2) loses the perfect
					// score.
					if(GetCurrentStep() < mOldStep)
						mIsPerfectScore = false;

					mOldStep = GetCurrentStep();
					mCurrentProgress -= mDropPerSeconde * Time.deltaTime;
				}
				else		
					mCurrentProgress = 0f;

				mOnProgressBarChange(mCurrentProgress);
			}
		}
		
		public void StepUp()
		{
			PlayMultiplySound();
			// Rounds up to the next full step. From 0.35 (step 2) this gives 0.6 (step 3). The
			// sound above uses the step before the raise, so at step 1 it plays X2.
			mCurrentProgress = (GetCurrentStep() + 1) * mOneStep;

			if(mCurrentProgress > 1f)
				mCurrentProgress = 1f;

			mOldStep = GetCurrentStep();
		}

		private void PlayMultiplySound()
	    {
	        // Step 0 plays nothing.
	        switch(GetCurrentStep())
	        {
	            case 1: MasterAudio.PlaySoundAndForget("Multiply_White_X2"); break;
	            case 2: MasterAudio.PlaySoundAndForget("Multiply_White_X3"); break;
	            case 3: MasterAudio.PlaySoundAndForget("Multiply_White_X4"); break;
	            case 4: MasterAudio.PlaySoundAndForget("Multiply_White_X5"); break;
	            case 5: MasterAudio.PlaySoundAndForget("Multiply_White_X6"); break;
	            default: break;
	        }        
	    }

		public void BoostProgress()
		{
			mCurrentProgress = 1f;
		}

		/// <summary>
		/// Ceiling of progress over one step, so 0 gives 0, 0.01 gives 1 and 0.5 gives 3.
		/// </summary>
		public int GetCurrentStep()
		{
			var temp = mCurrentProgress / mOneStep;
			var step = Mathf.CeilToInt(temp);

			return step;
		}

		public void Reset()
		{
			// Reset also forfeits the perfect score.
			mIsPerfectScore = false;
			mOldStep = 0;
			mCurrentProgress = 0;
		}

		public void Collect(int objectCollectedCount)
		{
			// Writes the field directly, so OnScoreChange is not raised; only the Score setter
			// raises it.
			mScore += CalculateScore(objectCollectedCount);
		}

		public int GetWonPoints(int objectCollectedCount)
		{
			return CalculateScore(objectCollectedCount);
		}

		public void ActivateMultiplierBooster(bool active)
		{				
			mIsMultiplerBoosterActive = active;
            mOnMultiplierBoosterActivation(active);
		}

		private int CalculateScore(int objectCollectedCount)
		{
			// Time-attack scoring ignores objectCollectedCount. With the default values, step 2
			// plus the booster gives 5500 + 2000 * 5 = 15500.
			if(mIsCountDown) //TimeAttack
			{
				var multiplicator = GetCurrentStep();
				
				if(mIsMultiplerBoosterActive)
					multiplicator += MultiplierBoostedDifference;

				return mTimeAttackObjectScore + mTimeAttackMultiplierScore * multiplicator;
			}
			else if(mIsMultiplerBoosterActive)
				return SwrveConfig.Get<EconomyConfig>().GetHoObjectCollectedScore(objectCollectedCount) +  SwrveConfig.Get<EconomyConfig>().GetMultiplierBoostedBonus(GetCurrentStep());
			else
				return SwrveConfig.Get<EconomyConfig>().GetHoObjectCollectedScore(objectCollectedCount) + SwrveConfig.Get<EconomyConfig>().GetMultiplierBonus(GetCurrentStep());
		}
		#region Swap + TimeAttack

		public void InitializeSwap()
		{
			int borderReduce = 2;

			// The stored total score for the current task is passed to the size and swap lookups.
			var valFTUE = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(NavigationController.CurrentTaskData.TaskName).TotalScore.Value;

			var isFtue = !NavigationController.CurrentCase.Contains("FTUE");
			mSize = SwrveConfig.Get<HO_SwapConfig>().GetSize(valFTUE, isFtue);
            // Doubled, so a config value of 3 means 6 misplaced pieces to find.
            mSwap = SwrveConfig.Get<HO_SwapConfig>().GetSwap(valFTUE, isFtue) * 2;

			mTotalToFind = mSwap;

			ExoticHOSwapController.UpdateTexture();

			int pieceTextureWidth = ExoticHOSwapController.GetRenderTextureWidth();
			int piceTextureHeight = ExoticHOSwapController.GetRenderTextureHeight();
			
			// Passes the grid size plus 2 for the border, and height before width.
			mOnSwapInitializationCompleted(mSize + borderReduce, mSwap, piceTextureHeight, pieceTextureWidth);
		}
		
        public void InitializeTimeAttack()
        {
            TaldavexSingleton.Context.Logger.Silly("Do TA initialize");

            mIsCountDown = true;

			// Tournaments always use the zero-star time.
			var stars = NavigationController.IsTournament ? 0 : TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(NavigationController.CurrentTaskData.TaskName).FlooredStars.Value;
			TaldavexSingleton.Context.Logger.Debug("Stars earned: " + stars);

			mTime = SwrveConfig.Get<HO_TimeAttackConfig>().GetTime(stars);
			// Keeps the starting time as the cap exposed by TimeAttackTimeCap.
			mTimeAttackTimeCap = mTime;
			mOnTAInitializationCompleted();

			SetTimeAttackScoreValues();
        }

		/// <summary>
		/// Used until SetTimeAttackScoreValues replaces them from config.
		/// </summary>
		private int mTimeAttackObjectScore = 5500;
		private int mTimeAttackMultiplierScore = 2000;
		private float mTimeAttackTimeCap = 40f;

	    private void SetTimeAttackScoreValues()
	    {
			var ec = SwrveConfig.Get<EconomyConfig>();

            mTimeAttackObjectScore = ec.TimeAttackObjectScore;
	        mTimeAttackMultiplierScore = ec.TimeAttackMultiplierScore;
	    }

		/// <summary>
		/// Picks mSwap distinct random keys. This assumes keys 0 to Count-1 and mSwap no larger
		/// than Count, or the retry loop never finds a free key.
		/// </summary>
		public void Dispersion(Dictionary<int, GameObject> element)
		{
			mElements = element;
			System.Random randomPiece = new System.Random();
			var alreadyProcessed = new List<int>();

			for(int i = 0; i < mSwap; ++i)  // completer la liste mMisplacedElement avec comme valeur les indices piochées dans mElement
			{
				int next = randomPiece.Next(mElements.Count);
				while(mMisplacedElement.ContainsKey(next))
					next = randomPiece.Next(mElements.Count);

				mElements[next].GetComponent<SwapElement>().mMisplaced = true;
				mMisplacedElement[next] = mElements[next];

				alreadyProcessed.Add(next);
			}

			// Walking in reverse makes the first pick the last sibling, so it is drawn above the
			// other picked pieces.
			for(int i = alreadyProcessed.Count -1; i >= 0; --i)
			{
				mElements[alreadyProcessed[i]].GetComponent<Transform>().SetAsLastSibling();
			}

			alreadyProcessed.Add(alreadyProcessed[0]);

			// With picks 7, 2, 5 and mSwap 3, this stores 7→2 and 2→5.
			for(int i = 0; i < mSwap-1; ++i)
			{
				move[alreadyProcessed[i]] = alreadyProcessed[i + 1];
			}
		}

		public void StartSwapIntro(System.Action doneCallback)
		{	
			HiddenObjectSceneController.HOSceneView.StartSwapIntro(doneCallback, mMisplacedElement, move);
		}

		private void UpdatePosition(int element1, int element2)
		{
			// The first position is saved before it is overwritten, so the two pieces trade
			// places.
			var piecePos = mElements[element1].transform.localPosition;
			mElements[element1].GetComponent<SwapElement>().UpdatePosition(mElements[element2].transform.localPosition);
			mElements[element2].GetComponent<SwapElement>().UpdatePosition(piecePos);

			mElements[element1].transform.localPosition = mElements[element2].transform.localPosition;
			mElements[element2].transform.localPosition = piecePos;
		}

		public void ElementFound()
		{
			// Scores before counting, so the completion check sees the final count.
			CalculateSwapScore();
			++mTotalFound;
			CheckIfGameCompleted();
		}

		private void CheckIfGameCompleted()
		{
			if(mTotalFound == mTotalToFind)
				ExoticHOSwapController.EndGame();
		}

		public void CalculateSwapScore()
		{
			// Also bypasses the Score setter, so no score event fires.
			mScore += SwrveConfig.Get<EconomyConfig>().GetHoObjectCollectedScore(1) + SwrveConfig.Get<EconomyConfig>().GetMultiplierBonus(GetCurrentStep());
		}

		public void CreateCountdown()
		{
			IGUIModel uimodel = new WhiteCountdownModel();
			// Closing the countdown view raises OnEndCountdown.
			GUIManager.ShowUI<WhiteCountdownView>(uimodel, () => mOnEndCountdown(), false, null, true, false, true).Done();
		}

		#endregion

		private TutorialTextBoxModel mTAModel;
		private GUIBaseView mTAView;
		private GUIBaseView mHaloView;

		private HiddenObjectSceneController mController;

		public void CreateBulletTime(System.Action onComplete, GameObject container)
		{
			var model = new BulletTimeIntroModel();

			GUIManager.ShowUI<BulletTimeIntroView>(model, 
													onComplete, 
													false, 
													container, 
													false, 
													false, 
													true).Then(btIntro => 
			{
				btIntro.StartSequence();
				// Runs once the intro view exists. It shows no more words than there are labels or
				// objects left to find.
				mController.InitializeFirstsWords(Mathf.Min(HiddenObjectSceneController.LabelCount, mController.GetHiddenObjectToFind()));
			}).Done();
		}

		public void PresenterReady(Ho_ScenePresenter presenter)
		{
		}

		/// <summary>
		/// Shows the halo, then the text box inside the tutorial container. It stores both views so
		/// CloseTimeAttackTutorial and Dispose can close them. The continue button is wired only
		/// after both views are shown.
		/// </summary>
		public void ShowTimeAttackTutorial(System.Action onClose)
		{
			Tutorial.DisableAllAnim();
			LockInputManager.DisableGUIInput(false);

			var haloModel = new TutorialHaloModel();

			PromiseExtensions.Done(GUIManager.ShowUI<TutorialHaloView>(haloModel, () => { }, false, null, true, false, true)
				.ThenAsync<TutorialTextBoxView>(haloView => 
			{
				mHaloView = haloView;
				FocusHaloController.InstantiateHalo(string.Empty);
				mTAModel = new TutorialTextBoxModel(LocalizationManager.GetLocal(TimeAttackTutorialLocal),
														true, TaskData.Side.White, ResourceType.None, 0, false);

				return GUIManager.ShowUI<TutorialTextBoxView>(mTAModel, onClose, false, HiddenObjectSceneController.TutorialContainer, true, false, true);
			}).Then(view =>
			{
				mTAView = view;
				mTAModel.RegisterOnContinueButtonPressed(CloseTimeAttackTutorial);
			}));
		}

		/// <summary>
		/// Unregisters itself so a second press cannot close the views again, and records the
		/// tutorial as learned.
		/// </summary>
		private void CloseTimeAttackTutorial()
		{
			Tutorial.EnableAllAnim();			
			FTUEUtils.FTUEData.TimeAttackLearned.Set(true);
			mTAModel.UnregisterOnContinueButtonPressed(CloseTimeAttackTutorial);													
			mTAView.CloseGui();
			FocusHaloController.CloseHalo();
			mHaloView.CloseGui();
		}
	}
}
