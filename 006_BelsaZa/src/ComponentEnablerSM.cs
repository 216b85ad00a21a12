/*
 * A state machine over groups of components: each named state enables its listed components on
 * entry and disables them on exit, and ChangeState switches between states by name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ComponentEnablerState
{
    public string stateName;
    [HeavyDutyInspector.ComponentSelection]
    [SerializeField]
    List<NamedMonoBehaviour> stateComponents;

    public void OnEnter()
    {
        foreach (NamedMonoBehaviour component in stateComponents)
        {
            component.enabled = true;
        }
    }

    public void OnLeave()
    {
        foreach (NamedMonoBehaviour component in stateComponents)
        {
            component.enabled = false;
        }
    }
}

public class ComponentEnablerSM : MonoBehaviour
{
    public List<ComponentEnablerState> states;

    Dictionary<string, ComponentEnablerState> statesDict;

    /// <summary>
    /// Starts on a name that matches no state unless one is named Invalid.
    /// </summary>
    string currentState = "Invalid";

    void Awake()
    {
        // Dictionary.Add throws on a duplicate or null state name, so state names must be unique
        // and set.
        statesDict = new Dictionary<string, ComponentEnablerState>();
        foreach (ComponentEnablerState state in states)
        {
            statesDict.Add(state.stateName, state);
        }
    }

    public void ChangeState(string newState)
    {
        // Unknown names are still recorded, so switching to one disables the old state and enables
        // nothing. Switching to the current state disables and then re-enables its components.
        if(statesDict.ContainsKey(currentState))
        {
            statesDict[currentState].OnLeave();
        }

        currentState = newState;

        if (statesDict.ContainsKey(currentState))
        {
            statesDict[currentState].OnEnter();
        }
    }


}
