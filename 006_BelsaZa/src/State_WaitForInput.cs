/// <summary>
/// Finishes immediately on entry, without calling the base EnterState.
/// </summary>
public class State_WaitForInput : BaseUILogic
{
    public override void EnterState()
    {
        Finish();
    }
}
