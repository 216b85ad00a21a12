/*
 * Drives the collect effect for a picked-up object. Init adds a flash, a spline move toward a
 * target point and a Collect animation to the object's sprite objects, plus a full-screen flash
 * for clues. OnCollectCompleted runs the finish callback once and frees this GameObject back to
 * GameObjectPool. For clues, PauseAnim freezes the Collect animation and opens the clue view until
 * ResumeAnim restores normal speed.
 */
using System;
using UnityEngine;
using UIFX;
using DarkTonic.MasterAudio;

public class AnimatedObjectsInHOScene {
    public Animation[] Animations;
    public ParticleSystem[] fxs;                    
}

public class CollectedObject : MonoBehaviour {
    private const string AnimName = "Collect";

    private Action mFinishedCallback;
    private CreateMeshOutlineFromSprite mCollectedObject;
    private bool mIsClue;

    public void Init (CreateMeshOutlineFromSprite collectedObject, Material flashMat, 
        AnimationClip flashAnim, AnimationClip onCollectAnim, Vector3 translateTo, bool isClue, Action finishCallback = null) {
        mCollectedObject = collectedObject;
        SetFlash(flashMat, flashAnim);
        SetSpline(translateTo);
        SetAnimation(onCollectAnim);
        mIsClue = isClue;
        mFinishedCallback = finishCallback;

        if (mIsClue) {
            HiddenObjectSceneController.PlayFullScreenFlash(mCollectedObject.transform.position);
        }
    }

    private void SetFlash (Material flashMat, AnimationClip flashAnim) {
        Flash flashComponent = mCollectedObject.mHostGameObject.gameObject.GetOrAddComponent<Flash>();
        flashComponent.SetMaterial(flashMat);
        flashComponent.mAnimation = flashAnim;
    }

    private void SetSpline (Vector3 translateTo) {
        SplineTranslation spline = mCollectedObject.mSpriteGameObject.gameObject.GetOrAddComponent<SplineTranslation>();
        spline.Init(translateTo);
    }

    /// <summary>
    /// Any earlier Collect clip is removed before the new one is added, so a component reused from
    /// the pool plays the clip passed to this Init.
    /// </summary>
    private void SetAnimation (AnimationClip onCollectAnim) {
        Animation anim = mCollectedObject.mSpriteGameObject.gameObject.GetOrAddComponent<Animation>();
        if (anim.GetClip(AnimName)) {
            anim.RemoveClip(AnimName);
        }
        anim.AddClip(onCollectAnim, AnimName);
        mCollectedObject.mSpriteGameObject.GetComponent<Animation>().Play(AnimName);
    }

    public void OnCollectCompleted () {
        if (mFinishedCallback != null)
            mFinishedCallback();
        // Cleared after the call so a second completion does not run the callback again.
        mFinishedCallback = null;

        GameObjectPool.Free(gameObject);
    } 

    public void PauseAnim () {
        if (!mIsClue)
            return;

        mCollectedObject.mSpriteGameObject.GetComponent<Animation>()[AnimName].speed = 0;
        HiddenObjectSceneController.ShowClueView(mCollectedObject.GetComponent<ClueObject>());
    }

    public void ResumeAnim () {
        mCollectedObject.mSpriteGameObject.GetComponent<Animation>()[AnimName].speed = 1;
    }
}
