using UnityEngine;
using System;

/// <summary>
/// Persists across scene loads and forwards each frame's Update to whatever OnUpdate holds.
/// </summary>
public class TimeSimulator : MonoBehaviour
{
    public Action OnUpdate;

    private void Awake()
    {
        DontDestroyOnLoad(this);		
    }

	// Update is called once per frame
	void Update ()
    {
        if (OnUpdate != null)
            OnUpdate();
    }
}
