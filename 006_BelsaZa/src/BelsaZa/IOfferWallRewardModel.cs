/*
 * Model contract for the offer wall reward. It gives the total rubies received, takes a close
 * callback, and launches an animation with the ruby icon's RectTransform.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public interface IOfferWallRewardModel : IDisposable, IGUIModel
    {
        void SetCloseCallback (Action callback);

        int GetTotalRubyReceived ();

        void LaunchAnimation (RectTransform rubyIconTransform);
    }
}
