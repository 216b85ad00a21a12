/*
 * Supplies the fixed name of the clip that the white countdown view looks up on its Animation; the
 * presenter copies this name to the view when the view connects.
 */
using UnityEngine;
using System;

namespace BelsaZa
{
    public sealed class WhiteCountdownModel : IDisposable, IGUIModel, IWhiteCountdownModel
    {
        private const string CountdownAnimName = "WhiteCountdownBackground";

        public string CountdownAnimationName 
        {
            get
            {
                return CountdownAnimName;
            }
        }

        public void Dispose()
        {
        }
    }
}
