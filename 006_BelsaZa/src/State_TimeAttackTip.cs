/*
 * For time-attack scenes, shows the intro view built from the scene's time cap, with Finish as its
 * callback; other game types finish straight away. Leaving the state calls
 * LockInputManager.DisableGUIInput(false).
 */
using BelsaZa;
using UnityEngine;

using System;

public class State_TimeAttackTip : BaseUILogic
{
    [SerializeField]
    private HiddenObjectSceneController mController;

    public override void EnterState()
    {
        base.EnterState();
        if (mController.mGameType == HiddenObjectSceneController.GameType.TimeAttack)
        {
            float time = mController.SceneModel.TimeAttackTimeCap;
            // The time label is set to zero before the intro view opens.
            mController.SceneView.SetTimeLabel(0f, true, true, 0);
            GUIManager.ShowUI<TimeAttackIntroView>(new TimeAttackIntroModel(time, Finish, mController), () => { return; }, false, null, true, false, true).Done();
        }
        else
        {
            Finish();
        }
        
    }

    private static Action fne = delegate { return; };

    public override void ExitState()
    {
        base.ExitState();
        LockInputManager.DisableGUIInput(false);
    }
}
