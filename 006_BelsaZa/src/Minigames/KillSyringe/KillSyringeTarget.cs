/*
 * Drives the target ring. Setup positions it, sets its AutoRotate speed and turns on openings from
 * a fixed pool. PushBack slides it away from a hit over 0.1 s and sets IsPushedBack only when that
 * slide ends. Reset clears the flag at once and slides the ring back to its stored start over 0.25
 * s. ShowOpenings replays each opening's animation at a speed set by a given duration.
 */
using System;
using Minigames.KillSyringe;
using UnityEngine;
using UnityEngine.UI;

namespace Minigames.KillSyringe
{
    public class KillSyringeTarget : MonoBehaviour
    {
        private const float PushbackTimeInSeconds = 0.1f;
        private const float ReturnTimeInSeconds = 0.25f;

        #region Serialize Fields

        [SerializeField] private RectTransform mTransform;
        [SerializeField] private LerpTranslate mTranslateComp;
        [SerializeField] private SimpleAngleCollider[] mOpeningsPool;
        [SerializeField] private GameObject mVictoryFX;

        #endregion

        #region Properties

        public bool IsPushedBack { get; set; }
        public SimpleAngleCollider[] Openings { get; set; }

        #endregion

        #region Variables

        private Vector2 mInitialPosition;
        [SerializeField] float mPushbackDistance = 50;

        #endregion

        #region Target setup

        public void Setup(KillSyringeMinigame.RLD RLDData)
        {
            mTransform.anchoredPosition = RLDData.mTargetPosition;
            // The start position is taken in world space after the anchored position is applied.
            // Both PushBack and Reset measure from it.
            mInitialPosition = mTransform.position;

            //Adjust target
            int dir = RLDData.mIsClockwise ? -1 : 1;
            // Clockwise gives a negative speed, so 30 becomes -30.
            GetComponent<AutoRotate>().RotateSpeed = RLDData.mWallRotationSpeed * dir;
            SetupOpenings(RLDData);
        }

        private void SetupOpenings(KillSyringeMinigame.RLD RLDData)
        {
            // The opening count is clamped between 1 and the pool size, so asking for 3 with a
            // pool of 2 gives 2. mPositionOfEntrance needs an entry for each opening used.
            Openings = new SimpleAngleCollider[Mathf.Clamp(RLDData.mAmountOfEntrance, 1, mOpeningsPool.Length)];
            for (int i = 0; i < Openings.Length; ++i)
            {
                Openings[i] = mOpeningsPool[i];
                Openings[i].Angle = RLDData.mPositionOfEntrance[i];
                Openings[i].Size = RLDData.mWallEntranceSize;
                Openings[i].gameObject.SetActive(true);
            }
        }

        #endregion

        public void PushBack(Vector2 direction)
        {
            direction.Normalize();
            // The destination is measured from the start position, not the current one, so
            // repeated hits don't push the target further. Direction (1,0) with distance 50 puts
            // it 50 units left of the start.
            Vector2 destPosition = -direction * mPushbackDistance + mInitialPosition;
            mTranslateComp.Translate(mTransform.position, destPosition, PushbackTimeInSeconds, OnPushbackCompleted);
        }

        public void Reset()
        {
            // Clearing the flag first stops the minigame's Update from calling Reset every frame
            // while the target returns.
            IsPushedBack = false;
            mTranslateComp.Translate(mTransform.position, mInitialPosition, ReturnTimeInSeconds);
        }

        private void OnPushbackCompleted()
        {
            IsPushedBack = true;
        }

        public void ShowOpenings(float duration)
        {
            for (int i = 0; i < Openings.Length; ++i)
            {
                Animation anim = Openings[i].GetComponent<Animation>();
                // Playback speed is 1/duration, so a duration of 0.5 plays the clip twice as fast.
                anim[anim.clip.name].speed = 1 / duration;
                anim.Play();
            }
        }

        public void StopRotation()
        {
            GetComponent<AutoRotate>().RotateSpeed = 0;
        }

        public void ShowVictoryFX(bool active)
        {
            mVictoryFX.SetActive(active);
        }
    }
}
