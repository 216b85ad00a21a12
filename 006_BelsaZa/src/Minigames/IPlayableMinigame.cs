/*
 * A minigame contract (preset, intro and gameplay starts, hit and miss feedback at positions,
 * completion, scene flush) and a controller contract taking readiness, feedback, completion and
 * last-element notices.
 */
using UnityEngine;

namespace Minigames
{
    public interface IMinigame
    {
        void Completed();

        MinigamePreset Preset { get; }
        void StartIntro ();
        void StartGameplay ();
        void PositiveFeedback(Vector3 position);
        void MissedFeedback(Vector3 position);
        void ManualSceneFlush ();
    }

    public interface IMinigameController
    {
        void Completed();

        void Ready();
        void PositiveFeedback (Vector3 position);
        void MissedFeedback (Vector3 position);
        void FoundLastElement (bool? doubled = null);
    }
}
