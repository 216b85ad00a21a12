/*
 * A view with no visible controls that plugs into the same presenter and interface as the launch
 * screen. As soon as its opening completes, it raises the launch event once and closes itself.
 * Back-click subscriptions are discarded, and the button and coin methods do nothing.
 */
using System;
using Fentera.Core.GUI;
using Fentera.Gui;
using CoreEngine.Loader;
using CoreEngine.PlayerSettings;
using CoreEngine.Social;
using Prot;
using UnityEngine;

namespace BelsaZa
{
    [GUIAttribute(typeof(HoLaunchGUIPresenter))]
    public class HoLaunchInvisibleView : GUIBaseView, IHoLaunchGUIView
    {
        //============================================================================================================================

        #region Public data

        public event Action BackClickedEvent
        {
            // Handlers are ignored, so a back subscriber is never stored and never called.
            add { /*UNUSED*/ }
            remove { /*UNUSED*/ }
        }

        private Action mLaunchClickedEvent = () => { };
        public event Action LaunchClickedEvent
        {
            add { mLaunchClickedEvent += value; }
            remove { mLaunchClickedEvent -= value; }
        }
        //============================================================================================================================
        #endregion

        #region Unity Methods

        public override void Awake()
        {
            // The handler is attached ahead of base.Awake, so it is already in place for anything
            // base.Awake starts.
            OnOpenComplete += HandleOnOpenComplete;
            base.Awake();
        }

        //============================================================================================================================

        #endregion
        #region Private API
        //============================================================================================================================
        #endregion
        #region Functions
        //============================================================================================================================

        #endregion

        public void SetupSocialCoinGain()
        {
        }

        /// <summary>
        /// Empty, so the presenter's hide-buttons call on connect has no effect on this view.
        /// </summary>
        public void SetButtonsActive(bool active)
        {

        }

        private void HandleOnOpenComplete()
        {
            // The handler unsubscribes itself first, so a later open completion cannot raise
            // launch a second time. Launch subscribers run before the GUI closes.
            OnOpenComplete -= HandleOnOpenComplete;
            mLaunchClickedEvent();
            CloseGui();
        }
    }
}
