/*
 * Declares a concrete navigation state deriving from NavigationController.StateLoadSuccessful; its
 * only member is a parameterless constructor that calls the base constructor.
 */
using static ArticyEngine.ArticyWrapper;
using FenteRa.GUI;
using FenteRa.Review;
using CoreEngine;
using CoreEngine.SwrveCore;
using CoreEngine.SwrveCore.Analytics;
using Taldavex.Platform;
using Taldavex.Singleton;
using UnityEngine;
using Signal = FenteRa.Analytics.Signal;

namespace FenteRa.Navigation
{
    public class State_LoadSuccessfull : NavigationController.StateLoadSuccessful
    {
        public State_LoadSuccessfull() : base()
        {

        }
    }
}
