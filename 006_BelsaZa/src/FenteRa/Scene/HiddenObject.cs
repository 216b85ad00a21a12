/*
 * Hidden-object scene controller. When DisableHO is set, the scene resolves to the case scene's
 * Unity scene, and PreLoad completes the current task instead of playing it, also completing the
 * next queued task if that one is hidden-object data. In every case it keeps the screen awake and
 * opens a loading if none is running.
 */
namespace FenteRa.Scene
{
    using CoreEngine.BundleManager;

    using TaskParams;

    using Taldavex;
    using Taldavex.Promise;

    using Adds;

    public class HiddenObject : Scenes
    {
        public bool DisableHO { get; set; }

        public override string UnityScene
        {
            get
            {
                return DisableHO ? CaseScene.UnityScene : "HiddenObjectScene";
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
            if (DisableHO)
            {
                GameData.Instance.CompleteTask(NavigationController.CurrentTaskData);
                // The popped task is only consumed when it is another hidden-object task; any
                // other task is added back to the queue's TasksData list.
                var task = NavigationController.QueuedTasks.Pop();
                if(task is BaseHiddenObjectSceneData)
                    GameData.Instance.CompleteTask(task);
                else
                    NavigationController.QueuedTasks.TasksData.Add(task);
                
            }
            
            LoadingController.SetupNextLoadingScreen(currentScene, this, NavigationController.CurrentTaskData);
            CurrentMusic = string.Empty; //So we play music on next PlayMusic

            return StartLoadingIfNotLoading().ThenAsync(() => base.PreLoad(currentScene));
		}

        public override void Unload(TaskData currentTaskData)
		{
			base.Unload(currentTaskData);
		}
    }
}
