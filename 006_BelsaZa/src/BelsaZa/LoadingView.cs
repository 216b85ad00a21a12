using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace BelsaZa
{
    /// <summary>
    /// Screen that hosts the transition screens: it looks up the next loading type, opens the
    /// matching view with a new model, and stays alive across scene loads.
    /// </summary>
    [GUIAttribute(typeof(LoadingPresenter))]
    public sealed class LoadingView : GUIBaseView, ILoadingView
    {
        #region Private Fields

        /// <summary>
        /// The type of view to load by default.
        /// </summary>
        private const LoadingController.LoadingScreenType DefaultLoadingType = LoadingController.LoadingScreenType.GeneralBlack;

        /// <summary> Invoked to let a loaded screen that waits for the player finish. </summary>
        private System.Action mOnLoadingCompleted = () => { };

        /// <summary> Holds all types mapped to their respective loading types </summary>
        private IDictionary<LoadingController.LoadingScreenType, KeyValuePair<Type, Func<ILoading_BaseModel>>> mLoadingTypes;

        /// <summary> Reference to the loaded loading screen. </summary>
        private BaseLoadingView mLoadedView;

        /// <summary> The Unity Native Playmaker Handler </summary>
        private PlayMakerFSM mPlayMaker;

        /// <summary> Data to show on screen if loading take more than usual. </summary>
        [SerializeField]
        private Text mLoadingTipText;

        /// <summary>
        /// Holds if this instance was disposed.
        /// </summary>
        private bool mDisposed;
        #endregion
        #region Private Methods

        /// <summary>
        /// Gets the dictionary with all types mapped.
        /// </summary>
        private IDictionary<LoadingController.LoadingScreenType, KeyValuePair<Type, Func<ILoading_BaseModel>>> LoadingTypes
        {
            // The table is built on first access, and Dispose clears it. Reading it after Dispose
            // builds it again.
            get
            {
                if (mLoadingTypes == null)
                {
                    // Each entry pairs a view type with a factory, so every load gets a new model.
                    // The three case title entries share one view type and differ only in their
                    // title type.
                    mLoadingTypes = new Dictionary<LoadingController.LoadingScreenType, KeyValuePair<Type, Func<ILoading_BaseModel>>>
                    {
						//Loading Screens
                        { LoadingController.LoadingScreenType.GeneralBlack, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_GenericBlackView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.GeneralWhite, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_GenericWhiteView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.FromKill, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_FromKillView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.ToKill, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_ToKillView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.DialogBlack, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_ToBlackDialogView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.DialogWhite, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_WhiteDialogView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.HoLaunchBlack, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_HoLaunchBlackView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.HoLaunchWhite, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_HoLaunchWhiteView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.HoClueBlack, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_HoClueBlackView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.HoClueWhite, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_HoClueWhiteView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.MinigameBlack, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_MinigameblackView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.MinigameWhite, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_MinigameWhiteView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.Fade, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof(Loading_BlackScreenView), () => new Loading_BaseModel()) },
                        { LoadingController.LoadingScreenType.Generic, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof (Loading_GenericView), () => new Loading_BaseModel()) },
						// Case Title Screens
                        { LoadingController.LoadingScreenType.CaseTitle, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof (CaseTitleView), () => new CaseTitleModel(ref mOnLoadingCompleted, new Action(CloseGui), CaseTitleModel.TitleType.NormalBeginning)) },
                        { LoadingController.LoadingScreenType.LKCaseTitle, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof (CaseTitleView), () => new CaseTitleModel(ref mOnLoadingCompleted, new Action(CloseGui), CaseTitleModel.TitleType.LKBeginning)) },
                        { LoadingController.LoadingScreenType.ToBeContinued, new KeyValuePair<Type, Func<ILoading_BaseModel>>(typeof (CaseTitleView), () => new CaseTitleModel(ref mOnLoadingCompleted, new Action(CloseGui), CaseTitleModel.TitleType.LKToBeContinued)) },
                    };
                }

                // Keys not in this table fall back to DefaultLoadingType when a view is loaded.
                return mLoadingTypes;
            }
        }

        /// <summary>
        /// Gets the presenter as the proper type.
        /// </summary>
        private LoadingPresenter Presenter
        {
            // Null when the presenter is not a LoadingPresenter, so OnReady would then throw.
            get { return mPresenter as LoadingPresenter; }
        }

        #endregion

	    #region MB Calls

		/// <summary>
		/// If no object is tagged FxCamera, this returns early. The canvas keeps its camera, the
		/// view is not kept across loads, and mPlayMaker stays null, so the later SendEvent call
		/// would throw.
		/// </summary>
		public override void Awake()
		{
		    base.Awake();

            Canvas canvas = GetComponent<Canvas>();
            GameObject fxCam = GameObject.FindGameObjectWithTag("FxCamera");

            if (fxCam == null)
            {
                Debug.LogWarning("A camera named GUI_FX_Camera must be present in scene " + Application.loadedLevelName);
                return;
            }

	        canvas.worldCamera = fxCam.GetComponent<Camera>();

		    // Keeps this view alive through the scene change it covers.
		    DontDestroyOnLoad(gameObject);

            mPlayMaker = gameObject.GetComponent<PlayMakerFSM>();
		}

        #endregion

        #region Properties

        /// <summary>
        /// The sorting layer name, used to determine position in
        /// gui manager backstack.
        /// </summary>
        public override string SortingLayerName
        {
            // The GUI manager uses this name to place the view in its back stack.
            get { return "Loading"; }
        }

        #endregion

        #region GUIBaseView implementation

        /// <summary>
        /// Convenience method to determine if the <see cref="GUIBaseView"/> is active or not.
        /// </summary>
        internal override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            // Every assignment turns the view on, so setting false never hides it.
            set
            {
                base.IsActive = true;
            }
        }

        #endregion

        #region ILoadingView implementation

        /// <summary>
        /// Forwards to the presenter, which decides what happens once loading is ready.
        /// </summary>
        public void OnReady()
        {
            Presenter.OnReady();
        }

        /// <summary>
        /// Each call replaces the tip with a new random one.
        /// </summary>
        public void ChangeTips()
        {
            mLoadingTipText.text = RandomTipUtils.GetRandomTip();
        }

        /// <summary>
        /// Flips the current state, so each call undoes the previous one.
        /// </summary>
        public void ToggleTips()
        {
            //So the animators have pickup time
            mLoadingTipText.gameObject.SetActive(!mLoadingTipText.gameObject.activeSelf);
        }

        /// <summary>
        /// A screen that waits for the player is finished through its own callback, so it can play
        /// its hide animation. Any other screen closes at once.
        /// </summary>
        public void Close()
        {
            //if the loading view has been loaded and is waiting for animation
            if (mLoadedView != null && mLoadedView.WaitForPlayerAction)
            {
                //"click" to start the animation hide
                mOnLoadingCompleted();
            }
            else
            {
                // This path is also taken when no view has loaded yet.
                CloseGui();
            }
        }

        /// <summary>
        /// Entry point for opening the transition screen. The name is used as it stands.
        /// </summary>
        public void InstanciatePH()
        {
            LoadAppropriateView();
        }

        /// <summary>
        /// Loads the appropriate view for the current loading type.
        /// </summary>
        private void LoadAppropriateView()
        {
            //Verify if the next loading type was not set, than use default one.
            var loadType = LoadingTypes.ContainsKey(LoadingController.NextLoadingType) ? LoadingController.NextLoadingType : DefaultLoadingType;
            // loadType is always a key here, so this lookup cannot throw.
            var viewData = LoadingTypes[loadType];
            var viewType = viewData.Key;
            var viewModelAct = viewData.Value;

            //Instantiate the model for this type
			var viewModel = viewModelAct();
            // Screens that do not allow tips get an empty tip text. The tip object itself stays
            // active.
            if (!viewModel.AllowsTip)
            {
                mLoadingTipText.text = string.Empty;
            }
            //open the view
            GUIManager
                .ShowUI<BaseLoadingView>(new GUIManager.ShowDescription { viewType = viewType, model = viewModel })
                .Then(view =>
                {
                    // The view is stored before the event is sent, so anything the event triggers
                    // sees it in mLoadedView and Close can reach it.
                    mLoadedView = view;
                    // The PlayMaker FSM needs this event to move on. Without it the flow waits.
                    mPlayMaker.SendEvent("OnFinishLoading");
                })
                .Done();
        }

        #endregion
        #region IGUIView implementation

        /// <summary>
        /// Destroys the view, disposing it.
        /// </summary>
        public void Destroy()
        {
            // Closes the loaded screen, if there is one, and forgets it.
            if (mLoadedView != null)
            {
                mLoadedView.CloseGui();
            }

            mLoadedView = null;
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected override void Dispose(bool disposing)
        {
            //If not disposed yed
            if (!mDisposed)
            {
                //If the method was call by the user AND there is a loaded view loading screen,
                if (disposing && mLoadedView != null)
                {
                    //dispose it
                    mLoadedView.Dispose();
                    //get rid of the reference
                    mLoadedView = null;
                }

                //If there IS a loading types dictionary
                if (mLoadingTypes != null)
                {
                    // Clears the table so the closures that capture this instance are released.
                    mLoadingTypes.Clear();
                    mLoadingTypes = null;
                }

                //Drop the reference
                mOnLoadingCompleted = null;

                //Drop the playmaker
                mPlayMaker = null;

                //Change status
                mDisposed = true;
            }

            // Runs on every call, even when this level was already disposed.
            base.Dispose(disposing);
        }

        #endregion
    }
}
