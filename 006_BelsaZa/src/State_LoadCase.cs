/*
 * EnterState is overridden with an empty body, so entering this state does nothing, not even the
 * base EnterState.
 */
using ArticyEngine;
using BelsaZa;
using CoreEngine;
using CoreEngine.BundleManager;
using Taldavex;
using Taldavex.Promise;
using static ArticyEngine.ArticyWrapper;
public class State_LoadCase : BaseUILogic
{
    public override void EnterState()
    {
    }
}
