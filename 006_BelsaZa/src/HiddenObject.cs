/*
 * A clickable object in a hidden-object scene, split into a Model holding availability, visibility
 * and hint state, a Presenter that routes clicks, and a View that receives input and per-frame
 * updates. Each frame Update passes from View to Presenter to Model, which rechecks visibility
 * against the play area and raises VisibilityChangedEvent only when it changes. A click goes to
 * the Presenter: if the object is available it is collected, which raises CollectedEvent and
 * notifies the owning scene controller; if not, a miss click is reported. The public events store
 * their handlers on the Model, which Awake creates.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(PolygonCollider2D))]
[ExecuteInEditMode]
public class HiddenObject : MonoBehaviour, IComparable, ParallaxElement {
    public const string ExoticSuffix = "_exotic";

    /// <summary>
    /// Pool number of this object; subclasses may override Pool, as ClueObject pins it to -1.
    /// </summary>
    [SerializeField]
    protected int mPool;
    public bool IsDirty = false;

    // references
    public HiddenObjectPool mCurrentPoolObject;
    public HiddenObjectSceneController mOwner;

    private string mLocalizedName;

    #region MVP
    private Model mModel;
    private Presenter mPresenter;
    private View mView;

    /// <summary>
    /// Handlers are stored on mModel, so subscribing before Awake has run throws a
    /// NullReferenceException.
    /// </summary>
    public event Action<HiddenObject, bool> VisibilityChangedEvent {
        add {
            mModel.mVisibilityChangedEvent += value;
        }
        remove {
            mModel.mVisibilityChangedEvent -= value;
        }
    }

    public event Action<HiddenObject> CollectedEvent {
        add {
            mModel.mCollectedEvent += value;
        }
        remove {
            mModel.mCollectedEvent -= value;
        }
    }

    public event Action<HiddenObject, bool> HintTargetChangedEvent {
        add {
            mModel.mHintTargetChangedEvent += value;
        }
        remove {
            mModel.mHintTargetChangedEvent -= value;
        }
    }

    public event Action<bool> StartTutorialContourEvent
    {
        add
        {
            mModel.mStartTutorialContour += value;
        }
        remove
        {
            mModel.mStartTutorialContour -= value;
        }
    }

    /// <summary>
    /// Raised when HintTarget changes, while HintTargetChangedEvent is raised by OnHintReachTarget.
    /// </summary>
    public event Action<HiddenObject, bool> StarthintEvent{
        add{mModel.mStarthintEvent += value;}
        remove{mModel.mStarthintEvent -= value;}
    }



    #endregion
    virtual protected Color DebugColor { get { return Color.red; } }

    virtual public int Pool { 
        get { 
            return mPool;
        } 
        set { 
            mPool = value;
        }
    }

    [SerializeField]
    private int layerIndex = -1;
    public int LayerIndex
    {
        get { return layerIndex; }
        set { layerIndex = value; }
    }

    public bool HasFeedback { get; set; }

    /// <summary>
    /// Looked up on every access, not cached.
    /// </summary>
    public SpriteRenderer Sprite { get { return gameObject.GetComponent<Renderer>() as SpriteRenderer; } }
    public RectTransform RectTransform { get { return gameObject.transform as RectTransform; } }

    public string LocalizedName {
        get {
            // Built once and cached. The key is the current scene name without the _exotic suffix,
            // a dot, then the object name, e.g. Library_exotic and Key give Library.Key; an empty
            // result is looked up again next time.
            if (string.IsNullOrEmpty(mLocalizedName)) {
                mLocalizedName = LocalizationManager.GetLocal(HiddenObjectSceneController.CurrentHOsName.Replace(ExoticSuffix, string.Empty) + "." + name);
            }

            return mLocalizedName;
        }
    }    

    public bool IsAvailable {
        get {
            return mModel.IsAvailable;
        }
        set {
            mModel.IsAvailable = value;
        }
    }

    public bool Visible {
        get {
            return mModel.Visible;
        }
    }

    public bool HintTarget {
        get {
            return mModel.HintTarget;
        }
        set {
            mModel.HintTarget = value;
        }
    }

    public bool TutorialTarget
    {
        get
        {
            return mModel.TutorialTarget;
        }
        set
        {
            mModel.TutorialTarget = value;
        }
    }

    
    /// <summary>
    /// Wires the three MVP parts to one another; Presenter.View's setter subscribes to the View's
    /// click event, so clicks reach the Presenter from here on. Model's constructor marks the
    /// object unavailable, which disables its collider until IsAvailable is set.
    /// </summary>
    virtual public void Awake() {
        mModel = new Model(this);
        mPresenter = new Presenter();
        mView = new View(this);

        mModel.Presenter = mPresenter;
        mView.Presenter = mPresenter;
        mPresenter.Model = mModel;
        mPresenter.View = mView;

        GetComponent<PolygonCollider2D>().isTrigger = true;

    }

    /// <summary>
    /// Start runs after every Awake; Setup instantiates the scene's manipulation prefab, if one is
    /// set, as a child of this object.
    /// </summary>
    public void Start() {
        mModel.Setup();
    }
    
    /// <summary>
    /// Because of ExecuteInEditMode this also runs in the editor; the null check covers frames
    /// before Awake has created the View.
    /// </summary>
    public void Update() {
        if (mView != null) {
            mView.Update();
        }
    }

    public void OnHintReachTarget(bool val)
    {
        mModel.mHintTargetChangedEvent(this, val);
    }

    /// <summary>
    /// Subclasses such as ClueObject replace this to handle clicks differently.
    /// </summary>
    virtual public void OnClick() {                       
        mView.OnClick();
    }

    protected void CollectObject() {
        mModel.CollectObject();
    }

    /// <summary>
    /// Orders objects alphabetically by localized name using string.Compare, which is
    /// culture-sensitive.
    /// </summary>
    public int CompareTo(object obj) {
        HiddenObject ho = obj as HiddenObject;
        return string.Compare(LocalizedName, ho.LocalizedName);
    }

    /// <summary>
    /// Passes forceUpdate through to ColliderInPlayArea, unlike the per-frame path.
    /// </summary>
    public void ForceUpdateVisibility() {
        mModel.UpdateVisibility(true);
    }

    #region MVP
    private class Model {
        // state
        public Model(HiddenObject ho) {
            HO = ho;
            IsAvailable = false;
        }

        public Presenter Presenter { private get; set; }
        // reference
        private HiddenObject HO { get; set; }

        private bool mIsAvailable;
        internal bool IsAvailable {
            get {
                return mIsAvailable;
            }
            set {
                // Availability also enables or disables the Collider2D, so an unavailable object
                // takes no hits on its collider.
                mIsAvailable = value;
                if (HO != null && HO.GetComponent<Collider2D>() != null)
                    HO.GetComponent<Collider2D>().enabled = value;
            }
        }

        private bool mVisible = true;
        internal bool Visible {
            get {
                return mVisible;
            }
            set {
                // Setting the same value returns early, so listeners hear only real changes;
                // HintTarget and TutorialTarget follow the same rule.
                if (Visible == value)
                    return;

                mVisible = value;
                mVisibilityChangedEvent(HO, Visible);
            }
        }

        private bool mHintTarget;
        internal bool HintTarget {
            get {
                return mHintTarget;
            }
            set {
                if (HintTarget == value)
                    return;

                mHintTarget = value;
                mStarthintEvent(HO, HintTarget);
            }
        }

        private bool mTutorialTarget;
        internal bool TutorialTarget
        {
            get
            {
                return mTutorialTarget;
            }
            set
            {
                if(TutorialTarget == value)
                    return;

                mTutorialTarget = value;
                mStartTutorialContour(value);
            }
        }
        


        #region Events
        internal Action<HiddenObject, bool> mVisibilityChangedEvent = (a, b) => { };
        internal Action<HiddenObject> mCollectedEvent = a => { };
        internal Action<HiddenObject, bool> mHintTargetChangedEvent = (a, b) => { };
        internal Action<HiddenObject, bool> mStarthintEvent = (a, b) => { };
        internal Action<bool> mStartTutorialContour = a => { };

        public void OnHintReachTarget()
        {
            mHintTargetChangedEvent(HO, HintTarget);
        }
        #endregion
        internal void Setup() {
            GameObject go = HiddenObjectSceneController.HiddenObjectManipulation;
            if (go != null) {
                GameObject a = UnityEngine.Object.Instantiate(go) as GameObject;
                a.transform.parent = HO.transform;
            }
        }

        /// <summary>
        /// The collected event fires before the owner is notified, so listeners run before the
        /// scene controller handles the collection.
        /// </summary>
        internal void CollectObject() {
            mCollectedEvent(HO);
            HO.mOwner.NotifyObjectCollected(HO);
        }

        internal void MissClick() {
            HiddenObjectSceneController.OnMissClick();
        }

        internal void UpdateVisibility(bool forceUpdate = false) {
            // With no HO camera every object counts as visible; otherwise it is visible when its
            // collider lies in the play area.
            Visible = HiddenObjectSceneController.HOCamera == null || HiddenObjectSceneController.ColliderInPlayArea(HO.GetComponent<Collider2D>(), forceUpdate);
        }
    }

    private class Presenter {
        // state
        private View mView;

        // constructor
        public Presenter() {
        }

        // reference
        internal Model Model { private get; set; }

        internal View View {
            private get {
                return mView;
            }
            set {
                mView = value;
                mView.ObjectClickedEvent += OnObjectClicked;
            }
        }

        /// <summary>
        /// Clicks that reach an unavailable object through View.OnClick count as a miss click.
        /// </summary>
        private void OnObjectClicked() {
            if (Model.IsAvailable) {
                Model.CollectObject();
            } else {
                Model.MissClick();
            }
        }

        // update protocol
        internal void UpdateVisibility() {
            Model.UpdateVisibility();
        }
    }

    private class View {
        internal event Action ObjectClickedEvent {
            add {
                mObjectClickedEvent += value;
            }
            remove {
                mObjectClickedEvent -= value;
            }
        }

        // reference
        internal Presenter Presenter { private get; set; }
        public HiddenObject HO { get; private set; }

        // callback
        private Action mObjectClickedEvent = () => { };

        // constructor
        internal View(HiddenObject ho) {
            HO = ho;
        }

        internal void Update() {
            UpdateVisibility();
        }

        internal void OnClick() {
            mObjectClickedEvent();
        }

        // update protocol
        private void UpdateVisibility() {
            Presenter.UpdateVisibility();
        }

        /// <summary>
        /// Conditional: calls to this are compiled out unless CHEAT_ENABLED is defined.
        /// </summary>
        [System.Diagnostics.Conditional("CHEAT_ENABLED")]
        private void CheatDrawCollider() {
            if (CheatMenu.ToggleVal("hoViewCollider")) {
                LineRendererHelper.DrawPolygonCollider(HO.GetComponent<PolygonCollider2D>(), HO.DebugColor);
            }
        }
    }
    #endregion
}
