/*
 * Adds nothing to BaseUILogic: entering this state runs only the base EnterState.
 */
using UnityEngine;
using Taldavex.Promise;

public class State_InitializeWorldMap : BaseUILogic
{
    public override void EnterState()
    {
        base.EnterState();

    }
   
}
