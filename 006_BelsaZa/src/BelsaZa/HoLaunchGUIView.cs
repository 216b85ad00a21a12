/*
 * Unity view for the Ho launch screen. Back and launch clicks are raised through private delegates
 * that start as empty lambdas. On Start, the Facebook share toggle is forced off, without its
 * click sound, when the current task's saved data is already marked shared, and is then brought
 * into line with the preference stored in PlayerPrefs. A launch click stores the toggle's state,
 * notifies subscribers, starts a fade loading transition and closes this GUI once that loading
 * promise resolves.
 */
using System;
using Fentera.Core.GUI;
using FenteraLau;
using CoreEngine.Loader;
using DarkTonic.MasterAudio;
using Taldavex.Promise;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUIAttribute(typeof(HoLaunchGUIPresenter))]
    public class HoLaunchGUIView : GUIBaseView, IHoLaunchGUIView
    {
        /// <summary>
        /// PlayerPrefs key for the share preference, stored as 1 (share) or 0 (don't). When the key
        /// is missing, CacheIsFacebookShare reads it as 1.
        /// </summary>
        private const string ShareKey = "HOLaunch.ShareOn";

        //============================================================================================================================

        #region Public data

        [SerializeField]
        private GameObject mBackButton;
        [SerializeField]
        private GameObject mLaunchButton;

        [SerializeField]
        private Toggle mFacebookShareCheck;

        /// <summary>
        /// Starting from an empty lambda lets OnBackClicked invoke the delegate with no null check
        /// even when nobody has subscribed. The event accessors only add to or remove from it.
        /// </summary>
        private Action mBackClickedEvent = () => { };
        public event Action BackClickedEvent
        {
            add { mBackClickedEvent += value; }
            remove { mBackClickedEvent -= value; }
        }

        private Action mLaunchClickedEvent = () => { };
        public event Action LaunchClickedEvent
        {
            add { mLaunchClickedEvent += value; }
            remove { mLaunchClickedEvent -= value; }
        }

        // Button for clicking to launch ho
        public GameObject LaunchButton
        {
            get { return mLaunchButton; }
        }
        //============================================================================================================================

        #endregion

        #region Custom Properties

        private HoLaunchGUIPresenter Presenter
        {
            get { return mPresenter as HoLaunchGUIPresenter; }
        }

        public override bool IsRoot
        {
            get { return true; }
        }

        //============================================================================================================================

        #endregion

        #region Private API
        //============================================================================================================================
        #endregion
        #region Functions

        public void Start()
        {
            // GetComponent returns null when no ShareDeactivator is on this GameObject, so this
            // line requires that component to be present.
            base.gameObject.GetComponent<ShareDeactivator>().ForceDeactivation();

            // Save data is looked up by the name of the task that NavigationController currently
            // holds.
            var hiddenObjectSaveData = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(
                NavigationController.CurrentTaskData.TaskName);

            if (hiddenObjectSaveData.IsShared.Value)
            {
                var buttonClicker = mFacebookShareCheck.GetComponent<ButtonClicker>();
                // The clicker's sound is blanked only while isOn is changed in code, then the
                // saved sound is put back.
                string tempClicker = buttonClicker.mouseClickSound;
                buttonClicker.mouseClickSound = string.Empty;
                mFacebookShareCheck.isOn = false;
                buttonClicker.mouseClickSound = tempClicker;
                base.gameObject.GetComponent<ShareDeactivator>().ForceDeactivation();
            }
            // This runs after the shared check and can only turn the toggle off, never on.
            RestoreIsFacebookShare();
        }

        public void OnBackClicked()
        {
            mBackClickedEvent();
        }

        public void OnLaunchClicked()
        {
            // The preference is written before subscribers of the launch event run.
            CacheIsFacebookShare();


            mLaunchClickedEvent();

            // The loading type is set before BeginPromise so that this transition uses a fade.
            LoadingController.NextLoadingType = LoadingController.LoadingScreenType.Fade;
            LoadingController.BeginPromise().Then(() =>
            {
                // The GUI closes only when the loading promise succeeds. Done ends the chain.
                CloseGui();
            }).Done();

        }

        /// <summary>
        /// The presenter calls this with false when the view connects.
        /// </summary>
        public void SetButtonsActive(bool active)
        {
            mBackButton.SetActive(active);
            mLaunchButton.SetActive(active);
        }

        /// <summary>
        /// Makes the toggle visible and checks it. Unlike Start, this does not touch the click
        /// sound.
        /// </summary>
        public void ActivateShare()
        {
            mFacebookShareCheck.gameObject.SetActive(true);
            mFacebookShareCheck.isOn = true;
        }
        #endregion

        /// <summary>
        /// Will cache whether or not the user wants to share to facebook when inside the fullmode gui beside the HO list, for consistency Issue
        /// </summary>
        private void CacheIsFacebookShare()
        {
            var AutoShareToFB = mFacebookShareCheck.isOn ? 1 : 0;

            // The value is saved only when it differs from the stored one and the user is logged
            // in to Facebook, so changes made while logged out are not kept. Example: key missing
            // (read as 1), toggle off gives 0, which differs and is saved as 0 if logged in.
            if (PlayerPrefs.GetInt(ShareKey, 1) != AutoShareToFB)
            {
                if (CoreEngine.Social.SocialController.IsLoggedIn(CoreEngine.Social.SocialNetwork.Facebook))
                {
                    PlayerPrefs.SetInt(ShareKey, AutoShareToFB);
                    PlayerPrefs.Save();
                }
            }
        }
        private void RestoreIsFacebookShare()
        {
            // The default passed in is the toggle's own state, so a missing key, or a stored 1,
            // leaves the toggle as it is. Only a stored 0 unchecks it.
            if (PlayerPrefs.GetInt(ShareKey, mFacebookShareCheck.isOn ? 1 : 0) == 0)
            {
                mFacebookShareCheck.isOn = false;
            }
        }
    }
}
