/*
 * Model contract for HO scene gameplay. It keeps score, time, progress and swap pieces, drives the
 * timer, and raises events a view can follow. Several payloads match IHo_SceneView:
 * OnTimerChange's float fits SetTimeLabel, OnScoreChange's int fits SetScore, and
 * OnSwapInitializationCompleted's four ints line up with InitializeSwap's size, swap count, height
 * and width. Dispersion takes the same Dictionary<int, GameObject> that the view's
 * OnSwapViewInitializationCompleted event carries.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// This model handles the visible objects in the scene
/// </summary>
namespace BelsaZa
{
    public interface IHo_SceneModel : IDisposable, IGUIModel
    {
        event Action<float> OnTimerChange;

        event Action OnTimeEnd;

        event Action<float> OnProgressBarChange;

        event Action<int> OnScoreChange;

        event Action<bool> OnMultiplierBoosterActivation;

        event Action<int, int, int, int> OnSwapInitializationCompleted;

        event Action OnTAInitializationCompleted;

        int Score { get; set; }

        int SwapPieceLeft { get; set; }

        float CurrentTime { get; set; }

        float TimeAttackTimeCap { get; }

        float Progress { get; }

        bool IsPerfectScore { get; }

        TaskData.Side Side { get; }

        bool IsTimerStarted { get; }

        bool IsMultiplierBoosterActive { get; }

        void StartTimer ();

        void StopTimer ();

        void StepUp ();

        void Collect (int objectsFound);

        int GetCurrentStep ();

        int GetWonPoints (int objectsFound);

        void Reset ();

        void InitializeSwap ();

        void InitializeTimeAttack ();

        void Dispersion (Dictionary<int, UnityEngine.GameObject> elements);

        /// <summary>
        /// Takes a done callback, so the caller learns when the swap intro has ended.
        /// </summary>
        void StartSwapIntro (Action doneCallback);

        void ElementFound ();

        void BoostProgress ();

        void ActivateMultiplierBooster (bool active);

        void CreateCountdown ();

        void CreateBulletTime (Action onComplete,UnityEngine.GameObject container);

        /// <summary>
        /// Takes the concrete Ho_ScenePresenter rather than IGUIPresenter.
        /// </summary>
        void PresenterReady (Ho_ScenePresenter presenter);

        void ShowTimeAttackTutorial (Action onClose);
    }
}
