/*
 * Model contract for the main menu, handling play, play with Facebook, the EULA and OS share, plus
 * a settable social connection flag.
 */
using UnityEngine;
using System;

namespace BelsaZa
{
    public interface IMainMenuModel : IDisposable, IGUIModel
    {
        void OnPlayClicked ();

        void OnPlayWithFacebookClicked ();

        void OnEULAClicked ();

        void TriggerOSShare (Texture2D picture);    

        bool IsSocialConnected { get; set; }
    }
}
