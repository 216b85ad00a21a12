/*
 * View contract for the HO scene. It shows time, score, multiplier, found-object counts, helper
 * and tactical booster feedback, and swap or time-attack setup. It reports back through
 * OnSwapViewInitializationCompleted, whose dictionary fits IHo_SceneModel.Dispersion, and through
 * OnSwapElementFound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This view presents the visible objects
/// </summary>
namespace BelsaZa
{
    public interface IHo_SceneView : IGUIView
    {
        event Action<Dictionary<int, GameObject>> OnSwapViewInitializationCompleted;

        event Action<SwapElement> OnSwapElementFound;

        bool IsSwapStarted { get; set; }

        bool CanReactiveHelperHint { get; set; }

        GameObject BulletTimeContainer { get; }

        /// <summary>
        /// Only the time value is required. asSeconds and forceUpdate default to false, and
        /// redTextUpperLimit defaults to 0.
        /// </summary>
        void SetTimeLabel (float second, bool asSeconds = false, bool forceUpdate = false, int redTextUpperLimit = 0);

        string GetTacticalBoosterIconName (int index);

        /// <summary>
        /// Takes a whole number of seconds and an Action named for the end of its animation.
        /// </summary>
        void AddTime (int seconds ,Action onAnimEnd);

        void SetMultiplier (float progress);

        void SetScore (int currentScore);

        void ShowFloatingScoreLabel (int addedScore, int currentMultiplier, Vector3 pos);

        void StartDisplayWorldListAnimation ();

        void ResetObjectList ();

        void PlayMusic ();

        void PlaySwapMusic ();

        /// <summary>
        /// found and total are counts; loop defaults to false.
        /// </summary>
        void SetFoundObject (int found, int total, bool loop = false);

        void PrepareHelper ();

        void UpdateHelper ();

        void PlayHelperPositiveFeedback ();

        void PlayHelperNegativeFeedback ();

        void DeactivateHelper ();

        void ActivateHelper ();

        void ActivateHelperTacticalBooster (int indiceCount);

        void ReloadHelperDelayed ();

        void UpdatePieceLeft (string text);

        void InitializeSwap (int size, int nbSwap, int height, int width);

        void InitializeTimeAttack (int seconds);

        /// <summary>
        /// forceDisplay defaults to false.
        /// </summary>
        void DisplayTacticalBooster (bool forceDisplay = false);

        void ActivateTacticalBoosterInactivityFeedback(bool active);

        /// <summary>
        /// This method and UnregisterOnIndiceCountChange form a pair taking the same
        /// Action&lt;int&gt; type.
        /// </summary>
        void RegisterOnIndiceCountChange (Action<int> onIndiceCountChange);

        void UnregisterOnIndiceCountChange (Action<int> onIndiceCountChange);

        void ActivateMultiplierBoosterWarning (bool active);

        void SwapMultiplierBar (bool active);

        Vector3 GetHoWordLabelPosition (HiddenObject ho);

        void StartHO ();

        void PlayFullScreenFlash (Vector2 position);
    }
}
