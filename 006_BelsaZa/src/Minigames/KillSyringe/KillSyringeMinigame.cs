/*
 * Runs a minigame in which the player drags a cursor into a spinning target ring, entering only
 * through its openings. KillSyringePresets holds the tunable values. Start applies them to the
 * target, places the victim image and signals ready, swapping in a one-opening tutorial layout for
 * players who haven't learned the game. Each cursor drag runs CheckCursorCollisions: touching the
 * ring outside an opening bounces the cursor and pushes the target back, touching it inside an
 * opening records entry, and reaching the centre after entry wins. A win stops the target and
 * triggers the victory animation, and MoveDexter then slides a character over and completes the
 * minigame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Fenranix;
using CoreEngine.BundleManager;
using CoreEngine.Loader;
using MinigamePrefabLoader = Minigames.TemplateMinigame.MinigamePrefabLoader;

[SwrveClass("Minigame.KillSyringe")]
public sealed class KillSyringePresets : MinigamePresets<KillSyringePresets.Preset>
{
    /// <summary>
    /// Angles are in degrees. Each opening sits at its matching mPositionOfEntrance entry and spans
    /// mWallEntranceSize, and mIsClockwise makes the target's rotation speed negative.
    /// </summary>
    [Serializable]
    public class Preset : MinigamePreset
    {
		// ------------------------------------------------------------------------
		[SerializeField] [Range(0.0f, 360.0f)] [SwrveResource("WallRotationSpeed")]
        public float mWallRotationSpeed = 30.0f;
		// ------------------------------------------------------------------------
		[SerializeField] [SwrveResource("IsClockwise")]
        public bool mIsClockwise = true;
		// ------------------------------------------------------------------------
		[SerializeField] [SwrveResource("MissedFeedbackTime")]
        public float mMissedFeedbackTime = 1f;
		// ------------------------------------------------------------------------
		[SerializeField] [Range(0.0f, 360.0f)] [SwrveResource("WallEntranceSize")]
		public float mWallEntranceSize = 60f;
		// ------------------------------------------------------------------------
		[SerializeField] [Range(1,3)] [SwrveResource("AmountOfEntrance")]
		public int mAmountOfEntrance = 3;
		// ------------------------------------------------------------------------
		[SerializeField] [SwrveResource("PositionOfEntrance")]
		public float[] mPositionOfEntrance = new float[3];
	}
}

namespace Minigames.KillSyringe
{
    public class KillSyringeMinigame : BaseMinigame<KillSyringeMinigame.RLD>, ITutorialSceneController
    {
        /// <summary>
        /// Collision counts touching circles as overlapping, so the cursor is placed 0.1% beyond
        /// contact distance to leave it clear of the ring.
        /// </summary>
        private const float DistanceOffset = 0.001f;
        private const float MoveDexterAnimTime = 0.5f;

        private const string TutorialExplanationLocale = "KILL_SYRINGE_TUTORIAL";



        /// <summary>
        /// Adds layout positions to the presets. The debug victim sprite is used only when running
        /// in the editor.
        /// </summary>
        [Serializable]
        public class RLD : KillSyringePresets.Preset
        {

			[UnityEngine.Header("==== For debug preview purposes only! Remove from this field when done! ====")]
			public Sprite mVictimBackDebug = null;

			[UnityEngine.Header("=======================================")]
			public Vector2 mTargetPosition;
            public Vector2 mVictimPosition;

            /// <summary>
            /// A non-rotating layout with one 180° opening centred at 90°. Start copies the real
            /// positions into it.
            /// </summary>
            public static RLD TutorialRLD()
            {
                RLD ret = new RLD {
                    mUID = "tutorial",
                    mWallRotationSpeed = 0,
                    mWallEntranceSize = 180.0f,
                    mAmountOfEntrance = 1,
                    mPositionOfEntrance = new float[]{90.0f}
                };
                
                return ret;
            }
        }

        #region Serialize Fields

        [SerializeField] private KillSyringeCursor mCursor;
        [SerializeField] private KillSyringeTarget mTarget;
        [SerializeField] private SimpleCircleCollider mCursorCollider;
        [SerializeField] private SimpleCircleCollider mTargetCollider;
        [SerializeField] private SimpleCircleCollider mCursorCenter;
        [SerializeField] private SimpleCircleCollider mTargetCenter;
        [SerializeField] private SimpleCircleCollider mTargetInitialZone;
        [SerializeField] private Animator mVictoryAnimator;
        [SerializeField] private Image mVictim;
        [SerializeField] private Canvas mCanvas;

        [SerializeField] private GameObject mDexter;
        [SerializeField] private Animator mDexterAnimator;

        [SerializeField] private RectTransform mTutorialCursorAnchor;
        [SerializeField] private CursorManipulator mHandContainer;
        [SerializeField] private KillSyringeCursor mCursorTutorial;
        [SerializeField] private GameObject mStopTutorialBounds;

        #endregion

        #region ITutorialSceneController implementation

        private event Action mOnTutorialCompleteClicked;
        public event Action OnTutorialCompleteClicked
        {
            add { this.mOnTutorialCompleteClicked += value;}
            remove { this.mOnTutorialCompleteClicked -= value;}
        }

        private GameObject mTutorialBoxContainer;
        public GameObject TutorialBoxContainer
        {
            get{ return this.mTutorialBoxContainer;}
        }

        #endregion
        
        #region Variables

        /// <summary>
        /// True only when the player hasn't learned this minigame and it runs under a
        /// MinigameSceneController. The tutorial, the layout swap and the energy delay all depend
        /// on it.
        /// </summary>
        private bool HasTutorial
        {
            get { return TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().KillSyringeLearned.Get() == false && MinigameController is MinigameSceneController; }
        }

        /// <summary>
        /// Set when the cursor touches the ring inside an opening. The win check needs it, and any
        /// contact that isn't a valid entry clears it.
        /// </summary>
        private bool mHasEntered = false;

        private bool mIsTutorialPlaying = false;

        #endregion

        #region Properties

        public KillSyringeCursor Cursor
        {
            get { return mCursor; }
        }

        public KillSyringeTarget Target
        {
            get { return mTarget; }
        }

        #endregion

        /// <summary>
        /// The tutorial swaps RLDData before the target reads it. mTarget.Setup must run before
        /// SetupTargetInitialZone, because Setup moves the target whose position the zone copies.
        /// </summary>
        public override void Start()
        {
            base.Start();

            if(this.HasTutorial)
            {
                RLD emptyRld = RLD.TutorialRLD();
                emptyRld.mVictimPosition = RLDData.mVictimPosition;
                emptyRld.mTargetPosition = RLDData.mTargetPosition;
                RLDData = emptyRld;

                (MinigameController as MinigameSceneController).DelayEnergyDepletion = true;
            }

            CanvasRefresh.ForceRefresh(mCanvas);
            mCursor.OnDragEvent += CheckCursorCollisions;
            mTarget.Setup(RLDData);
            SetupTargetInitialZone();
            SetupVictim();
            MinigameController.Ready();
        }
        
        
        
        #region Image loading
       
        private void SetupVictim()
        {
            Sprite victimSprite;
           
			// An editor-only override. Otherwise the victim back texture is loaded by a name built
			// from the current launch task's killer asset.
			if( RLDData.mVictimBackDebug != null && Application.isEditor )
			{
				 victimSprite = RLDData.mVictimBackDebug;
			}
			else
			{
				
				var newTaskdata = NavigationController.CurrentTaskData as KillSyringeLaunchTask;
				
				if(newTaskdata == null)
				{
					Debug.LogError("CurrentTaskData is invalid!");
					// Without a KillSyringeLaunchTask, the victim image is neither positioned nor
					// given a sprite.
					return;
				}
				
				string victimSpriteName = string.Format("CH_{0}_Back", newTaskdata.KillerAssetName);
				victimSprite = AssetLoader.LoadAsset<Texture2D>(victimSpriteName).CreateSprite();
			}
            
            mVictim.GetComponent<RectTransform>().anchoredPosition = RLDData.mVictimPosition;
			mVictim.SetTextureAndKeepRatio(victimSprite);
        }

        #endregion

        #region Tutorial
        
        /// <summary>
        /// Shows the tutorial bounds and hands one explanation step to TutorialPlayer.
        /// StartMinigame later clears the tutorial state.
        /// </summary>
        public void PlayTutorial()
        {
			mIsTutorialPlaying = true;

            mStopTutorialBounds.SetActive(true);
            this.mTutorialBoxContainer = TutorialContainer.GameObject;

            var tutorial = new List<TutorialData>();

            var killTutorial = new TutorialData(TutorialExplanationLocale, Tutorial.Type.KillSyringe);

            tutorial.Add(killTutorial);

            TutorialPlayer.PlayTutorials(tutorial, this, null);
        }
        #endregion

        #region Setup components
       
        /// <summary>
        /// The initial zone copies the target's collider at its start position. Update checks the
        /// cursor against it to decide when a pushed-back target returns.
        /// </summary>
        private void SetupTargetInitialZone()
        {
            mTargetInitialZone.Radius = mTargetCollider.Radius;
            mTargetInitialZone.transform.position = mTarget.transform.position;
        }
        #endregion

        #region Overrides BaseMinigame
        
        public override void StartIntro()
        {
            // The intro only skips the next loading transition.
            Scenes.SkipNextLoadingTransition = true;
        }
        
        public override void StartGameplay()
        {
            if (this.HasTutorial)
            {
                PlayTutorial();
            } else
            {
                this.StartMinigame();
            }
        }
        
        #endregion

        #region Called from animations

        /// <summary>
        /// Ending a tutorial hides its hand and cursor and records the minigame as learned. Normal
        /// play then starts: energy depletion, cursor drag and a flash of the openings.
        /// </summary>
        public void StartMinigame()
        {
			if(mIsTutorialPlaying)
			{
				this.mHandContainer.gameObject.SetActive(false);
				this.mCursorTutorial.gameObject.SetActive(false);
				mIsTutorialPlaying = false;
                TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().KillSyringeLearned.Set(true);
			}
			
			if( MinigameController is MinigameSceneController)
			{
				(MinigameController as MinigameSceneController).StartEnergyDepletion();
            }
            mCursor.EnableDrag();
            mTarget.ShowOpenings(RLDData.mMissedFeedbackTime);
        }

        public void OnIntroComplete()
        {

            if (MinigameController is MinigameSceneController)
            {
                (MinigameController as MinigameSceneController).StartMinigameIntro();
            }
        }
		
		public void ShowRessourceGUI()
		{
			if (MinigameController is MinigameSceneController)
			{
				(MinigameController as MinigameSceneController).ShowGUI();
            }
        }
        #endregion

        /// <summary>
        /// Runs on every cursor drag, and any drag during the tutorial raises the tutorial-complete
        /// event. A cursor clear of the ring does nothing. On contact, if the cursor centre is
        /// inside the ring and entry was already made through an opening, only the win check runs;
        /// otherwise entry is cleared and the walls decide.
        /// </summary>
        private void CheckCursorCollisions()
        {
			if(mIsTutorialPlaying)
			{
				StopTutorial();
			}
            
            if (CursorOnTarget())
            {
                if (CursorInTarget() && mHasEntered)
                {
                    CheckForWin();
                }
                else
                {
                    mHasEntered = false;
                    CheckForWalls();
                }
            }
        }

        /// <summary>
        /// The order matters. A cursor whose centre is already inside without a prior entry loses
        /// its drag. Otherwise, contact outside every opening bounces the cursor, pushes the target
        /// back and flashes the openings, and contact within an opening records the entry.
        /// </summary>
        private void CheckForWalls()
        {
            bool inside = false;

            for(int i=0; i< mTarget.Openings.Length;i++)
            {
                if (CursorInOpening(i))
                {
                    inside = true;
                }
            }

            if (CursorInTarget())
            {
                mCursor.CancelDrag();
            }
            else if (!inside)
            {
                AdjustCursorPosition();
                PushBackTarget();
                mTarget.ShowOpenings(RLDData.mMissedFeedbackTime);
            }
            else
            {
                mHasEntered = inside;
            }
        }

        private void AdjustCursorPosition()
        {
            // Places the cursor along the target-to-cursor direction at the sum of the radii plus
            // the offset. Radii 40 and 100 put it 140.14 units from the target centre.
            Vector3 align = SimpleCircleCollider.GetAlignment(mCursorCollider, mTargetCollider) * ((mCursorCollider.Radius + mTargetCollider.Radius) * (1 + DistanceOffset));
            align += mTargetCollider.transform.position;
            mCursor.AdjustPosition(align);
        }

        private void PushBackTarget()
        {
            // The alignment points from target to cursor, and PushBack negates it, so the target
            // moves away from the cursor.
            mTarget.PushBack(SimpleCircleCollider.GetAlignment(mCursorCollider, mTargetCollider));
        }

        private void CheckForWin()
        {
            // Entry alone isn't enough; the cursor centre circle must also reach the target centre
            // circle.
            if (CursorInCenter())
            {
                MinigameController.FoundLastElement();
                EndingSequence();
            }
        }

        /// <summary>
        /// Stops input and rotation, centres the cursor on the target and starts the victory
        /// animation.
        /// </summary>
        private void EndingSequence()
        {
            mCursor.DisableDrag();
            mTarget.StopRotation();
            mCursor.transform.position = mTarget.transform.position;
            mVictoryAnimator.SetTrigger("TargetReached");            
        }

        /// <summary>
        /// Slides Dexter horizontally to the target's x over MoveDexterAnimTime, keeping his y. The
        /// translate callback then completes the minigame.
        /// </summary>
        public void MoveDexter()
        {
            mDexterAnimator.SetTrigger("MoveDexter");
            Vector2 tagetPosition = new Vector2(mTarget.transform.position.x, mDexter.transform.position.y);
            mDexter.GetComponent<LerpTranslate>().Translate(mDexter.transform.position, tagetPosition, MoveDexterAnimTime, CompleteMinigame);
        }

        public void CompleteMinigame()
        {
            MinigameController.Completed();
        }

        /// <summary>
        /// True when the outer cursor circle touches the target circle.
        /// </summary>
        private bool CursorOnTarget()
        {
            return SimpleCircleCollider.Collision(mCursorCollider, mTargetCollider);
        }

        /// <summary>
        /// True when the cursor centre circle touches the target circle.
        /// </summary>
        private bool CursorInTarget()
        {
            return SimpleCircleCollider.Collision(mCursorCenter, mTargetCollider);
        }

        private bool CursorInOpening(int index)
        {
            SimpleAngleCollider collider = mTarget.Openings[index];
            // Opening angles are local to the spinning target, so its current z rotation is added
            // before testing.
            collider.RotationOffset = mTarget.transform.localEulerAngles.z;
            return SimpleAngleCollider.Collision(mCursorCollider.transform.position, collider);
        }

        private bool CursorInCenter()
        {
            return SimpleCircleCollider.Collision(mCursorCenter, mTargetCenter);
        }

        private bool CursorIsAwayFromTarget()
        {
            return !SimpleCircleCollider.Collision(mCursorCollider, mTargetInitialZone);
        }

        /// <summary>
        /// A pushed-back target returns only after its pushback slide has finished and the cursor
        /// no longer touches the zone where the target started.
        /// </summary>
        private void Update()
        {
            if (mTarget.IsPushedBack && CursorIsAwayFromTarget())
            {
                mTarget.Reset();
            }
        }
        
        /// <summary>
        /// Destroys the scene's named root objects; a missing one is only logged.
        /// </summary>
        public override void ManualSceneFlush()
        {            
            var listObjects = new List<string>
            {
                "Background",
                "EventSystem",
                "GUI_FX_Camera",
                "Minigames.KillSyringe/KillSyringeMinigame",
                "MinigameSceneController",
                "GUI_Camera"
            };

            for (int i = 0; i < listObjects.Count; i++)
            {
                GameObject go = GameObject.Find(listObjects[i]);
                if (go != null)
                {
                    Destroy(go);
                }
                else
                {
                    Debug.Log("Not found for delete : " + listObjects[i]);
                }
            }
        }
        
        /// <summary>
        /// These accessors give tutorial code the anchor position, the tutorial cursor, the hand
        /// container and the click bounds.
        /// </summary>
        public Vector3 TutorialAnchor()
        {
            return this.mTutorialCursorAnchor.transform.position;
        }
        
        public KillSyringeCursor TutorialCursor()
        {
            return this.mCursorTutorial;
        }
        
        public CursorManipulator HandContainer()
        {
           return this.mHandContainer;
        }
        
        public GameObject TutorialClickBounds()
        {
            return this.mStopTutorialBounds;
        }
        
        /// <summary>
        /// Raises the tutorial-complete event if anything has subscribed.
        /// </summary>
        public void StopTutorial()
        {
            if(this.mOnTutorialCompleteClicked != null)
            {
                this.mOnTutorialCompleteClicked();
            }
        }
    }
}
