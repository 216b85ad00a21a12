/*
 * Marks a GameObject as a focus target that can be looked up by a string ID through
 * HaloTargetManager, and carries the animation and clip name used when it is focused. Start
 * registers it only when the ID is non-empty, OnDestroy always unregisters it, and the Force
 * methods do either on demand.
 */
using System;
using UnityEngine;

public class HaloTarget : MonoBehaviour
{
    [SerializeField] private Animation mAnimation;
    [SerializeField] private string mAnimationName;
    [SerializeField] private string mUniqueID = string.Empty;
    
    public String UniqueID
    {
        get { return mUniqueID; }
        set { mUniqueID = value; }
    }
    
    public  Animation FocusAnimation
    {
        get { return mAnimation; }
        set { mAnimation = value; }
    }

    public string FocusAnimationName
    {
        get { return mAnimationName; }
        set { mAnimationName = value; }
    }

    private void Start()
    {
        if (!String.IsNullOrEmpty(mUniqueID))
        {
            HaloTargetManager.RegisterTarget(this);
        }
    }

    private void OnDestroy()
    {
        HaloTargetManager.UnregisterTarget(this);
    }

    public void ForceRegister()
    {
        HaloTargetManager.RegisterTarget(this);
    }

    public void ForceUnregister()
    {
        HaloTargetManager.UnregisterTarget(this);
    }
}
