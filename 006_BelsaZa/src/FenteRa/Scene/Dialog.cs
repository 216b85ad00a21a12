/*
 * Dialog scene controller: keeps the screen awake, opens a loading on entry unless moving from one
 * dialog to another, picks background music from the current dialog and task side, and closes any
 * open loading before the base post-load. On unload it may force the to-be-continued loading
 * screen, then completes the task.
 */
namespace FenteRa.Scene
{
    using System.Collections.Generic;
    
    using ArticyEngine.Structures;
    using CoreEngine.BundleManager;

    using TaskParams;

    using Taldavex;
    using Taldavex.Promise;

    using Adds;
    using ArticyEngine;

    public class Dialog : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "DialogScene";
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
            // Dialog-to-dialog moves skip both the loading screen setup and the loading start.
            if (currentScene is Dialog)
            {
                return base.PreLoad(currentScene);
            }
            LoadingController.SetupNextLoadingScreen(currentScene, this, NavigationController.CurrentTaskData);
            return StartLoadingIfNotLoading().ThenAsync(() => base.PreLoad(currentScene));
        }

        public override IPromise PostLoad(Scenes previousScene)
        {
            // Kill dialogs take priority over the task side; otherwise black-side tasks get the
            // black music and every other side the white music.
            if (DialogHelper.CurrentDialog is KillDialogData)
            {
                PlayMusic("Kill_Room_Loop");
            }
            else if (NavigationController.CurrentTaskData.TaskSide == TaskData.Side.Black)
            {
                PlayMusic("Black_Dial_Music");
            }
            else
            {
                PlayMusic("White_Dial_Music");
            }
            // A CallDepth of zero means no loading is open, so there is nothing to end before the
            // base post-load.
            if (LoadingController.CallDepth == 0)
            {
                return base.PostLoad(previousScene);
            }
            else
            {
                return LoadingController.EndPromise().ThenAsync(() => base.PostLoad(previousScene));
            }
        }

        public override void Unload(TaskData currentTaskData)
        {
            // True when the task's next fragments hold at least one NextCase entry.
            bool launchNextCase = (ArticyWrapper.GetNextFragments(currentTaskData.ArticyObject)[(ushort)StoryConfig.FragmentRef.NextCases] as List<NextCase>).Count > 0;
            // For example, with one next case and LKChapter 2 the to-be-continued screen is
            // forced; at LKChapter 3 or higher the default loading screen stays.
            if(launchNextCase && CaseProgressionUtils.LKChapter < 3)
            {
                LoadingController.ForceSpecificLoading(LoadingController.LoadingScreenType.ToBeContinued);
            }
            base.Unload(currentTaskData);
            GameData.Instance.CompleteTask(currentTaskData);
        }
    }
}
