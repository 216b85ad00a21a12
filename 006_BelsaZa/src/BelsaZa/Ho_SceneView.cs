using Taldavex.Promise;
using CoreEngine.Loader;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Taldavex;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UIFX;

namespace BelsaZa
{

    [GUI(typeof(Ho_ScenePresenter))]
    [MockModel(typeof(MockHo_SceneModel))]
    public class Ho_SceneView : GUIBaseView, IGUIView, IHo_SceneView
    {
        private const float SwapSqrTolerance = 16000f;
        private const float SwapLenght = 0.33f;
        private const float SelectedSwapLenght = 0.15f;

        private const int SwapCurveAmplitude = 200;
        private const int SelectedSwapCurveAmplitude = 0;

        private const float FloatingTextVerticalOffset = 35f;

        private const string FloatingScorePool = "floatingScore";
        private const int FloatingScorePoolReserve = 6;

        private const float TimeChangeFeedbackLenght = 1f;
        private const string TimeoutAnimationName = "PulsingTimeOutline";

        private static float HelperLoadAnimLength = 0.5f;
        private static float HelperStepAnimLength = 1f;
        private static float HelperReloadAnimLength = 20f;

        private const float HelperStepZero = 0.1f;
        private const float HelperStepOne = 0.246f;
        private const float HelperStepTwo = 0.415f;
        private const float HelperStepThree = 0.576f;
        private const float HelperStepFour = 0.745f;
        private const float HelperStepFive = 1.000f;

        private float mScreenWidth = Screen.width;
        private float mScreenHeight = Screen.height;

        private const int VerticalBoundariesOffset = 150;
        private const int HorizontalBoundariesOffset = 50;

        private const float ProgressBarMaxSize = 400f;
        private const float OneStep = 0.2f;
        private const float MultiplierOffset = 37f;
        private const int InfiniteSymbolSize = 55;
        private const string ShowOutlineOnWordBoxAnimation = "PulsingOutlineLegacy";

        private const string HelperRewardAnim = "ScoreScreenHelperReward";

        private int mHoWordBoxCount = 3;

        private List<HoWordBox> mHiddenObjectsLabel;

        [SerializeField]
        private GameObject mInactiveHiddenObjectsLabelTemplate;

        [SerializeField]
        private UnityEngine.UI.Text mTimeText;

        [SerializeField]
        private Animation mTimeAnimation;

        [SerializeField]
        private RectTransform mProgressBar;

        [SerializeField]
        private List<MultiplicatorIcon> mMultiplicatorIconList = new List<MultiplicatorIcon>();
        [SerializeField]
        private List<HoWordBox> mWordBoxes = new List<HoWordBox>();
        [SerializeField]
        private List<HoWordBox> mBigWordBoxes = new List<HoWordBox>();
        [SerializeField]
        private UnityEngine.UI.Text mScoreLabel;

        [SerializeField]
        private GameObject mFloatingLabel;

        [SerializeField]
        private Animation mDisplayWorldList;

        [SerializeField]
        private UnityEngine.UI.Text mFoundObject;

        [SerializeField]
        private UnityEngine.UI.Image mHelperGUI;

        [SerializeField]
        private UnityEngine.UI.RawImage mHelperPicture;
        
        [SerializeField]
        private UnityEngine.UI.Image mWhiteHelper;

        [SerializeField]
        private UnityEngine.UI.Image mBlackHelper;

        [SerializeField]
        private UnityEngine.UI.Image mDefaultHelper;

        [SerializeField]
        private Animation mHelperPictureFlash;
        [SerializeField]
        private Animation mHelperFlash;

        [SerializeField]
        private GameObject mHelperBackground;

        [SerializeField]
        private ParticleSystem mHelperNegativeFeedback;
        [SerializeField]
        private ParticleSystem mHelperPositiveFeedback;

        [SerializeField]
        private GameObject mHelperHintLabel;

        [SerializeField]
        private GameObject mHelperHintOverlay;

        [SerializeField]
        private GameObject mSwapElementHelper;

        [SerializeField]
        private UnityEngine.UI.Button mShuffleButton;

        [SerializeField]
        private RectTransform mTopAreaLimit;
        [SerializeField]
        private RectTransform mBottomAreaLimit;

        [SerializeField]
        private Collider2D[] mUIColliders = null;

        public UnityEngine.RectTransform HelperClickZone
        {
            get { return mHelperGUI.GetComponent<RectTransform>(); }
        }
        [SerializeField]
        private UnityEngine.UI.Text mTitleHelper;
        [SerializeField]
        private GameObject mTopGUI, mBottomGUI, mBottomGUIHOContainer;
        [SerializeField]
        private GameObject mSwapElement, mSwapContainer, mSwapSelection, mSwapElementHelperContainer;
        [SerializeField]
        private UnityEngine.UI.Text mSwapPiecesLeft, mSwapLeft;
        [SerializeField]
        private GameObject mSwapTextParent;
        [SerializeField]
        private UnityEngine.UI.Text mPreviewTutorial;

        [SerializeField]
        private RectTransform mHelperContourScale, mHelperScale, mObjectsFoundPosition;

        [SerializeField]
        private GameObject mBoosterDoubleHintContainerHelper;

        public Animation ComboBoosterAnim { get { return mComboBoosterAnim; } }

        [SerializeField]
        private Animation mComboBoosterAnim;

        public GameObject BulletTimeContainer { get { return mBulletTimeContainer; } }
        [SerializeField]
        private GameObject mBulletTimeContainer;

        [SerializeField]
        private GameObject mTacticalBoosterDock;

        [SerializeField]
        private Animation mHelperBoosterAnim;

        [SerializeField]
        private Animation mTacticalClockAnimation;

        private int mPreviousTime;

        private Ho_ScenePresenter Presenter { get { return mPresenter as Ho_ScenePresenter; } }

        private System.Action<Dictionary<int, GameObject>> mOnSwapViewInitializationCompleted = delegate { };
        public event System.Action<Dictionary<int, GameObject>> OnSwapViewInitializationCompleted
        {
            add { mOnSwapViewInitializationCompleted += value; }
            remove { mOnSwapViewInitializationCompleted -= value; }
        }

        private System.Action<SwapElement> mOnSwapElementFound = delegate { };
        public event System.Action<SwapElement> OnSwapElementFound
        {
            add { mOnSwapElementFound += value; }
            remove { mOnSwapElementFound -= value; }
        }

        private System.Action mOnTacticalBoosterViewShown = delegate { };
        public event System.Action OnTacticalBoosterViewShown
        {
            add { mOnTacticalBoosterViewShown += value; }
            remove { mOnTacticalBoosterViewShown -= value; }
        }

        [SerializeField]
        private MultiplierBarSwapper mBarSwapper;
        private float mPrevProgress;
        private int mPrevStep;

        private bool mIsHelperReloading = false;
        private bool mIsHelperLoading = false;
        public bool mIsSwapStarted = false;
        private bool mIsHelperClickable = true;
        private bool mCanReactiveHelperHint = true;

        [SerializeField]
        private Animation mFullScreenFlash;

        [SerializeField]
        private AnimationCurve mSwapIntroMoveOverTime = new AnimationCurve();

        [SerializeField]
        private HoItemFlashMonitor mFlashMonitor;

        #region Helper
        private float mHelperNextStep = HelperStepZero;
        private float mCurrentStep = HelperStepZero;
        private float mBeforeAnimHelperValue = HelperStepZero;

        private float[] mHelperFillSteps = { HelperStepZero, HelperStepOne, HelperStepTwo, HelperStepThree, HelperStepFour, HelperStepFive };

        private float mRightBoundaries;
        private float mLeftBoundaries;
        private float mBottomBoundary;
        private float mTopBoundary;

        private float mDelayBeforeHelperReactivation = 0;

        public bool CanReactiveHelperHint { get { return mCanReactiveHelperHint; } set { mCanReactiveHelperHint = value; } }
        #endregion
        #region Swap
        public bool IsTimerOverriden
        {
            get
            {
                return mStartTimerOverride;
            }
            set { mStartTimerOverride = value; }
        }

        private bool mStartTimerOverride = false;

        private Dictionary<int, GameObject> mElements = new Dictionary<int, GameObject>();
        private Dictionary<int, GameObject> mElementsForSwap = new Dictionary<int, GameObject>();

        private SwapElement mSelectedSwapElement;
        private SwapElement mSelectedSwapDragElement;

        private SwapElement mCurrentActiveTarget;

        #endregion

        #region IntroSwap
        private Dictionary<int, GameObject> misplacedElement;
        private Dictionary<int, int> move;
        #endregion
        #region game
        public bool mIsGameFinished = false;
        private bool mDisposed;

        public Rect HOScreenArea { get; private set; }

        internal override bool IsActive
        {
            set
            {
                base.IsActive = value;
                if (!value)
                {
                    Presenter.StopTimer();
                }
                else
                {
                    if (!mIsGameFinished)
                    {
                        if (!mStartTimerOverride)
                        {
                            Presenter.StartTimer();
                        }

                        //We don't want to enable game input if we are loading a popup (like the tutorial).
                        if (gameObject.activeSelf == true)
                        {
                            LockInputManager.EnableGameplayInput();
                        }
                    }
                    LockInputManager.EnableGUIInput(false);
                }
            }
        }

        public override bool IsRoot
        {
            get { return true; }
        }


        public override string SortingLayerName
        {
            get
            {
                return "Default";
            }
        }

        #endregion
        public TacticalBoostersView TacticalBoosterView
        {
            get { return mTacticalBoosterView; }
        }

        private TacticalBoostersView mTacticalBoosterView;

        public override void SetPresenter(IGUIPresenter presenter)
        {
            base.SetPresenter(presenter);
            Presenter.RegisterOnIndiceCountChange(OnIndiceCountChanged);
        }

        public void Start()
        {
            GameObjectPool.SetPrefab(FloatingScorePool, mFloatingLabel);
            GameObjectPool.Reserve(FloatingScorePoolReserve, FloatingScorePool, null);
            HelperLoadAnimLength = SwrveConfig.Get<ho_config>().HelperLoadAnimLength;
            HelperStepAnimLength = SwrveConfig.Get<ho_config>().HelperStepAnimLength;
            HelperReloadAnimLength = SwrveConfig.Get<ho_config>().HelperReloadAnimLength;
            mDelayBeforeHelperReactivation = SwrveConfig.Get<ho_config>().DelayBeforeHelperReactivation;

            SetWordBoxesList();

            //Fillup couples list
            if (HiddenObjectSceneController.GetGameType() != HiddenObjectSceneController.GameType.Swap)
            {
                foreach (HoWordBox label in mHiddenObjectsLabel)
                {
                    mHiddenObjectsCouples.Add(new WordBoxCouple(label, mInactiveHiddenObjectsLabelTemplate));
                }
            }

            //Register to Controller Events
            HiddenObjectSceneController.RegisterToObjectCollectedCallback(OnObjectCollected);
            HiddenObjectSceneController.RegisterToObjectCollectFinishCallback(OnObjectCollectedDelayed);
            HiddenObjectSceneController.RegisterToNewObjectCallback(OnNewObjectAvailable);
            HiddenObjectSceneController.RegisterOnEnterCountdown(() =>
            {
                DisplayTacticalBooster();
            });

            //Workaround : the canvas renderer is sometimes wrong. We cause refresh to prevent this behavior.
            Canvas c = FindObjectOfType<Canvas>();
            c.scaleFactor += HelperStepZero;
            c.scaleFactor -= HelperStepZero;
            c.worldCamera = Camera.main;

            SetupCameraBoundaries(c.worldCamera);

            DeactivateHelper();
            mHelperGUI.fillAmount = HelperStepZero;

            mScreenWidth = Screen.width;
            mScreenHeight = Screen.height;
            CalculateHOScreenArea();

            if (!FTUEUtils.IsFtueCompleted)
                SetTimeLabelAsInfinite();
        }
        private void SetupCameraBoundaries(Camera worldCam)
        {
            mTopBoundary = worldCam.orthographicSize - VerticalBoundariesOffset;
            mRightBoundaries = worldCam.orthographicSize * worldCam.aspect - HorizontalBoundariesOffset;
            mBottomBoundary = -mTopBoundary;
            mLeftBoundaries = -mRightBoundaries;
        }
        public bool IsSwapStarted
        {
            get; set;
        }
        public void Update()
        {
            if (!mHelperGUI.GetComponent<Animation>().isPlaying && mBeforeAnimHelperValue != HelperStepZero)
            {
                if (Presenter.GetHelperHintLeft() > 1)
                {
                    mHelperGUI.fillAmount = mHelperFillSteps[Presenter.GetHelperHintLeft()];
                }
                else
                {
                    mHelperGUI.fillAmount = mBeforeAnimHelperValue;
                }
                mBeforeAnimHelperValue = HelperStepZero;

                ActivateHelper();
            }

            if (mHelperGUI.fillAmount != mHelperNextStep)
            {
                AnimHelperGUI();
            }
            else if (mIsHelperReloading && mHelperGUI.fillAmount >= HelperStepOne && mCanReactiveHelperHint)
            {
                //Boost increase indice count during loading
                Presenter.AddAvailableIndice();
                Presenter.ResumeHintInactivityFeedback();
                mIsHelperReloading = false;
            }
        }

        private void LateUpdate()
        {
            if (mScreenWidth != Screen.width || mScreenHeight != Screen.height)
            {
                mScreenWidth = Screen.width;
                mScreenHeight = Screen.height;
                CalculateHOScreenArea();
            }
        }

        public override void OnDestroy()
        {
            Presenter.ClearInstance();
            base.OnDestroy();
        }

        public void DisplayTacticalBooster(bool forceDisplay = false)
        {
            if(FTUEUtils.FTUEData.TacticalBoosterLearned.Get() || NavigationController.IsTournament || forceDisplay)
            {
                GUIManager.ShowUI<TacticalBoostersView>(new TacticalBoostersModel(this), () => { }, false, mTacticalBoosterDock).Then(
                (TacticalBoostersView tacticBoosterView) =>
                {
                    //Activate Alert on TacticalBooster feedback
                    mTacticalBoosterView = tacticBoosterView;
                    mOnTacticalBoosterViewShown();

                }).Done();
            }            
        }

        private void SetWordBoxCount(int count)
        {
            //WordBoxCount is only supported to 3 or 6
            if (count != 3 && count != 6)
            {
                mHoWordBoxCount = 6;
                Debug.LogError("WordBoxCount value (" + count + ") is not supported. Using default(6) value.");
            }
            else
            {
                mHoWordBoxCount = count;
            }
        }
        private void SetWordBoxesList()
        {
            mHoWordBoxCount = HiddenObjectSceneController.LabelCount;

            if (mHoWordBoxCount == 3)
            {
                mHiddenObjectsLabel = new List<HoWordBox>(mBigWordBoxes);
            }
            else
            {
                mHiddenObjectsLabel = new List<HoWordBox>(mWordBoxes);
            }
        }
        #region swap
        public void InitializeSwap()
        {
            mFlashMonitor.HideWordBoxBackground();
            mBottomGUIHOContainer.SetActive(false);
            mSwapLeft.gameObject.SetActive(true);
            mSwapPiecesLeft.gameObject.SetActive(true);
            mSwapLeft.enabled = true;
            mSwapPiecesLeft.enabled = true;
        }


        public void InitializeTimeAttack(int seconds)
        {
        }

        public void UpdatePieceLeft(string text)
        {
            mSwapPiecesLeft.text = text;
            mSwapPiecesLeft.gameObject.GetComponent<Animation>().Play();
        }

        public void UpdatePieceLeftIntro(string text)
        {
            mSwapPiecesLeft.text = text;
        }

        public void InitializeSwap(int size, int nbSwap, int height, int width)
        {
            InitializeSwap();
            int elementNbForShuffle = 0;
            float elementSize;
            float texelSize;
            elementSize = (float)height / (float)size; //Number of pixel per element.
            texelSize = height / elementSize; //Number of Image Row
            int rowNb = Mathf.RoundToInt(texelSize); //We clamp it to have the element size I want and not some floating point errors
            float horizontalTexelSize = width / elementSize;
            int columnNb = Mathf.RoundToInt(width / elementSize); //Number of Image column

            int count = Mathf.RoundToInt(columnNb * rowNb);

            for (int i = 0; i < count; ++i)
            {
                GameObject el = Instantiate(mSwapElement, Vector3.zero, Quaternion.identity) as GameObject;
                SwapElement sE = el.GetComponent<SwapElement>();

                var elButton = el.GetComponent<UnityEngine.UI.Button>();
                elButton.onClick.AddListener(() => { OnClick(sE); });

                var elDrag = el.GetComponent<DragSwapElement>();
                elDrag.OnDragEnd += OnDragEnd;
                elDrag.OnDragActive += OnDragActive;
                elDrag.OnDragStart += OnDragStart;

                sE.id = i;//setup elementId
                sE.Resize(elementSize);
                int row = i % columnNb;
                int column = i / columnNb;

                el.transform.SetParent(mSwapContainer.transform);
                el.transform.localPosition = new Vector3(row * elementSize - width / 2 + elementSize / 2, column * elementSize - height / 2 + elementSize / 2, 0);
                sE.SetInitialPosition(el.transform.localPosition);

                float elementU = 0;
                float elementV = 0;

                float sizeU = 1f / horizontalTexelSize;
                float sizeV = 1f / texelSize;
                elementU = row * sizeU;
                elementV = column * sizeV;
                sE.SetUV(elementU, elementV, sizeU, sizeV);

                el.SetActive(true);
                mElements[i] = el;

                Vector3 screenPos = Camera.main.WorldToScreenPoint(el.transform.position);
                if (screenPos.x - elementSize / 2 > HOScreenArea.min.x &&
                    screenPos.x + elementSize / 2 < HOScreenArea.max.x &&
                    screenPos.y - elementSize / 2 > HOScreenArea.min.y &&
                    screenPos.y + elementSize / 2 < HOScreenArea.max.y)
                {
                    mElementsForSwap[elementNbForShuffle] = el;
                    ++elementNbForShuffle;
                }
            }
            mOnSwapViewInitializationCompleted(mElementsForSwap);
            mSwapContainer.transform.parent = null;
            mSwapContainer.transform.SetAsFirstSibling();
            mSwapContainer.GetComponent<Canvas>().sortingOrder = 1;
        }
        public void StartSwapIntro(Action doneCallback, Dictionary<int, GameObject> misplacedElement, Dictionary<int, int> move)
        {
            this.misplacedElement = misplacedElement;
            this.move = move;
            StartCoroutine(ShowElementsToSwap(doneCallback));
            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 0.01f, OneStep);
            MasterAudio.PlaySoundAndForget("Swap_Music_Stop_Stinger");
        }

        private IEnumerator ShowElementsToSwap(Action doneCallback)
        {
            int numberElements = 0;
            foreach (KeyValuePair<int, GameObject> item in misplacedElement)
            {
                ++numberElements;
                var swapEl = item.Value.GetComponent<SwapElement>();

                MasterAudio.PlaySoundAndForget("Puzzle_Piece_Appear_01");
                swapEl.ToggleBorder(true);

                UpdatePieceLeftIntro(numberElements.ToString());

                yield return new WaitForSeconds(SelectedSwapLenght);
            }

            Dictionary<SwapElement, Vector3> moveTo = new Dictionary<SwapElement, Vector3>();
            foreach (KeyValuePair<int, int> item in move)
            {
                var el1 = mElementsForSwap[item.Key].GetComponent<SwapElement>();
                var el2 = mElementsForSwap[item.Value].GetComponent<SwapElement>();

                moveTo[el1] = el2.GetLastPosition();
                moveTo[el2] = el1.GetLastPosition();

                var Position = el1.GetLastPosition();
                el1.UpdatePosition(el2.GetLastPosition());
                el2.UpdatePosition(Position);
            }
            foreach (KeyValuePair<SwapElement, Vector3> item in moveTo)
            {
                IntroMoveSwapElements(item.Key, item.Value);
                yield return new WaitForSeconds(HelperStepZero);
            }

            //Delay between last swapEl put and stop BG music sound
            yield return new WaitForSeconds(0.5f);
            MasterAudio.FadeOutAllOfSound("Puzzle_Pieces_Move", OneStep);
            MasterAudio.PlaySoundAndForget("Puzzle_Piece_Last_In_Place");
            doneCallback();
        }

        private void IntroMoveSwapElements(SwapElement element, Vector3 posTo)
        {
            StartCoroutine(MoveIntroSwapElement(element, element.transform.localPosition, posTo));
            MasterAudio.SetGroupVolume("Puzzle_Pieces_Move", 1f);
            MasterAudio.PlaySoundAndForget("Puzzle_Pieces_Move");

            element.transform.SetParent(mSwapContainer.transform);
            element.UpdatePosition(posTo);
        }

        private void UpdatePosition(int element1, int element2)
        {
            var lastPos = mElements[element1].transform.localPosition;
            mElements[element1].transform.localPosition = mElements[element2].transform.localPosition;
            mElements[element2].transform.localPosition = lastPos;
        }

        public void OnClick(SwapElement element)
        {

            RessetSwapInactiveTimer();

            if (!element.mMisplaced && mSelectedSwapElement != null)
            {
                mSelectedSwapElement.transform.SetParent(mSwapContainer.transform);
                mSelectedSwapElement.Selected(false);
                mSelectedSwapElement = null;
            }
            else if (mSelectedSwapElement != null && element == mSelectedSwapElement)
            {
                mSelectedSwapElement.transform.SetParent(mSwapContainer.transform);
                mSelectedSwapElement.Selected(false);
                mSelectedSwapElement = null;
            }
            else if (mSelectedSwapElement == null && element.IsDraggable && mSelectedSwapDragElement == null)
            {
                mSelectedSwapElement = element;
                element.transform.SetParent(mSwapSelection.transform);
                mSelectedSwapElement.Selected(true);
                MasterAudio.PlaySoundAndForget("Puzzle_Grab_Piece");
            }
            else if (mSelectedSwapElement != null && element.IsDraggable && mSelectedSwapDragElement == null)
            {
                element.Selected(true);
                UpdateElement(element);
                MasterAudio.PlaySoundAndForget("Puzzle_Pieces_Swap");
            }
        }

        private void UpdateElement(SwapElement element)
        {
            element.Selected(false);
            mSelectedSwapElement.Selected(false);
            StartCoroutine(MoveSwapElement(element, element.transform.localPosition, mSelectedSwapElement.GetLastPosition(), SwapCurveAmplitude, SwapLenght));
            StartCoroutine(MoveSwapElement(mSelectedSwapElement, mSelectedSwapElement.transform.localPosition, element.GetLastPosition(), SelectedSwapCurveAmplitude, SelectedSwapLenght));
            element.transform.SetParent(mSwapSelection.transform);
            mSelectedSwapElement = null;
        }

        private void UpdateDragElement(SwapElement element)
        {
            StartCoroutine(MoveSwapElement(element, element.transform.localPosition, mSelectedSwapDragElement.GetLastPosition(), SwapCurveAmplitude, SwapLenght));
            StartCoroutine(MoveSwapElement(mSelectedSwapDragElement, mSelectedSwapDragElement.transform.localPosition, element.GetLastPosition(), SelectedSwapCurveAmplitude, SelectedSwapLenght));
            mSelectedSwapDragElement = null;
            mSelectedSwapElement = null;
        }

        private IEnumerator MoveIntroSwapElement(SwapElement element, Vector3 initialPosition, Vector3 destination)
        {
            float length = 0.5f;
            float time = 0f;
            int curve = SwapCurveAmplitude;

            Vector3 vec = destination - initialPosition;
            Vector3 normVec = new Vector2(-vec.y / Mathf.Sqrt(vec.x * vec.x + vec.y * vec.y), vec.x / Mathf.Sqrt(vec.x * vec.x + vec.y * vec.y));
            Vector3 middlePoint = Vector3.Lerp(initialPosition, destination, 0.5f) + normVec * curve;

            while (time < 1)
            {
                element.transform.localPosition = Bezier.Bezier2D(initialPosition, middlePoint, destination, time);
                float curveVal = mSwapIntroMoveOverTime.Evaluate(time);
                time += Time.deltaTime / length * curveVal;
                yield return new WaitForFixedUpdate();
            }

            //Last frame
            var elementTransform = element.GetComponent<Transform>();
            elementTransform.localPosition = Bezier.Bezier2D(initialPosition, middlePoint, destination, 1f);
            elementTransform.SetAsFirstSibling();
            CheckElementFound(element, destination);

            yield return 0;
        }

        private IEnumerator MoveSwapElement(SwapElement element, Vector3 initialPosition, Vector3 destination, int curveAmplitude, float length)
        {
            element.IsMoving = true;
            float time = 0f;

            Vector3 vec = destination - initialPosition;
            Vector3 normVec = new Vector2(-vec.y / Mathf.Sqrt(vec.x * vec.x + vec.y * vec.y), vec.x / Mathf.Sqrt(vec.x * vec.x + vec.y * vec.y));
            Vector3 middlePoint = Vector3.Lerp(initialPosition, destination, 0.5f) + normVec * curveAmplitude;

            element.transform.SetAsLastSibling();

            while (time < 1)
            {
                element.transform.localPosition = Bezier.Bezier2D(initialPosition, middlePoint, destination, time);
                time += Time.deltaTime / length;
                yield return new WaitForFixedUpdate();
            }

            //Last frame
            element.transform.localPosition = Bezier.Bezier2D(initialPosition, middlePoint, destination, 1f);
            CheckElementFound(element, destination);
            yield return 0;
            element.IsMoving = false;
        }

        private void CheckElementFound(SwapElement element, Vector3 newPos)
        {
            element.UpdatePosition(newPos);
            element.transform.SetParent(mSwapContainer.transform);

            if (!element.mMisplaced)
            {
                mOnSwapElementFound(element);
            }
        }

        public void OnDragActive(SwapElement element)
        {
            RectTransform draggedTransform = (RectTransform)element.transform;
            SwapElement targetedSwap = GetSwapElementByPos(draggedTransform);

            if (mCurrentActiveTarget != null && mCurrentActiveTarget != targetedSwap)
            {
                mCurrentActiveTarget.Selected(false);
                mCurrentActiveTarget = null;
            }

            if (targetedSwap != null)
            {
                targetedSwap.Selected(true);
                mCurrentActiveTarget = targetedSwap;
            }
        }

        public void OnDragEnd(SwapElement element)
        {
            SwapElement targetedSwap = null;

            if (mCurrentActiveTarget != null)
            {
                targetedSwap = mCurrentActiveTarget;
                mCurrentActiveTarget.Selected(false);
                mCurrentActiveTarget = null;
            }
            else
            {
                RectTransform draggedTransform = (RectTransform)element.transform;
                targetedSwap = GetSwapElementByPos(draggedTransform);
            }

            RessetSwapInactiveTimer();

            if (targetedSwap != null && mSelectedSwapDragElement != null && targetedSwap.IsDraggable)
            {
                if (mSelectedSwapElement != null)
                {
                    mSelectedSwapElement.Selected(false);
                }

                if (mSelectedSwapDragElement != null)
                {
                    mSelectedSwapDragElement.Selected(false);
                }

                UpdateDragElement(targetedSwap);
                MasterAudio.PlaySoundAndForget("Puzzle_Pieces_Swap");
            }
            else
            {
                mSelectedSwapElement = null;
                mSelectedSwapDragElement = null;

                element.transform.SetParent(mSwapContainer.transform);
                element.ResetPosition();
                MasterAudio.PlaySoundAndForget("Puzzle_Piece_Back");

                element.Selected(false);
            }
        }

        private SwapElement GetSwapElementByPos(RectTransform draggedTransform)
        {
            SwapElement targetedSwap = null;
            float targetDist = float.MaxValue;
            foreach (var item in misplacedElement)
            {
                SwapElement swapEl = item.Value.GetComponent<SwapElement>();

                if (!swapEl.mMisplaced || swapEl == mSelectedSwapDragElement)
                {
                    continue;
                }

                RectTransform rectTransform = (RectTransform)item.Value.transform;
                float distance = (rectTransform.position - draggedTransform.position).sqrMagnitude;
                if (distance < targetDist)
                {
                    targetDist = distance;
                    targetedSwap = swapEl;
                }
            }

            if (targetedSwap != null && targetDist <= SwapSqrTolerance) 
            {
                return targetedSwap;
            }

            return null;
        }

        public void OnDragStart(SwapElement element)
        {
            RessetSwapInactiveTimer();

            if (mSelectedSwapElement != null)
            {
                mSelectedSwapElement.Selected(false);
                mSelectedSwapElement.transform.SetParent(mSwapContainer.transform);
                mSelectedSwapElement = null;
            }

            if (!element.mMisplaced || mSelectedSwapDragElement != null)
            {
                return;
            }

            element.transform.SetParent(mSwapContainer.transform);
            element.Selected(true);
            mSelectedSwapDragElement = element;
            mSelectedSwapDragElement.transform.SetAsLastSibling();
        }

        public void OnSwapGameEnd()
        {
            mSwapTextParent.GetComponent<Animation>().Play();
        }
        #endregion
        #region cheat
#if CHEAT_ENABLED
        [System.Diagnostics.Conditional("CHEAT_ENABLED")]
        public void OnGUI()
        {
            if(CheatMenu.ToggleVal("SwapDragThreshold"))
            {
                GUILayout.BeginArea(new Rect(0, 100, 200, 400));
                GUILayout.Label("Current Threshold: " + DragSwapElement.DragThreshold);

                GUILayout.BeginHorizontal();
                if(GUILayout.Button("+100", GUILayout.Height(50)))
                {
                    DragSwapElement.DragThreshold += 100f;
                }
                if(GUILayout.Button("+10", GUILayout.Height(50)))
                {
                    DragSwapElement.DragThreshold += 10f;
                }
                if(GUILayout.Button("+1", GUILayout.Height(50)))
                {
                    DragSwapElement.DragThreshold += 1f;
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                if(GUILayout.Button("-100", GUILayout.Height(50)))
                {
                    DragSwapElement.DragThreshold -= 100f;
                }
                if(GUILayout.Button("10", GUILayout.Height(50)))
                {
                    DragSwapElement.DragThreshold -= 10f;
                }
                if(GUILayout.Button("-1", GUILayout.Height(50)))
                {
                    DragSwapElement.DragThreshold -= 1f;
                }
                GUILayout.EndHorizontal();
                GUILayout.EndArea();
            }
        }
#endif
        #endregion
        public void OnEnable()
        {
#if CHEAT_ENABLED
            CheatMenu.AddToggle("hoViewCollider", "Toggle colliders", KeyCode.C);
            CheatMenu.AddAction("hoSpeedAdd", "Speed up (x1.1)", KeyCode.UpArrow, () =>
            {
                Time.timeScale *= 1.1f;
            });
            CheatMenu.AddAction("hoSpeedDown", "Speed down (/1.1)", KeyCode.DownArrow, () =>
            {
                Time.timeScale /= 1.1f;
            });
            CheatMenu.AddLabel("hoCurrentSpeed", () => string.Format("Speed: {0:F2}", Time.timeScale));

            CheatMenu.AddToggle("SwapDragThreshold", "Toggle Drag Cheat", KeyCode.F9);
#endif
        }

        public void OnDisable()
        {
#if CHEAT_ENABLED
            CheatMenu.RemoveItem("hoViewCollider");
            CheatMenu.RemoveItem("hoSpeedAdd");
            CheatMenu.RemoveItem("hoSpeedDown");
            CheatMenu.RemoveItem("hoCurrentSpeed");
#endif
        }

        private void CalculateHOScreenArea()
        {
            if (HiddenObjectSceneController.UICamera == null) return;

            //We assume the HOScreenArea rect will always take all the screen width
            var top = HiddenObjectSceneController.UICamera.WorldToScreenPoint(mTopAreaLimit.position).y;
            var bottom = HiddenObjectSceneController.UICamera.WorldToScreenPoint(mBottomAreaLimit.position).y;

            HOScreenArea = new Rect(0, bottom, Screen.width, top - bottom);
        }

        #region On Object Find / Spawn
        private List<WordBoxCouple> mHiddenObjectsCouples = new List<WordBoxCouple>();
        private List<WordBoxCouple> mUsedLabels = new List<WordBoxCouple>();
        private Dictionary<HiddenObject, WordBoxCouple> mLabelAssociation = new Dictionary<HiddenObject, WordBoxCouple>();

        private void OnObjectCollected(HiddenObject collectedObject)
        {
            if (mLabelAssociation.ContainsKey(collectedObject))
            {
                var wbCouple = mLabelAssociation[collectedObject];

                wbCouple.ActiveLabel.gameObject.SetActive(true);
                wbCouple.InactiveLabel.gameObject.SetActive(false);
                wbCouple.ActiveLabel.PlayFlash();
                ShowOutlineOnWordBox(collectedObject, Color.white, false);
                MasterAudio.PlaySoundAndForget("HO_Object_Found");
            }
        }
        private void OnObjectCollectedDelayed(HiddenObject collectedObject)
        {
            if (mLabelAssociation.ContainsKey(collectedObject))
            {
                WordBoxCouple wbCouple = mLabelAssociation[collectedObject];

                wbCouple.Text = string.Empty;
                mLabelAssociation.Remove(collectedObject);
                wbCouple.HiddenObject = null;
                mUsedLabels.Remove(wbCouple);
                mHiddenObjectsCouples.Add(wbCouple);

                Presenter.SetFoundObject();
            }
        }

        private void OnNewObjectAvailable(HiddenObject newObject)
        {
            if (mHiddenObjectsCouples.Count > 0)
            {
                WordBoxCouple wbCouple = mHiddenObjectsCouples[0];

                mLabelAssociation.Add(newObject, wbCouple);
                newObject.ForceUpdateVisibility();
                wbCouple.HiddenObject = newObject;
                string wbLocalized = LocalizationManager.GetLocal(HiddenObjectSceneController.CurrentHOsName.Replace("_exotic", string.Empty) + "." + newObject.name);
                if (string.CompareOrdinal(wbLocalized, newObject.name) == 0)
                    //we try the standard HOs localized text key as the current hidden object was not found, it's language was not in HO or in non exotic HO
                    wbLocalized = LocalizationManager.GetLocal(wbLocalized);

                wbCouple.Text = wbLocalized;
                wbCouple.SetSprite(newObject.Sprite.sprite);
                mUsedLabels.Add(wbCouple);
                mHiddenObjectsCouples.Remove(wbCouple);

                wbCouple.ActiveLabel.GetComponent<UISpriteOutline>().enabled = false;
            }
        }
        #endregion
        #region helper
        public void PrepareHelper()
        {
            //Load helper image
            TaskData.Side taskSide = CaseFlowContext.Current.Side;
            Helper helper = HelperHolder.HelperData;
            bool isGeneric = helper.IsGeneric;
            bool isBlackHelper = isGeneric && taskSide == TaskData.Side.Black;
            bool isWhiteHelper = isGeneric && !(taskSide == TaskData.Side.Black);

            mBlackHelper.gameObject.SetActive(isBlackHelper);
            mWhiteHelper.gameObject.SetActive(isWhiteHelper);

            if (!isGeneric)
            {
                //Temporary render texture to cache the RawImage fetched over the internet
                ImageLoader imgLoader = new ImageLoader(helper.UserDetail.PictureCache);
                imgLoader.LoadAsync(helper.UserDetail.PictureUrl, new SimpleRawImageDownloadCallback(mHelperPicture, mDefaultHelper.gameObject));
                FetchHQImage(helper);
            }
        }

        private void FetchHQImage(Helper helper)
        {
        }

        public void UpdateHelper()
        {
            mCurrentStep = mHelperGUI.fillAmount;
            if (mCurrentStep == HelperStepZero)
            {
                mIsHelperLoading = true;
                mHelperPictureFlash.Play();
                Invoke("FlashHelperDelayed", OneStep);
            }
            mHelperNextStep = mHelperFillSteps[Mathf.Clamp(HelperHolder.HelperData.IndiceCount, 0, mHelperFillSteps.Length - 1)];
        }

        private void FlashHelperDelayed()
        {
            mHelperFlash.Play("Flash");
        }

        public void DeactivateHelper()
        {
            mIsHelperClickable = false;
        }

        public void ActivateHelper()
        {
            mIsHelperClickable = true;
        }

        public void ReloadHelperDelayed()
        {
            StartCoroutine(ReloadHelper());
        }

        private IEnumerator ReloadHelper()
        {
            yield return new WaitForSeconds(mDelayBeforeHelperReactivation + HelperStepAnimLength);
            if (mHelperNextStep == HelperStepZero)
            {
                mIsHelperReloading = true;
                mHelperNextStep = HelperStepOne;
                mCurrentStep = HelperStepZero;
            }
        }

        public void PlayHelperPositiveFeedback()
        {
            mHelperPositiveFeedback.Play();
        }

        public void ActivateHelperTacticalBooster(int indiceCount)
        {
            mHelperBoosterAnim.gameObject.GetComponent<PlayFX>().RegisterOnHelperBoosterActivationEnd(() => { SetHelperIndiceCount(indiceCount); });
            mHelperBoosterAnim.Play("HelperTacticalBoosterGUIAnim");
        }

        private void SetHelperIndiceCount(int count)
        {
            mIsHelperReloading = false;
            Presenter.SetHelperIndiceCount(count);
            PlayHelperPositiveFeedback();
        }


        public void PlayHelperNegativeFeedback()
        {
            MasterAudio.PlaySoundAndForget("Extract_Substance_Wrong");
            DeactivateHelper();
            mBeforeAnimHelperValue = mHelperGUI.fillAmount;
            mHelperNegativeFeedback.Play();
            mHelperGUI.GetComponent<Animation>().Play();
        }

        public void PlaySwapElementHelper(int count)
        {
            List<SwapElement> swapEls = new List<SwapElement>();

            foreach (var item in misplacedElement)
            {
                SwapElement swapEl = item.Value.GetComponent<SwapElement>();
                if (swapEl.mMisplaced)
                {
                    swapEls.Add(swapEl);
                }
            }
            for (int i = 0; i < count; i++)
            {
                if (swapEls.Count == 0) break;
                SwapElement el = swapEls[UnityEngine.Random.Range(0, swapEls.Count)];
                swapEls.Remove(el);
                StartSwapElementHelper(el);
            }
        }

        private void StartSwapElementHelper(SwapElement element)
        {
            GameObject el = Instantiate(mSwapElementHelper, Vector3.zero, Quaternion.identity) as GameObject;
            SwapElementHelper sE = el.GetComponent<SwapElementHelper>();

            el.transform.SetParent(mSwapElementHelperContainer.transform);
            el.transform.localPosition = element.transform.localPosition;

            el.SetActive(true);
            StartCoroutine(StartMoveHelper(0.5f, sE, element.MInitialPosition, element));
        }

        private IEnumerator StartMoveHelper(float delay, SwapElementHelper swapHelper, Vector3 moveTo, SwapElement swapEl)
        {
            yield return new WaitForSeconds(delay);
            swapEl.PlayFlashEffect();
            swapHelper.PlayHelper(moveTo, mSwapElementHelperContainer, OnEndSwapHelper);
        }

        private void OnEndSwapHelper(Vector3 pos)
        {
            foreach (var item in misplacedElement)
            {
                var el2 = item.Value;
                SwapElement swapEl = el2.GetComponent<SwapElement>();
                //for item not flash swapEl
                if (!swapEl.mMisplaced)
                {
                    continue;
                }

                if (pos == el2.transform.localPosition)
                {
                    swapEl.PlayFlashEffect();
                    break;
                }
            }
            ActivateHelper();
        }

        private void AnimHelperGUI()
        {
            float newFillAmount = 0f;
            float animLength = 0f;
            if (mIsHelperReloading)
            {
                animLength = HelperReloadAnimLength;
            }
            else if (mIsHelperLoading)
            {
                animLength = HelperLoadAnimLength;
            }
            else
            {
                animLength = HelperStepAnimLength;
            }

            if (mHelperGUI.fillAmount > mHelperNextStep)
            {
                var diff = mCurrentStep - mHelperNextStep;
                newFillAmount = mHelperGUI.fillAmount - (diff / animLength) * Time.deltaTime;
                newFillAmount = Mathf.Clamp(newFillAmount, mHelperNextStep, 1f);
            }
            else
            {
                var diff = mHelperNextStep - mCurrentStep;
                newFillAmount = mHelperGUI.fillAmount + (diff / animLength) * Time.deltaTime;
                newFillAmount = Mathf.Clamp(newFillAmount, HelperStepZero, mHelperNextStep);
            }
            mHelperGUI.fillAmount = newFillAmount;
        }
        #endregion
        #region Callback
        public void ResetObjectList()
        {
            mLabelAssociation.Clear();
            foreach (var item in mUsedLabels)
            {
                mHiddenObjectsCouples.Add(item);
            }

            mUsedLabels.Clear();
        }

        public void OnShuffleClick()
        {
            if (HiddenObjectSceneController.ObjectsBeingPickedUp == 0)
            {
                MasterAudio.PlaySoundAndForget("SHUFFLE_V2");
                Presenter.ShuffleObject();
            }
        }

        public void StartHO() //callback on button up event.
        {
            LockInputManager.DisableGUIInput();
            LockInputManager.DisableGameplayInput();
            HiddenObjectSceneController.StartIntroSequence();
        }

        public void OnHelperClicked()
        {
            if (mIsHelperClickable && !mHelperGUI.GetComponent<Animation>().isPlaying && !HiddenObjectSceneController.GameEnded)
            {
                Presenter.UseHelper();
            }
        }
        #endregion
        #region sound
        public void PlayMusic()
        {
            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 0.01f, OneStep);
            MasterAudio.PlaySoundAndForget("Ready_Go_Stinger");
            Invoke("DelayedSound", 0.5f);
        }
        public void DelayedSound()
        {
            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1f, 3);
            if (NavigationController.CurrentTaskData != null && NavigationController.CurrentTaskData.TaskSide == TaskData.Side.Black)
            {
                MasterAudio.StartPlaylist("Game_Black_Music");
            }
            else
            {
                MasterAudio.StartPlaylist("Game_White_Music");
            }
        }
        public void PlaySwapMusic()
        {
            MasterAudio.StopAllOfSound("Puzzle_Pieces_Move");
            MasterAudio.PlaySoundAndForget("Swap_Go_Stinger");
            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1f, 2f);
            if (NavigationController.CurrentTaskData.TaskSide == TaskData.Side.Black)
            {
                MasterAudio.StartPlaylist("Game_Black_Music");
            }
            else
            {
                MasterAudio.StartPlaylist("Game_White_Music");
            }
        }
        #endregion

        public void StartDisplayWorldListAnimation()
        {
            mDisplayWorldList.Play();
        }


        public HiddenObject GetAssociatedHiddenObject(HoWordBox label) // used in showArrows to remove the arrow when finding this ho
        {
            foreach (var item in mLabelAssociation.Keys)
            {
                if (mLabelAssociation[item].ActiveLabel == label)
                {
                    return item;
                }
            }
            return null;
        }

        public void SetTimeLabel(float second, bool asSeconds = false, bool forceUpdate = false, int redTextUpperLimit = 0)
        {
            int intSecond = Mathf.RoundToInt(second);
            if ((FTUEUtils.IsFtueCompleted && mPreviousTime != intSecond) || forceUpdate)
            {
                if (redTextUpperLimit > 0 && redTextUpperLimit >= intSecond)
                {
                    // We play this anim once
                    if(!mTimeAnimation.IsPlaying(TimeoutAnimationName))
                    {
                        mTimeText.color = Color.red;
                        MasterAudio.PlaySound("Times_Up_Loop");
                        mTimeAnimation.Play(TimeoutAnimationName);
                    }
                }
                // Below the red text upper limit and the time label is red -> revert to white
                else if (mTimeText.color != Color.white)
                {
                    mTimeText.color = Color.white;
                    if(mTimeAnimation.IsPlaying(TimeoutAnimationName))
                    {
                        mTimeAnimation.gameObject.GetComponent<UIFX.UISpriteOutline>().m_Radius = 0f;
                        mTimeAnimation.Stop(TimeoutAnimationName);
                    }
                }
                mPreviousTime = intSecond;
                if (!asSeconds)
                {
                    var minutes = Mathf.Floor(intSecond / 60).ToString("00");
                    var seconds = (intSecond % 60).ToString("00");
                    mTimeText.text = string.Format("{0}:{1}", minutes, seconds);
                }
                else
                {
                    mTimeText.text = intSecond.ToString();
                }
            }
        }

        public void AddTime(int seconds, System.Action onAnimEnd)
        {
            mStartTimerOverride = true;
            mTacticalClockAnimation.Play();
            HiddenObjectSceneController.PlayBlurAnim(false);

            if(seconds > 0)
            {
                StartCoroutine(AddTimeSecondBySecond(seconds, onAnimEnd));
            }
            else
            {
                StartCoroutine(RemoveTimeSecondBySecond(seconds, onAnimEnd));
            }
        }

        private IEnumerator AddTimeSecondBySecond(float seconds, System.Action onAnimEnd)
        {
            HiddenObjectSceneController.PauseTimer();

            var currentTime = Presenter.CurrentTime;
            seconds = Mathf.Min(Presenter.TimeAttackTimeCap - currentTime, seconds);
            var stepLength = 1f / seconds;
            while(seconds > 0)
            {
                yield return new WaitForSeconds(stepLength);
                --seconds;
                SetTimeLabel(Mathf.Min(++currentTime, Presenter.TimeAttackTimeCap), true, false, 10);
            }

            Presenter.CurrentTime = currentTime;
            ResumeAfterTimeBooster(onAnimEnd);
        }

        private IEnumerator RemoveTimeSecondBySecond(float seconds, System.Action onAnimEnd)
        {
            HiddenObjectSceneController.PauseTimer();

            float currentTime = Presenter.CurrentTime;
            seconds = Mathf.Max(-currentTime, seconds);
            if(seconds > -1)
                seconds = -1;
            var stepLength = 1f / -seconds;
            while(seconds < 0)
            {
                yield return new WaitForSeconds(stepLength);
                ++seconds;
                currentTime = Mathf.Max(0f, currentTime - 1);
                SetTimeLabel(currentTime);
            }

            Presenter.CurrentTime = currentTime;
            ResumeAfterTimeBooster(onAnimEnd);
        }

        private void ResumeAfterTimeBooster(System.Action onAnimEnd)
        {
            HiddenObjectSceneController.ResumeTimer();
            HiddenObjectSceneController.PlayBlurAnim(true);
            mStartTimerOverride = false;

            if(onAnimEnd != null)
            {
                onAnimEnd();
            }
        }

        public void SwapMultiplierBar(bool toBoostedState)
        {
            if (toBoostedState)
            {
                Presenter.BoostProgress();
                mBarSwapper.SwapToBoosted(out mProgressBar, out mMultiplicatorIconList);
            }
            else
            {
                mBarSwapper.SwapToNormal(out mProgressBar, out mMultiplicatorIconList);
            }
            mPrevProgress = -1;
            mPrevStep = -1;
            SetMultiplier(Presenter.GetMultiplierProgress());
        }

        public void ActivateMultiplierBoosterWarning(bool active)
        {
            if(active)
            {
                mBarSwapper.PlayBoostedBarPulse();
            }
            else
            {
                mBarSwapper.StopBoostedBarPulse();
            }
        }

        #region score
        public void SetMultiplier(float progress)
        {
            SetCurrentStep(progress);
            float newProgress = (float)Math.Round(progress, 3);

            if (newProgress != mPrevProgress)
            {
                mProgressBar.sizeDelta = new Vector2(progress * (ProgressBarMaxSize - MultiplierOffset) + MultiplierOffset, mProgressBar.sizeDelta.y);
                mPrevProgress = newProgress;
            }


        }

        public void SetCurrentStep(float progress)
        {
            int progressStep = (int)Math.Ceiling(progress / OneStep);
            if (progressStep != mPrevStep)
            {
                for (int i = 0; i < mMultiplicatorIconList.Count; i++)
                {
                    if (i < progressStep - 1)
                    {
                        mMultiplicatorIconList[i].Activate();
                    }
                    else if (i == progressStep - 1)
                    {
                        mMultiplicatorIconList[i].Shine();
                    }
                    else
                    {
                        mMultiplicatorIconList[i].Desactivate();
                    }
                }
                mPrevStep = progressStep;
            }
        }

        public void SetScore(int currentScore)
        {
            mScoreLabel.text = currentScore.ToStringWithThousandsSeparator();
        }

        private Vector3 AdjustToZoomAndBoundaries(Vector3 point)
        {
            Camera HOCamera = HiddenObjectSceneController.HOCamera;
            var adjustedPoint = (Camera.main.orthographicSize / HOCamera.orthographicSize) * (point - HOCamera.transform.position);

            var xVal = Mathf.Clamp(adjustedPoint.x, mLeftBoundaries, mRightBoundaries);
            var yVal = Mathf.Clamp(adjustedPoint.y, mBottomBoundary, mTopBoundary);
            var zVal = -HorizontalBoundariesOffset;
            
            return new Vector3(xVal, yVal, zVal);
        }

        public void ShowFloatingScoreLabel(int addedScore, int currentMultiplier, Vector3 pos)
        {
            if (Presenter.IsMultiplierBoosterActive())
            {
                currentMultiplier += 3;
            }


            var go = GameObjectPool.Get(FloatingScorePool);
            go.transform.SetParent(this.transform, false);
            go.transform.SetAsLastSibling();//make sure it's on top
            // Must go before init: uses the local position
            pos = AdjustToZoomAndBoundaries(pos);
            // A little vertical offset
            pos.y += FloatingTextVerticalOffset;
            go.transform.localScale = Vector3.one;
            go.GetComponent<FloatingText>().Init(pos, currentMultiplier, addedScore.ToStringWithThousandsSeparator(), () => { GameObjectPool.Free(go); });
        }
        #endregion
        #region update gui
        public void SetFoundObject(int found, int total, bool loop = false)
        {
            if (mFoundObject != null)
            {
                mFoundObject.text = string.Format("{0}/{1}", found, total);
                if (total - found > mHoWordBoxCount || loop == true)
                {
                    mShuffleButton.interactable = true;
                }
                else
                {
                    mShuffleButton.interactable = false;
                }
            }
        }

        public Vector3 GetHelperPosition()
        {
            if (mHelperGUI == null) return Vector3.zero;
            return mHelperPicture.GetComponent<RectTransform>().position;
        }

        public int GetHelperHintLeft()
        {
            return Presenter.GetHelperHintLeft();
        }

        public Vector3 GetHoWordLabelPosition(HiddenObject ho)
        {
            return mLabelAssociation[ho].ActiveLabel.gameObject.transform.position;
        }

        public Vector3 GetScorePosition()
        {
            if (mScoreLabel == null) return Vector3.zero;
            return mScoreLabel.GetComponent<RectTransform>().position;
        }

        public Vector3 GetTimePosition()
        {
            if (mTimeText == null) return Vector3.zero;
            return mTimeText.GetComponent<RectTransform>().position;
        }
        #endregion

        #region Results Panel functionality
        public void OnShareClicked()
        {
        }

        public void OnIgnoreClicked()
        {
        }

        public void HideTopGUI()
        {
            RectTransform topGuiRectTransform = mTopGUI.GetComponent<RectTransform>();
            DOTween.To(() => topGuiRectTransform.anchoredPosition, x => topGuiRectTransform.anchoredPosition = x, new Vector2(topGuiRectTransform.anchoredPosition.x, 60f), 0.5f).SetEase(Ease.OutQuad);
        }

        public void ChangeBottomGUI()
        {
            DOTween.To(() => mObjectsFoundPosition.anchoredPosition, x => mObjectsFoundPosition.anchoredPosition = x, new Vector2(-600f, mObjectsFoundPosition.anchoredPosition.y), 0.5f);
            DOTween.To(() => mHelperContourScale.localScale, x => mHelperContourScale.localScale = mHelperScale.localScale = x, new Vector3(1.9f, 1.9f, 1f), 0.5f);
            foreach (var item in mUsedLabels)
            {
                item.InactiveLabel.gameObject.SetActive(false);
                item.ActiveLabel.gameObject.SetActive(false);
            }
        }

        public void ShowBottomButtons()
        {
            TaldavexSingleton.Context.Logger.Silly("Show Ignore and Share buttons.");
        }
        #endregion
        #region SwapInactiveTimer
        private void RessetSwapInactiveTimer()
        {
            HiddenObjectSceneController.ResetSwapElementsInactiveTimer();
        }

        public void OnEndSwapInactiveTimer()
        {
            StartCoroutine(PlaySwapElementsInactiveEffect());
        }

        private IEnumerator PlaySwapElementsInactiveEffect()
        {
            for (int i = 0; i < mElementsForSwap.Count; i++)
            {
                GameObject swapElement = mElementsForSwap[i];
                SwapElement swapEl = swapElement.GetComponent<SwapElement>();
                if (swapEl.mMisplaced)
                {
                    swapEl.PlayFlashEffect();
                }
                else
                {
                    continue;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
        #endregion
        #region Tutorial
        public void ShowPreviewTutorial()
        {
            mPreviewTutorial.gameObject.SetActive(true);
        }

        public void HidePreviewTutorial()
        {
            mPreviewTutorial.gameObject.SetActive(false);
        }
        #endregion
        #region Pulsating Outline
        public HoWordBox ShowOutlineOnWordBox(HiddenObject hiddenObject, bool animated = true)
        {
            if (mLabelAssociation.ContainsKey(hiddenObject))
            {
                var wbOutline = mLabelAssociation[hiddenObject].ActiveLabel.GetComponent<UISpriteOutline>();
                wbOutline.enabled = true;

                if (animated)
                {
                    StartCoroutine(DelayedPulseOutlineOnWordBox(hiddenObject));
                }
                else
                {
                    wbOutline.m_Radius = 3f;
                }

                return mLabelAssociation[hiddenObject].ActiveLabel;
            }

            return null;
        }

        public HoWordBox ShowOutlineOnWordBox(HiddenObject hiddenObject, Color color, bool animated = true)
        {
            if (mLabelAssociation.ContainsKey(hiddenObject))
            {
                UISpriteOutline srpiteOutline = mLabelAssociation[hiddenObject].ActiveLabel.GetComponent<UISpriteOutline>();
                srpiteOutline.m_Color = color;
            }

            return ShowOutlineOnWordBox(hiddenObject, animated);
        }

        private IEnumerator DelayedPulseOutlineOnWordBox(HiddenObject hiddenObject)
        {
            Animation animation = mBottomGUI.GetComponent<Animation>();
            while (animation.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }

            mLabelAssociation[hiddenObject].ActiveLabel.GetComponent<Animation>().Play(ShowOutlineOnWordBoxAnimation);
        }

        public void HideOutlineOnWordBox(HiddenObject hiddenObject)
        {
            if (mLabelAssociation.ContainsKey(hiddenObject))
            {
                var wbOutline = mLabelAssociation[hiddenObject].ActiveLabel.GetComponent<UISpriteOutline>();
                wbOutline.enabled = false;
            }
        }
        private void SetTimeLabelAsInfinite()
        {
            mTimeText.text = "∞";
            mTimeText.resizeTextMaxSize = InfiniteSymbolSize;
            mTimeText.resizeTextMinSize = InfiniteSymbolSize;
        }
        #endregion
        #region TacticalBooster
        public UnityEngine.UI.Button GetTacticalBoosterButton(int index)
        {
            return mTacticalBoosterView.GetTacticalBoosterButton(index);
        }
        
        public string GetTacticalBoosterIconName(int index)
        {
            return mTacticalBoosterView.GetTacticalBoosterIconName(index);
        }

        public void ActivateTacticalBoosterInactivityFeedback(bool active)
        {
            if (mTacticalBoosterView != null)
            {
                mTacticalBoosterView.ActivateInactivityFeedback(active);
            }
        }
        #endregion

        #region Helper Cache Booster
        public void ActivateDoubleHintBooster()
        {
            if (mBoosterDoubleHintContainerHelper != null)
            {
                if (!BoosterData.isEnabled(BoosterType.DoubleHint))
                {
                    //Reorder for XtraHint
                    mHelperFlash.transform.SetParent(mBottomGUI.transform);
                    mHelperFlash.transform.SetSiblingIndex(mBoosterDoubleHintContainerHelper.transform.GetSiblingIndex() + 1);
                    mBoosterDoubleHintContainerHelper.SetActive(false);
                    mHelperHintLabel.SetActive(true);
                    mHelperHintOverlay.SetActive(false);
                }
                else
                {
                    mHelperHintLabel.SetActive(false);
                    mHelperHintOverlay.SetActive(true);
                    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ST_BT_DoubleHint", 1, 1f, 0.3f, null);
                    mBoosterDoubleHintContainerHelper.GetComponent<Animation>().PlayQueued("DoubleHintBoosterGUIAnim", QueueMode.PlayNow);
                    mBoosterDoubleHintContainerHelper.GetComponent<Animation>().PlayQueued("DoubleHintBoosterLoop", QueueMode.CompleteOthers);
                }
            }
        }
        #endregion
        #region TacticalBoosterAlert
        public void RegisterOnIndiceCountChange(System.Action<int> onIndiceCountChange)
        {
            IndiceCountChangedEvent += onIndiceCountChange;
        }

        public void UnregisterOnIndiceCountChange(System.Action<int> onIndiceCountChange)
        {
            IndiceCountChangedEvent -= onIndiceCountChange;
        }

        public void StartHelperPulsingOutline()
        {
            mHelperBackground.GetComponent<UIFX.UISpriteOutline>().enabled = true;
            mHelperBackground.GetComponent<Animation>().Play(ShowOutlineOnWordBoxAnimation);
        }

        public void StopHelperPulsingOutline()
        {
            mHelperBackground.GetComponent<UIFX.UISpriteOutline>().enabled = false;
            mHelperBackground.GetComponent<Animation>()[ShowOutlineOnWordBoxAnimation].wrapMode = WrapMode.Once; 
        }
        #endregion
        #region BulletTimeEffect
        public void PlayFullScreenFlash(Vector2 position)
        {
            mFullScreenFlash.gameObject.GetComponent<RectTransform>().anchoredPosition = position;
            mFullScreenFlash.Play();
        }

        #endregion
        #region BoosterXtra
        public void PlayHelperRewardAnim()
        {
            mHelperFlash.Play(HelperRewardAnim);
        }
        #endregion
        private void OnIndiceCountChanged(int val)
        {
            mIndiceCountChangedEvent(val);
        }

        private System.Action<int> mIndiceCountChangedEvent = delegate { };
        public event System.Action<int> IndiceCountChangedEvent
        {
            add { mIndiceCountChangedEvent += value; }
            remove { mIndiceCountChangedEvent -= value; }
        }

        public bool UIContains(Vector2 screenPoint)
        {
            Vector3 worldPos = HiddenObjectSceneController.UICamera.ScreenToWorldPoint(screenPoint);
            foreach (var collider in mUIColliders)
            {
                if (collider.OverlapPoint(worldPos)) return true;
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (mHiddenObjectsLabel != null)
                {
                    mHiddenObjectsLabel.Clear();
                    mHiddenObjectsLabel = null;
                }

                if (mHiddenObjectsCouples != null)
                {
                    mHiddenObjectsCouples.Clear();
                    mHiddenObjectsCouples = null;
                }

                if (mUsedLabels != null)
                {
                    mUsedLabels.Clear();
                    mUsedLabels = null;
                }

                if (mLabelAssociation != null)
                {
                    mLabelAssociation.Clear();
                    mLabelAssociation = null;
                }

                if (mElements != null){
                    foreach (var element in mElements.Values)
                    {
                        Destroy(element);
                    }
                    mElements.Clear();
                    mElements = null;
                }

                if (mElementsForSwap != null)
                {
                    mElementsForSwap.Clear();
                    mElementsForSwap = null;
                }

                if (misplacedElement != null)
                {
                    misplacedElement.Clear();
                    misplacedElement = null;
                }

                if (Presenter != null)
                {
                    Presenter.UnregisterOnIndiceCountChange(OnIndiceCountChanged);
                }

                mIndiceCountChangedEvent = null;
                mOnSwapViewInitializationCompleted = null;
                mOnSwapElementFound = null;
                mSelectedSwapElement = null;
                mSelectedSwapDragElement = null;
                mCurrentActiveTarget = null;
                mTacticalBoosterView = null;

                mDisposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
