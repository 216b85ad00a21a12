using UnityEngine;

/// <summary>
/// A simple script that allows a trigger to be triggered from an animator.
/// </summary>
public class AnimatorTriggerOnEnable : MonoBehaviour
{
    /// <summary>
    /// Name of the trigger, by default none is set. Overwrite this in child
    /// classes in order to set it.
    /// </summary>
    protected virtual string TriggerName
    {
        // The base class yields an empty trigger name, so it needs a subclass that supplies a real
        // one.
        get { return string.Empty; }
    }

    /// <summary>
    /// The trigger fires on each enable, and Trigger fires it again on demand. Both calls need an
    /// Animator on this object.
    /// </summary>
    private void OnEnable()
    {
        GetComponent<Animator>().SetTrigger(TriggerName);
    }

    public void Trigger()
    {
        GetComponent<Animator>().SetTrigger(TriggerName);
    }
}
