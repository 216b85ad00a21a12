/// <summary>
/// This class solely serves the purpose of discoverability within unity.
/// Using a class like this, we can just attach this mono behaviours to our
/// object and no longer need to remember the amount of different strings we
/// can pass to trigger our animators.
/// </summary>
public class ButtonWiggle : AnimatorTriggerOnEnable
{
    protected override string TriggerName
    {
        // This must match a trigger parameter name in the attached Animator.
        get { return "Wiggle"; }
    }
}
