/*
 * Holds the score screen until the player quits it. Normally it shows the bottom buttons and
 * fortune wheel and finishes on QuitScoreScreen, but during an unfinished FTUE with
 * SkipScoreScreen set it finishes at once.
 */
using UnityEngine;

public class State_IdleScoreScreen : BaseUILogic
{
    [SerializeField]
    private HiddenObjectSceneController mHoController;

    [SerializeField]
    private ScoreScreenController mScoreScreenController;

    public override void EnterState()
    {
        if (!FTUEUtils.IsFtueCompleted && FTUEUtils.FTUEData.SkipScoreScreen.Get())
        {
            base.EnterState();
            Finish();
        }
        else
        {
            mScoreScreenController.ShowBottomButtons();
            mScoreScreenController.ShowFortuneWheel();
            mScoreScreenController.QuitScoreScreen += Finish;
            base.EnterState();
        }
    }

    public override void ExitState()
    {
        // Unsubscribing keeps repeated entries from stacking Finish handlers.
        mScoreScreenController.QuitScoreScreen -= Finish;
        base.ExitState();
    }
}
