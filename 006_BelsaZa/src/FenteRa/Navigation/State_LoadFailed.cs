/*
 * Subclasses NavigationController.StateLoadFailed, adding only a parameterless constructor that
 * calls the base.
 */
using CoreEngine.SwrveCore;
using Taldavex;
using Taldavex.Network;
using Taldavex.Singleton;
using UnityEngine;

namespace FenteRa.Navigation
{
    public class State_LoadFailed : NavigationController.StateLoadFailed
    {
        public State_LoadFailed() : base()
        {
            
        }
    }
}
