/*
 * Manages the state and lifecycle of a screen's canvas. OpenGui records the depth, enables the
 * canvas, runs PreOpen and enters Opening. CloseGui enters Closing. Each then waits one frame in
 * EndTransition before OnOpenCompleted or OnCloseCompleted sets the final state and raises its
 * event. Input is switched through the GraphicRaycaster when one is present.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    /// <summary>
    /// Base of every GUI screen, a canvas of its own. GUIManager opens it at a depth; opening and
    /// closing each end on the next frame, and the end of closing hands the view back to
    /// GUIManager and destroys it. Destroying the view disposes its presenter.
    /// </summary>
    [RequireComponent(typeof(RectTransform), typeof(Canvas))]
    public abstract class GUIBaseView : MonoBehaviour, IGUIView, IDisposable
    {
        /// <summary>
        /// These are the state strings that CurrentState reports, and a new view starts as Closed.
        /// </summary>
        private const string OpeningState = "Opening";
        private const string OpenedState = "Opened";
        private const string ClosingState = "Closing";
        private const string ClosedState = "Closed";

        /// <summary>
        /// This is set by SetPresenter and may be null, which Dispose checks for.
        /// </summary>
        protected IGUIPresenter mPresenter;
        protected bool mIsActive = true;

        /// <summary>
        /// Persistent views stay open when GUIManager cleans the scene.
        /// </summary>
        [SerializeField]
        private bool mIsPersistent;

        private string mState = ClosedState;

        public event Action OnOpenComplete;
        public event Action OnCloseComplete;

        public virtual bool IsRoot { get { return false; } }

        public virtual bool IsSubUI { get { return false; } }

        public virtual string SortingLayerName { get { return "Default"; } }

        public bool IsModal { get; set; }

        public bool IsPersistent { get { return mIsPersistent; } }

        public int Depth { get; private set; }

        public int OriginalLayer { get; set; }

        public bool IsDockedWithAppearAnimation { get; set; }

        public bool IsPreloaded { get; set; }

        public bool SetSortingOrder { get; set; }

        public bool IsInputActive { get; private set; }

        /// <summary>
        /// An inactive view is not drawn: its canvas is off.
        /// </summary>
        internal virtual bool IsActive
        {
            get { return mIsActive; }
            set
            {
                mIsActive = value;
                // Turning the canvas off hides the view, but the object and its coroutines keep
                // running.
                GetComponent<Canvas>().enabled = value;
            }
        }

        public virtual void Awake()
        {
            IsInputActive = true;
            // Camera.main is read here, at Awake. A camera that becomes main later is picked up
            // only if SetGUICamera is called again.
            SetGUICamera();
        }

        public virtual void OnDestroy()
        {
            // Dispose runs before CleanView, so the presenter is already disposed when GUIManager
            // cleans the view.
            Dispose();
            GUIManager.CleanView(this);
        }

        public virtual void SetPresenter(IGUIPresenter presenter)
        {
            mPresenter = presenter;
        }

        public void SetGUICamera()
        {
            GetComponent<Canvas>().worldCamera = Camera.main;
        }

        public string CurrentState()
        {
            return mState;
        }

        public void OpenGui(int depth)
        {
            Depth = depth;
            // The canvas is re-enabled here, so a view hidden earlier through IsActive becomes
            // visible when it opens.
            IsActive = true;
            PreOpen();
            mState = OpeningState;
            // OnOpenCompleted runs on a later frame, so handlers added to OnOpenComplete right
            // after OpenGui returns are still called.
            StartCoroutine(EndTransition(OnOpenCompleted));
        }

        public virtual void PreOpen()
        {
        }

        public virtual void OnOpenCompleted()
        {
            mState = OpenedState;

            if (OnOpenComplete != null)
            {
                OnOpenComplete();
            }
        }

        public void CloseGui()
        {
            mState = ClosingState;
            StartCoroutine(EndTransition(OnCloseCompleted));
        }

        public virtual void OnCloseCompleted()
        {
            mState = ClosedState;
            // GUIManager is told before the close event fires. Destroy takes effect only at the
            // end of the frame, after both.
            GUIManager.CloseCompleted(this);

            if (OnCloseComplete != null)
            {
                OnCloseComplete();
            }

            Destroy(gameObject);
        }

        private IEnumerator EndTransition(Action onEnd)
        {
            // Waiting one frame lets the caller finish the current frame before the transition
            // completes.
            yield return null;
            onEnd();
        }

        public virtual void DisableInput()
        {
            IsInputActive = false;
            SetRaycasterEnabled(false);
        }

        public virtual void EnableInput()
        {
            IsInputActive = true;
            SetRaycasterEnabled(true);
        }

        private void SetRaycasterEnabled(bool enabled)
        {
            GraphicRaycaster raycaster = GetComponent<GraphicRaycaster>();

            // Views without a GraphicRaycaster still have IsInputActive updated; only the
            // raycaster toggle is skipped.
            if (raycaster != null)
            {
                raycaster.enabled = enabled;
            }
        }

        public void ChangeSortingValues(string sortingLayerName, int sortingOrder)
        {
            Canvas canvas = GetComponent<Canvas>();
            canvas.sortingLayerName = sortingLayerName;
            canvas.sortingOrder = sortingOrder;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Overrides should call this base version so that the presenter is still disposed. The
        /// flag is not read here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (mPresenter != null)
            {
                mPresenter.Dispose();
            }
        }
    }
}
