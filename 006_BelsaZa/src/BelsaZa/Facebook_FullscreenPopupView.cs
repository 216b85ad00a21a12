/*
 * Popup that closes when tapped, when its close button is used, or as soon as the game is in
 * fullscreen mode. Each of these paths disables the behaviour and asks the presenter to close one
 * frame later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Taldavex;
using BelsaZa;
using CoreEngine;

namespace BelsaZa
{
    public interface IFacebook_FullscreenPopupView : IGUIView
    {
    }

    [GUIAttribute( typeof( Facebook_FullscreenPopupPresenter ) )]
    public class Facebook_FullscreenPopupView : GUIBaseView, IFacebook_FullscreenPopupView
    {
        Facebook_FullscreenPopupPresenter Presenter { get { return mPresenter as Facebook_FullscreenPopupPresenter; } }
        
        private void CloseWindow()
        {
            // Disabling stops Update, so the fullscreen check does not call CloseWindow again on
            // the following frames.
            enabled = false;
            CoroutineHelper.StartCoroutine( DelayedCloseWindow() );
        }
        
        public void OnFullscreenClick()
        {
            CloseWindow();
            
        }
        
        public void OnCloseClicked()
        {
            CloseWindow();
        }
        
        public void Update()
        {
            if ( Screen.fullScreen )
            {
                CloseWindow();
            }
        }   
        
        IEnumerator DelayedCloseWindow()
        {
            yield return null;
            Presenter.Close();
        }
    }
}
