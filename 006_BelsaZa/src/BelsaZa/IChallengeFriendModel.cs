/*
 * Model contract for the challenge-friend screen, exposing its WorldMapController and a settable
 * string property named Dummy.
 */
using System;

namespace BelsaZa
{
    public interface IChallengeFriendModel : IDisposable, IGUIModel
    {
        WorldMapController GetWorldMapController();

        string Dummy { get; set; }
    }
}
