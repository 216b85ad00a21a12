/*
 * Clears the FTUE SkipScoreScreen flag when it is set, saves that change, and finishes the state
 * straight away on entry.
 */
using UnityEngine;
using TaldavexDexterApi;

public class State_CloseScoreScreen : BaseUILogic
{
    public override void EnterState()
    {
        base.EnterState();

        if (FTUEUtils.FTUEData.SkipScoreScreen.Get())
        {
            FTUEUtils.FTUEData.SkipScoreScreen.Set(false);
            TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
        }

        Finish();
    }
}
