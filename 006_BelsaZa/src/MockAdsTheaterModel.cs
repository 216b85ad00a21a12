/*
 * Lets theater state be switched by hand: the constructor spawns a GameObject whose
 * MockAdsTheaterModelBehaviour shows buttons that call ActivateTheater and DeactivateTheater.
 */
using UnityEngine;
using BelsaZa;
using System;

public sealed class MockAdsTheaterModel : AdsTheaterModel
{
    private GameObject mMockBehaviour;

    public MockAdsTheaterModel()
    {
        if (mMockBehaviour == null)
        {
            mMockBehaviour = new GameObject("MockAdsBehaviour");
            // Model must be set here, since the behaviour's buttons dereference it on every GUI
            // pass.
            mMockBehaviour.AddComponent<MockAdsTheaterModelBehaviour>().Model = this;
        }
    }

    private void OnDestroy()
    {
        if (mMockBehaviour != null)
        {
            UnityEngine.Object.DestroyImmediate(mMockBehaviour);
            mMockBehaviour = null;
        }
    }

    public void ActivateTheater()
    {
        mActivateTheater();
    }

    public void DeactivateTheater()
    {
        mDeactivateTheater();
    }
}
