/*
 * Declares a concrete navigation state deriving from NavigationController.StateWaitForDownload;
 * its only member is a parameterless constructor forwarding to the base.
 */
using FenteRa.Analytics;
using FenteRa.Utils;
using CoreEngine;
using CoreEngine.SwrveCore;
using CoreEngine.SwrveCore.Scenes;
using Taldavex.Platform;
using Taldavex.Singleton;
using UnityEngine;
using Signal = FenteRa.Analytics.Signal;


namespace FenteRa.Navigation
{
    public class State_WaitForDownload : NavigationController.StateWaitForDownload
    {
        public State_WaitForDownload() : base()
        {
            
        }
    }
}
