/*
 * Starts the swap intro, with Finish as its completion callback, when the scene is a Swap game;
 * any other type finishes at once.
 */
using UnityEngine;

public class State_SwapIntro : BaseUILogic
{
    [SerializeField]
    private HiddenObjectSceneController mController;

    public override void EnterState()
    {
        base.EnterState();
        if (HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.Swap)
        {
            HiddenObjectSceneController.StartSwapIntro(Finish);
        }
        else
        {
            Finish();
        }
    }
}
