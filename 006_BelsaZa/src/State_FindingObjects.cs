/*
 * Runs the object-finding phase of a hidden-object round. On entry it waits one frame, then
 * registers for find, collect-finish and swap events plus the time-attack timeout, and splits the
 * target count into words shown now and objects activated later. Each found object is counted so
 * the timer stops at the target. Each finished collection activates a held-back object and ends
 * the round once enough are found. The ending paths go through EndTheHO, which sets the shared
 * GameEnded flag before finishing. Cheat menu actions can change difficulty before the first find.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class State_FindingObjects : BaseUILogic
{
    [SerializeField]
    private HiddenObjectSceneController mController;
    [SerializeField]
    private Text mDescription;

    /// <summary>
    /// Incremented per found object in OnObjectJustFound and used only to decide when to stop the
    /// timer and lock GUI input.
    /// </summary>
    int mTotalObjectFound;
    /// <summary>
    /// Objects still to be activated one at a time after the initial batch; decremented in
    /// OnObjectCollected.
    /// </summary>
    int mRemainingObjectToActivate;
    /// <summary>
    /// Starts at 10 but is replaced by the controller's count in DelayedInit and ChangeDifficulty.
    /// </summary>
    int mTotalObjectToFind = 10;

    public override void EnterState()
    {
        if (NavigationController.HasInstance)
        {
            if (mDescription != null && NavigationController.IsFlowTool)
            {
                mDescription.text = NavigationController.CurrentTaskData.Description;
            }
        }
        mController.NotifyStartFindingObject();


        StartCoroutine(DelayedInit());

        base.EnterState();
    }

    private IEnumerator DelayedInit()
    {
        // Registration and counting wait until the end of the frame, so they happen after
        // base.EnterState has already run.
        yield return new WaitForEndOfFrame();

        HiddenObjectSceneController.RegisterSwapFinished(OnSwapFinished);
        HiddenObjectSceneController.RegisterToObjectCollectFinishCallback(OnObjectCollected);
        HiddenObjectSceneController.RegisterToObjectCollectedCallback(OnObjectJustFound);

        if (mController.mGameType == HiddenObjectSceneController.GameType.TimeAttack)
        {

            mController.SceneModel.OnTimeEnd += OnTimeIsUp;
        }

        mTotalObjectToFind = mController.GetHiddenObjectToFind();

        // Example: a LabelCount of 6 with 10 objects to find gives 6 shown at once and 4 held
        // back; with 4 to find, 4 are shown and none are held back.
        int objetcsToSelect = Mathf.Min(HiddenObjectSceneController.LabelCount, mTotalObjectToFind);


        mRemainingObjectToActivate = Mathf.Clamp(mTotalObjectToFind - objetcsToSelect, 0, mTotalObjectToFind);
        // Swap mode and the BulletTime booster skip this initial word setup.
        if (mController.mGameType != HiddenObjectSceneController.GameType.Swap
            && !BoosterData.isEnabled(BoosterType.BulletTime))
        {
            mController.InitializeFirstsWords(objetcsToSelect);
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();
    }

    public void OnEnable()
    {
        CheatMenu.AddAction("hoDiff1", "Difficulty 1", KeyCode.Alpha1, () =>
        {
            ChangeDifficulty(0);
        });
        CheatMenu.AddAction("hoDiff2", "Difficulty 2", KeyCode.Alpha2, () =>
        {
            ChangeDifficulty(1);
        });
        CheatMenu.AddAction("hoDiff3", "Difficulty 3", KeyCode.Alpha3, () =>
        {
            ChangeDifficulty(2);
        });
        CheatMenu.AddAction("hoDiff4", "Difficulty 4", KeyCode.Alpha4, () =>
        {
            ChangeDifficulty(3);
        });
        CheatMenu.AddAction("hoDiff5", "Difficulty 5", KeyCode.Alpha5, () =>
        {
            ChangeDifficulty(4);
        });
        CheatMenu.AddAction("hoDiff6", "Difficulty 6", KeyCode.Alpha6, () =>
        {
            ChangeDifficulty(5);
        });
        CheatMenu.AddAction("hoDiff7", "Difficulty 7", KeyCode.Alpha6, () =>
        {
            ChangeDifficulty(6);
        });
        CheatMenu.AddAction("hoDiffMax", "Difficulty Max", KeyCode.Alpha7, () =>
        {
            ChangeDifficulty(99);
        });
        CheatMenu.AddAction("DisplayHiddenObject", KeyCode.Alpha8, () =>
        {
            // Acts only once and only in Minigame mode; it forces the maximum difficulty before
            // displaying the sorted hidden objects.
            if (!HiddenObjectSceneController.DisplaySortedHiddenObjectCheat
                && mController.mGameType == HiddenObjectSceneController.GameType.Minigame)
            {
                ChangeDifficulty(99);

                HiddenObjectSceneController.DisplaySortedHiddenObjectCheat = true;
                HiddenObjectSceneController.InitializeSortedHiddenObjectsCheat();
            }
        });
    }

    /// <summary>
    /// Removes each cheat action added in OnEnable, by the same keys.
    /// </summary>
    public void OnDisable()
    {
        CheatMenu.RemoveItem("hoDiff1");
        CheatMenu.RemoveItem("hoDiff2");
        CheatMenu.RemoveItem("hoDiff3");
        CheatMenu.RemoveItem("hoDiff4");
        CheatMenu.RemoveItem("hoDiff5");
        CheatMenu.RemoveItem("hoDiff6");
        CheatMenu.RemoveItem("hoDiff7");
        CheatMenu.RemoveItem("hoDiffMax");
        CheatMenu.RemoveItem("DisplayHiddenObject");
    }

    private void ChangeDifficulty(int difficulty)
    {
        // Difficulty can change only before any object is found and while the sorted display cheat
        // is off, because the counts below are recomputed from scratch.
        if (mController.GetFoundObject() > 0 || HiddenObjectSceneController.DisplaySortedHiddenObjectCheat)
        {
            return;
        }

        mController.CheatChangeStars(difficulty);
        mTotalObjectToFind = mController.GetHiddenObjectToFind();

        int objetcsToSelect = Mathf.Min(HiddenObjectSceneController.LabelCount, mTotalObjectToFind);

        mRemainingObjectToActivate = Mathf.Clamp(mTotalObjectToFind - objetcsToSelect, 0, mTotalObjectToFind);
    }

    public override void ExitState()
    {
        // Makes all hidden objects unavailable so none can be picked once the phase is left.
        mController.ToggleAllHiddenObjectsAvailibility(false);

        HiddenObjectSceneController.UnregisterToObjectCollectFinishCallback(OnObjectCollected);
        HiddenObjectSceneController.UnregisterToObjectCollectedCallback(OnObjectJustFound);

        mController.SceneView.GetComponent<Canvas>().sortingLayerName = "OverEverythings";

        mController.NotifyFindingObjectCompleted();
        base.ExitState();
    }


    public void OnObjectJustFound(HiddenObject foundObject)
    {
        mTotalObjectFound++;
        // Reaching the target on the find event locks GUI input and stops the timer early; the
        // round itself ends later in OnObjectCollected.
        if (mTotalObjectFound >= mTotalObjectToFind)
        {
            LockInputManager.DisableGUIInput(false);
            mController.SceneModel.StopTimer();
        }
    }

    public void OnObjectCollected(HiddenObject collectedObject)
    {
        // Each finished collection brings one held-back object into play until none remain.
        if (mRemainingObjectToActivate > 0)
        {
            mController.ActivateARandomHiddenObject();
            mRemainingObjectToActivate--;
        }

        // Compares the controller's own ObjectsFound count, not mTotalObjectFound.
        if (mController.ObjectsFound >= mTotalObjectToFind)
        {
            EndTheHO();
        }
    }

    public void OnSwapFinished()
    {
        EndTheHO();
    }

    void OnTimeIsUp()
    {
        mController.SceneModel.StopTimer();
        // GameEnded stops a second ending when time runs out after the last object has already
        // ended the round.
        if (!HiddenObjectSceneController.GameEnded)
        {
            LockInputManager.DisableGUIInput(false);
            EndTheHO();
        }
    }

    private void EndTheHO()
    {
        // OnTimeIsUp reads this static flag to skip ending the round again.
        HiddenObjectSceneController.GameEnded = true;

        Finish();
    }
}
