/*
 * Minigame scene controller, built like the hidden-object one: it keeps the screen awake, opens a
 * loading if none is running, and clears CurrentMusic so the next PlayMusic call always starts a
 * playlist.
 */
namespace FenteRa.Scene
{
    using ArticyEngine.Structures;
    using CoreEngine.BundleManager;

    using TaskParams;

    using Taldavex;
    using Taldavex.Promise;

    using Adds;

    public class Minigame : Scenes
    {
        public bool DisableMinigame { get; set; }

        public override string UnityScene
        {
            get
            {
                // Disabled minigames map to the case scene's Unity scene, and PreLoad then
                // completes the current task.
                return DisableMinigame ? CaseScene.UnityScene : "MinigameScene";
            }
        }

        protected override int PreferedSleepTimeout
        {
            get
            {
                return UnityEngine.SleepTimeout.NeverSleep;
            }
        }

        public override IPromise PreLoad(Scenes currentScene)
        {
            if (DisableMinigame)
            {
                GameData.Instance.CompleteTask(NavigationController.CurrentTaskData);
                
            }

            LoadingController.SetupNextLoadingScreen(currentScene, this, NavigationController.CurrentTaskData);
            CurrentMusic = string.Empty; //So we play music on next PlayMusic

            return StartLoadingIfNotLoading().ThenAsync((dummy) => base.PreLoad(currentScene));
        }

        public override void Unload(TaskData currentTaskData)
        {
            base.Unload(currentTaskData);
        }
    }
}
