/*
 * Subclasses NavigationController.StateErrorPopup, adding only an empty parameterless constructor.
 */
using FenteRa.GUI;
using Taldavex.Platform;
using Taldavex.Singleton;
using UnityEngine;

namespace FenteRa.Navigation
{
    public class State_ErrorPopup : NavigationController.StateErrorPopup
    {
        public State_ErrorPopup()
        {
        }
    }
}
