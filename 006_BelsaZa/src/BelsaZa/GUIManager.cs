/*
 * Loads GUI views by type, wires each one to a presenter and model, and keeps them on a stack
 * whose order sets canvas sorting and z depth. ShowUI fills a ShowDescription, CreateView
 * instantiates the prefab named after the view type, and ShowUIImpl attaches the presenter named
 * by the type's GUIAttribute, then either parks the view as preloaded or passes it to RegisterUI.
 * Modal, sub and root views are activated at once; other views wait in a queue, and Update shows
 * them one at a time whenever no non-root, non-tutorial view is on the stack. CloseCompleted takes
 * a view off the stack, switches back on any views it hid and runs its stored close action.
 */
namespace BelsaZa
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using Taldavex.Promise;
    using CoreEngine;
    using DarkTonic.MasterAudio;
    using CoreEngine.UI;

    /// <summary>
    /// Core GUI manager for loading, closing and depth ordering.
    /// </summary>
    public class GUIManager : PersistentRAIISingleton<GUIManager>
    {
        // Canvas Override flags
        [Flags]
        public enum CanvasOverride
        {
            None = 0,
            SortingOrder = 1 << 0,
            /// <summary>
            /// OverrideSortingOrder contains the SortingOrder bit, so a SortingOrder test also
            /// matches it: AdjustDepth then sets overrideSorting and writes sortingOrder, while
            /// plain SortingOrder only writes sortingOrder. ZeroDepth pins z to 0.
            /// </summary>
            OverrideSortingOrder = SortingOrder | (1 << 1),
            ZeroDepth = 1 << 2,
        }

        /// <summary>
        /// Options for one show request. SetupShowModal appends OnClosePopup to onClose, so each
        /// modal show that reuses the same description appends it again.
        /// </summary>
        public class ShowDescription
        {
            public Type viewType;
            public IGUIModel model;
            public Action onClose = () => { };
            public bool showModal;
            /// <summary>
            /// With this default, the canvas overrides sorting and gets a sortingOrder taken from
            /// the view's stack position.
            /// </summary>
            public CanvasOverride canvasOverride = CanvasOverride.OverrideSortingOrder;
            /// <summary>
            /// When set, the view is stretched to fill this container; a non-modal view is also put
            /// on the "Invisible" layer until ActivateUI restores its layer.
            /// </summary>
            public GameObject parentContainer;
            public Vector2 anchor = Vector2.zero;
            /// <summary>
            /// When true, InputBlockerMask is raised by one for the whole load and lowered again
            /// once the promise settles.
            /// </summary>
            public bool enableInputBlockerMask = true;
            /// <summary>
            /// When true, the view is built but kept inactive in mPreloadedUI, and its modal setup
            /// and registration wait for ShowPreloadedUI.
            /// </summary>
            public bool preloadUI;
        }

        /// <summary>
        /// Invoked on every set of HasOpenedPopup, even when the value does not change.
        /// </summary>
        public static Action OpenedPopupStateChanged = () => { };

        private bool mHasOpenedPopup = false;
        /// <summary>
        /// AdjustDepth derives each view's sortingOrder and z from its index in this stack.
        /// </summary>
        private CustomStack<GUIBaseView> mActiveUI = new CustomStack<GUIBaseView>();
        /// <summary>
        /// Views that are not modal, sub or root, waiting in arrival order for Update to show them.
        /// </summary>
        private Queue<GUIBaseView> mQueuedUI = new Queue<GUIBaseView>();
        /// <summary>
        /// Close callback for each view, run once by DesactivateUI and then removed.
        /// </summary>
        private Dictionary<GUIBaseView, Action> mCloseAction = new Dictionary<GUIBaseView, Action>();
        /// <summary>
        /// For each modal view, the views it switched off when it was activated, so closing it can
        /// switch the same ones back on.
        /// </summary>
        private Dictionary<GUIBaseView, List<GUIBaseView>> mDeactivedGui = new Dictionary<GUIBaseView, List<GUIBaseView>>();
        /// <summary>
        /// Canvas flags per view; AdjustDepth skips any view without an entry.
        /// </summary>
        private Dictionary<GUIBaseView, CanvasOverride> mOverrideSortOrder = new Dictionary<GUIBaseView, CanvasOverride>();
        private Dictionary<GUIBaseView, ShowDescription> mPreloadedUI = new Dictionary<GUIBaseView, ShowDescription>();

        private List<GUIBaseView> mRootUI
        {
            get
            {
                return mActiveUI.FindAll(x => x.IsRoot);
            }
        }

        private bool IsReadyForNextUI
        {
            get
            {
                // Root and tutorial views do not hold back the queue; any other view on the stack
                // does. Example: a root view plus one tutorial view give uiCount 0, so a queued
                // view is shown on the next Update.
                var uiCount = mActiveUI.FindAll(x => !x.IsRoot && !(x is ITutorialView)).Count;
                var isAnyQueued = mQueuedUI.Count > 0;
                return uiCount <= 0 && isAnyQueued;
            }
        }

        public static bool HasOpenedPopup
        {
            get
            {
                // These static accessors go through Instance directly, with no HasInstance check.
                return Instance.mHasOpenedPopup;
            }
            set
            {
                Instance.mHasOpenedPopup = value;
                OpenedPopupStateChanged();
            }
        }

        public static bool HasQueuedPopup
        {
            get
            {
                return Instance.mQueuedUI.Count > 0;
            }
        }

        /// <summary>
        /// At most one queued view is activated per call, because ShowNextInQueueUI stops after the
        /// first one.
        /// </summary>
        public void Update()
        {
            if (IsReadyForNextUI)
            {
                ShowNextInQueueUI();
            }
        }

        public static bool IsUITypeActive(Type type)
        {
            // Compares exact runtime types, so a subclass of type does not count as a match.
            foreach (var view in Instance.mActiveUI)
            {
                if (view.GetType() == type)
                {
                    return true;
                }
            }

            return false;
        }

        private void OnClosePopup()
        {
            // Runs as part of a modal view's close action, because SetupShowModal appended it to
            // onClose.
            MasterAudio.PlaySoundAndForget("Close_Window");
            HasOpenedPopup = false;
        }

        public static void CleanView(GUIBaseView ui)
        {
            // Does nothing when no singleton exists.
            if (RAIISingleton.HasInstance)
            {
                Instance.CleanViewImpl(ui);
            }
        }

        private void CleanViewImpl(GUIBaseView ui)
        {
            mActiveUI.Remove(ui);
            mCloseAction.Remove(ui);
            mOverrideSortOrder.Remove(ui);
            mPreloadedUI.Remove(ui);

            // Queue has no removal by item, so it is rebuilt with every other entry kept in order;
            // for example A, ui, B becomes A, B.
            if (mQueuedUI.Contains(ui))
            {
                var movedQueue = mQueuedUI;
                mQueuedUI = new Queue<GUIBaseView>(movedQueue.Count);
                while (movedQueue.Count > 0)
                {
                    var queuedUI = movedQueue.Dequeue();
                    if (queuedUI != ui)
                    {
                        mQueuedUI.Enqueue(queuedUI);
                    }
                }
            }
        }

        private void ShowNextInQueueUI()
        {
            // Entries that are null or already destroyed fail Unity's null check and are dropped;
            // the loop stops after the first live view is activated.
            while (mQueuedUI.Count > 0)
            {
                var next = mQueuedUI.Dequeue();
                if (next != null)
                {
                    ActivateUI(next);
                    break;
                }
            }
        }

        private void ActivateUI(GUIBaseView ui)
        {
            var deactivatedGUI = new List<GUIBaseView>();
            // Only a modal, non-root view opened over other views hides them; every view that is
            // active at that moment is switched off and recorded under the new view.
            if (mActiveUI.Count > 0 && ui.IsModal && !ui.IsRoot)
            {
                for (int i = 0; i < mActiveUI.Count; ++i)
                {
                    if (mActiveUI[i].IsActive)
                    {
                        mActiveUI[i].IsActive = false;
                        deactivatedGUI.Add(mActiveUI[i]);
                    }
                }

                mDeactivedGui.Add(ui, deactivatedGUI);
            }

            // A docked non-modal view has been on the "Invisible" layer since it loaded, and gets
            // its own layer back only once it is actually shown.
            if (ui.IsDockedWithAppearAnimation)
            {
                ui.gameObject.layer = ui.OriginalLayer;
            }

            mActiveUI.Push(ui);
            // The view is pushed before GetCurrentDepth runs, so its own Depth is counted too;
            // with other views at depths 2 and 5 and the new view at 0, OpenGui receives 6.
            ui.OpenGui(GetCurrentDepth() + 1);
            AdjustDepth();
        }

        private void DesactivateUI(GUIBaseView ui)
        {
            List<GUIBaseView> listSavedForRestoring = new List<GUIBaseView>();

            if (mDeactivedGui.TryGetValue(ui, out listSavedForRestoring))
            {
                foreach (var savedUi in listSavedForRestoring)
                {
                    savedUi.IsActive = true;
                }

                mDeactivedGui.Remove(ui);
            }

            // The top view is popped; a view further down is removed from the middle.
            if (ui == mActiveUI.Peek())
            {
                mActiveUI.Pop();
            }
            else
            {
                mActiveUI.Remove(ui);
            }

            // The action is removed after it runs, so a second completion for the same view does
            // not run it again.
            if (mCloseAction.ContainsKey(ui))
            {
                mCloseAction[ui]();
                mCloseAction.Remove(ui);
            }
        }

        /// <summary>
        /// Returns the highest Depth on the stack, or 0 when the stack is empty or no depth is
        /// above 0.
        /// </summary>
        private int GetCurrentDepth()
        {
            var depth = 0;
            foreach (var ui in mActiveUI)
            {
                depth = ui.Depth > depth ? ui.Depth : depth;
            }

            return depth;
        }

        private void RegisterUI(GUIBaseView ui, Action onClose)
        {
            // The close action is stored in both branches and replaces any earlier action for the
            // same view.
            if (ui.IsModal || ui.IsSubUI || ui.IsRoot)
            {
                mCloseAction[ui] = onClose;
                ActivateUI(ui);
            }
            else
            {
                mCloseAction[ui] = onClose;
                mQueuedUI.Enqueue(ui);
            }
        }

        private void AdjustDepth()
        {
            // Index count maps to sortingOrder Count - count and z Count + count; with 3 views,
            // index 0 gets sortingOrder 3 and z 3, and index 2 gets sortingOrder 1 and z 5.
            for (int count = 0; count < mActiveUI.Count; ++count)
            {
                try
                {
                    var go = mActiveUI[count].gameObject;
                    var rectTransform = go.GetComponent<RectTransform>();
                    var canvas = go.GetComponent<Canvas>();
                    CanvasOverride config;
                    if (mOverrideSortOrder.TryGetValue(mActiveUI[count], out config))
                    {
                        // This test needs both bits of OverrideSortingOrder; plain SortingOrder
                        // fails it and leaves overrideSorting unchanged.
                        if ((config & CanvasOverride.OverrideSortingOrder) == CanvasOverride.OverrideSortingOrder)
                        {
                            canvas.overrideSorting = true;
                        }

                        if ((config & CanvasOverride.SortingOrder) == CanvasOverride.SortingOrder)
                        {
                            canvas.sortingOrder = mActiveUI.Count - count;
                        }

                        var pos = rectTransform.localPosition;
                        pos.z = (config & CanvasOverride.ZeroDepth) == CanvasOverride.ZeroDepth ? 0.0f : mActiveUI.Count + count;

                        rectTransform.localPosition = pos;
                    }
                }
                catch (MissingReferenceException e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Loads the asset named after the view type's class, instantiates it and resolves with its
        /// viewType component cast to T; a null request, a null asset or a missing component
        /// rejects the promise.
        /// </summary>
        private static IPromise<T> CreateView<T>(System.Type viewType) where T : GUIBaseView
        {
            return FenteRaUtils.LoadAssetAsync<GameObject>(viewType.Name).Promisify<CoreEngine.BundleManager.AsyncResourceRequest>().ThenAsync(request => {
                if (request == null)
                {
                    return Deferred<T>.Failure(new Exception("Request failed for " + viewType.Name));
                }
                else
                {
                    UnityEngine.Object resource = request.Asset;

                    if (resource != null)
                    {
                        var go = Instantiate(resource) as GameObject;
                        var retView = go.GetComponent(viewType);
                        if (retView != null)
                        {
                            return Deferred<T>.Success(retView as T);
                        }
                    }

                    return Deferred<T>.Failure(new Exception("Unable to create the view (" + viewType + ") with prefab: " + (resource != null ? resource.name : "null")));
                }
           });
        }

        /// <summary>
        /// Notify back that view has completed the close animation.
        /// </summary>
        /// <param name="view">View.</param>
        public static void CloseCompleted(IGUIView view)
        {
            if (RAIISingleton.HasInstance)
            {
                Instance.CloseCompletedImpl(view);
            }
        }

        private void CloseCompletedImpl(IGUIView view)
        {
            // Works through DesactivateUI, the same path HidePreloadedUI uses.
            DesactivateUI(view as GUIBaseView);
        }

        public static IPromise<T> ShowUI<T>(ShowDescription descr) where T : GUIBaseView
        {
            // Falls back to T when the caller set no viewType.
            descr.viewType = descr.viewType ?? typeof(T);
            return Instance.ShowUIImpl<T>(descr);
        }

        /// <summary>
        /// Raises a full screen UI event.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        // isModal, callback and action are the other names callers give showModal and onClose; the
        // remaining flags callers pass have no effect.
        public static IPromise<T> ShowUI<T>(IGUIModel model, Action onClose = null, bool showModal = false, GameObject parentContainer = null, bool overrideSortOrder = true, bool forceSetSortOrder = false, bool enableInputBlockerMask = true,
            bool isModal = false, Action callback = null, Action action = null, bool unloadOthers = false, bool addToList = true, bool clearStack = false, GUIBaseView currentView = null, bool mutex = false, bool dontCloseView = false, bool zoomable = false) where T : GUIBaseView
        {
            // The first non-null of onClose, callback and action wins. overrideSortOrder gives
            // OverrideSortingOrder; otherwise forceSetSortOrder gives SortingOrder, and if neither
            // is set the flag is None.
            return Instance.ShowUIImpl<T>(new ShowDescription
            {
                viewType = typeof(T),
                model = model,
                onClose = onClose ?? callback ?? action ?? (() => { }),
                showModal = showModal || isModal,
                parentContainer = parentContainer,
                canvasOverride = overrideSortOrder ? CanvasOverride.OverrideSortingOrder : (forceSetSortOrder ? CanvasOverride.SortingOrder : CanvasOverride.None),
                enableInputBlockerMask = enableInputBlockerMask
            });
        }

        private IPromise<T> ShowUIImpl<T>(ShowDescription descr) where T : GUIBaseView
        {
            // Input stays blocked while the view loads. The matching decrement runs once the view
            // is shown or has failed to load.
            if (descr.enableInputBlockerMask)
            {
                InputBlockerMask.AddBlockValue(1);
            }

            return CreateView<T>(descr.viewType).ThenAsync<T>((view) =>
            {
                // Stored first, so the flags are in place before ActivateUI calls AdjustDepth.
                mOverrideSortOrder[view] = descr.canvasOverride;
                // True for SortingOrder or OverrideSortingOrder, false for None or for ZeroDepth
                // alone.
                view.SetSortingOrder = !((descr.canvasOverride & CanvasOverride.SortingOrder) == 0);
                GUIAttribute[] attributes = descr.viewType.GetCustomAttributes(typeof(GUIAttribute), false) as GUIAttribute[];

                // Without a GUIAttribute the promise fails and the view is never registered.
                if (attributes.Length == 0)
                {
                    return Deferred<T>.Failure(new Exception("Failed to find GUI attribute for " + descr.viewType));
                }

                var presenter = Activator.CreateInstance(attributes[0].PresenterType) as GUIPresenter;
                view.SetPresenter(presenter);
                view.IsModal = descr.showModal;

                presenter.SetModel(descr.model);
                presenter.ConnectView(view);
                // For a preloaded modal, the popup flag and the open sound wait until
                // ShowPreloadedUI.
                if (descr.showModal && !descr.preloadUI)
                {
                    SetupShowModal(view, descr);
                }

                if (descr.parentContainer != null)
                {
                    var rectTransform = view.GetComponent<RectTransform>();
                    // Passing false keeps local values, and the anchors and offsets below then
                    // stretch the view over the whole container.
                    view.transform.SetParent(descr.parentContainer.transform, false);
                    rectTransform.anchorMin = Vector2.zero;
                    rectTransform.anchorMax = Vector2.one;
                    rectTransform.offsetMax = Vector2.zero;
                    rectTransform.offsetMin = Vector2.zero;
                    rectTransform.localScale = Vector3.one;

                    // Such a view can sit in the queue, and it stays hidden on this layer until
                    // ActivateUI runs.
                    if (!descr.showModal)
                    {
                        view.IsDockedWithAppearAnimation = true;
                        view.OriginalLayer = view.gameObject.layer;
                        view.gameObject.layer = LayerMask.NameToLayer("Invisible");
                    }
                }

                view.GetComponent<RectTransform>().anchoredPosition = descr.anchor;

                // A preloaded view gets no close action and no stack entry until ShowPreloadedUI
                // is called.
                if (descr.preloadUI && !mPreloadedUI.ContainsKey(view))
                {
                    view.IsPreloaded = true;
                    view.gameObject.SetActive(false);
                    mPreloadedUI[view] = descr;
                }
                else
                {
                    RegisterUI(view, descr.onClose);
                }

                view.GetComponent<Canvas>().sortingLayerName = view.SortingLayerName;

                return Deferred<T>.Success(view);
            }).Finally(() =>
            {
                // Finally runs on both success and failure, so the block value raised at the start
                // is always lowered again.
                if (descr.enableInputBlockerMask)
                {
                    InputBlockerMask.AddBlockValue(-1);
                }
            });
        }

        public static void ShowPreloadedUI(GUIBaseView view, Action onClose)
        {
            if (RAIISingleton.HasInstance)
            {
                Instance.ShowPreloadedUIImpl(view, onClose);
            }
        }

        /// <summary>
        /// The caller's onClose runs first, followed by the description's onClose, which for a
        /// modal view now includes OnClosePopup added by SetupShowModal.
        /// </summary>
        private void ShowPreloadedUIImpl(GUIBaseView view, Action onClose)
        {
            if (mPreloadedUI.ContainsKey(view))
            {
                view.SetGUICamera();
                SetupShowModal(view, mPreloadedUI[view]);
                onClose += mPreloadedUI[view].onClose;
                RegisterUI(view, onClose);
            }
            else
            {
                Debug.LogWarning("View cannot be found, given view might not have been preloaded");
            }
        }

        public static void HidePreloadedUI(GUIBaseView view)
        {
            if (RAIISingleton.HasInstance)
            {
                Instance.HidePreloadedUIImpl(view);
            }
        }

        /// <summary>
        /// The view stays in mPreloadedUI, so it can later be shown again or destroyed.
        /// </summary>
        private void HidePreloadedUIImpl(GUIBaseView view)
        {
            DesactivateUI(view);
        }

        public static void DestroyPreloadedUI(GUIBaseView view)
        {
            if (RAIISingleton.HasInstance)
            {
                Instance.DestroyPreloadedUIImpl(view);
            }
        }

        /// <summary>
        /// Only views still recorded as preloaded are destroyed; for any other view a warning is
        /// logged.
        /// </summary>
        private void DestroyPreloadedUIImpl(GUIBaseView view)
        {
            if (mPreloadedUI.ContainsKey(view))
            {
                mPreloadedUI.Remove(view);
                Destroy(view.gameObject);
            }
            else
            {
                Debug.LogWarning("View cannot be found, given view might not have been preloaded");
            }
        }

        /// <summary>
        /// For a modal view this marks a popup as open and chains OnClosePopup onto descr.onClose;
        /// root views get no open sound.
        /// </summary>
        private void SetupShowModal(GUIBaseView view, ShowDescription descr)
        {
            if (!descr.showModal)
            {
                return;
            }

            HasOpenedPopup = true;
            descr.onClose += OnClosePopup;

            if (!view.IsRoot)
            {
                MasterAudio.PlaySound("Open_Window");
            }
        }

        /// <summary>
        /// Disables the gui input if displayed.
        /// </summary>
        public static void DisableGUIInput()
        {
            if (!RAIISingleton.HasInstance)
            {
                return;
            }

            // Reaches every view on the stack, including views a modal has set inactive.
            foreach (var ui in Instance.mActiveUI)
            {
                ui.DisableInput();
            }
        }

        /// <summary>
        /// Enables the gui input if displayed.
        /// </summary>
        public static void EnableGUIInput()
        {
            if (!RAIISingleton.HasInstance)
            {
                return;
            }

            foreach (var ui in Instance.mActiveUI)
            {
                ui.EnableInput();
            }
        }

        public static void CleanScene()
        {
            if (RAIISingleton.HasInstance)
            {
                Instance.CleanSceneImpl();
            }
        }

        public void CleanSceneImpl()
        {
            // Only persistent views stay on the stack. Because mOverrideSortOrder is cleared,
            // AdjustDepth no longer touches the views that are kept.
            var keptOpenGUI = new List<GUIBaseView>();
            var activeUI = new List<GUIBaseView>(mActiveUI);

            foreach(var ui in activeUI)
            {
                if (ui.IsPersistent)
                {
                    keptOpenGUI.Add(ui);
                }
            }

            mDeactivedGui.Clear();
            mActiveUI.Clear();
            mActiveUI.AddRange(keptOpenGUI);
            mOverrideSortOrder.Clear();
        }
    }
}
