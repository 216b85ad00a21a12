using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// Interface for objects that receive custom audio events.
    /// </summary>
    public interface ICustomEventReceiver
    {
        /// <summary>
        /// Checks the subscribed custom events for ones that do not exist.
        /// </summary>
        void CheckForIllegalCustomEvents();

        /// <summary>
        /// Receives a custom event.
        /// </summary>
        /// <param name="customEventName">Custom event name.</param>
        /// <param name="originPoint">Origin point of the event.</param>
        void ReceiveEvent(string customEventName, Vector3 originPoint);

        /// <summary>
        /// Gets a value indicating whether this receiver subscribes to the given event.
        /// </summary>
        /// <returns><c>true</c> if subscribed; otherwise, <c>false</c>.</returns>
        /// <param name="customEventName">Custom event name.</param>
        bool SubscribesToEvent(string customEventName);

        /// <summary>
        /// Registers this receiver.
        /// </summary>
        void RegisterReceiver();

        /// <summary>
        /// Unregisters this receiver.
        /// </summary>
        void UnregisterReceiver();

        /// <summary>
        /// Gets all the event groups of this receiver.
        /// </summary>
        /// <returns>The event groups.</returns>
        IList<AudioEventGroup> GetAllEvents();
    }
}
