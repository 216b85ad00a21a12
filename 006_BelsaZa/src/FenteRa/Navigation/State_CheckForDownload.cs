/*
 * Declares a navigation state that subclasses NavigationController.StateCheckForDownload and adds
 * only a parameterless constructor forwarding to the base.
 */
using FenteRa.Analytics;
using CoreEngine.SwrveCore;
using CoreEngine.SwrveCore.Segments;
using Taldavex.Platform;
using Taldavex.Singleton;
using UnityEngine;
using Signal = FenteRa.Analytics.Signal;

namespace FenteRa.Navigation
{
    public class State_CheckForDownload : NavigationController.StateCheckForDownload
    {
        public State_CheckForDownload() : base()
        {
            
        }
    }
}
