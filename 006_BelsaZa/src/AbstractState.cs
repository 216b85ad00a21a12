/*
 * Base state component whose OnInit, OnEnter and OnLeave set the protected currentState to
 * Initialized, Running and Inactive. Overrides may hold Entering or Leaving instead, and
 * DialogStateMachine waits those out before finishing a transition.
 */
using UnityEngine;

public abstract class AbstractState : MonoBehaviour
{
    public enum State
    {
        Uninitialized,
        Initializing,
        Initialized,
        Entering,
        Running,
        Leaving,
        Inactive,
        Error
    }

    protected State currentState;

    public State state => currentState;

    public virtual void OnInit()
    {
        currentState = State.Initialized;
    }

    public virtual void OnEnter()
    {
        currentState = State.Running;
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnFixedUpdate()
    {
    }

    public virtual void OnLeave()
    {
        currentState = State.Inactive;
    }
}
