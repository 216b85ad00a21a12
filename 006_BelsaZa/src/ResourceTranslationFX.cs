/*
 * Animates one pooled UI icon flying from a start point to a target along a curve through a point
 * set below their midpoint, while shrinking it linearly toward a target size. InitializeAnimation
 * must run on each reuse: it resets the per-flight state. Update then advances a normalized time
 * from 0 to 1 over the given length. Partway through the flight it fires the launch-next callback
 * once so the caller can chain the following icon. On arrival it hides the icon, fires the
 * completion callback and gives its GameObject back to the pool it was handed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResourceTranslationFX : MonoBehaviour
{
    /// <summary>
    /// Trail objects, switched on only when the bought resource is Star.
    /// </summary>
    [SerializeField]
    private GameObject mBlueLight1;
    [SerializeField]
    private GameObject mBlueLight2;
    [SerializeField]
    private Image mIcon;

    private Action mOnLaunchNextAnimation;
    private Action mOnCompleteAnimation;

    private GenericGameObjectPool mPool;

    private Vector3 mTargetPosition;
    private Vector3 mStartPosition;
    private Vector3 mMiddlePosition;

    private Vector2 mRatioSize;
    private Vector2 mStartSize;

    private float mLength = 1.0f;
    private float mSpawnInterval = 1.0f;


    /// <summary>
    /// Guards the launch-next callback so it fires at most once per flight.
    /// </summary>
    private bool mLaunchNextOne;

    private bool isPlaying;

    private int mNBMaxObjectPerTime;
    /// <summary>
    /// Normalized progress of the flight: 0 at the start, and 1 or slightly more on the final
    /// frame.
    /// </summary>
    private float mTime;

    private const float TranslationYOffsetPercent = 0.75f;

    public void InitializeAnimation(Sprite resourceIcon, Vector3 startPosition, Vector3 targetPosition, Vector2 targetSize, float lenght, int maxObjectsPerTime, GenericGameObjectPool pool, float waitBeforeFinishAnimation, Action callbackEndAnimation, Action callbackLauncheNext, ResourceType buyResourceType, float spawnInterval, RectTransform startTransform)
    {
        mSpawnInterval = spawnInterval;
        // Reset here because a pooled object comes back still holding the previous flight's
        // values.
        mTime = 0;
        mIcon.sprite = resourceIcon;
        //In case we want the animation to behave to a certain icon size we have to set it afterwards
        if (startTransform != null)
            mIcon.rectTransform.sizeDelta = startTransform.sizeDelta;
        else mIcon.SetNativeSize();

        // Trails are switched off first so an object reused after a Star flight does not keep
        // them. They are switched on again below only for Star.
        if (mBlueLight1 != null) mBlueLight1.SetActive(false);
        if (mBlueLight2 != null) mBlueLight2.SetActive(false);

        mLaunchNextOne = false;

        // Read after the size is set above, so the shrink starts from the caller's size or the
        // sprite's native size.
        mStartSize = mIcon.rectTransform.sizeDelta;
        mLength = lenght;
        mNBMaxObjectPerTime = maxObjectsPerTime;
        // Works out to mStartSize minus targetSize, the total shrink. For example, a start of
        // 100x100 and a target of 40x40 give 60x60.
        mRatioSize = new Vector2((1.0f - targetSize.x / mStartSize.x) * mStartSize.x, (1.0f - targetSize.y / mStartSize.y) * mStartSize.y);

        mStartPosition = startPosition;
        mTargetPosition = targetPosition;
        mMiddlePosition = GetMiddlePoint();

        transform.localScale = Vector3.one;

        mPool = pool;
        mOnLaunchNextAnimation = callbackLauncheNext;
        mOnCompleteAnimation = callbackEndAnimation;

        if (buyResourceType == ResourceType.Star)
        {
            if (mBlueLight1 != null)
                mBlueLight1.SetActive(true);
            else Debug.LogWarning("Lack first Trail attached to the script");

            if (mBlueLight2 != null)
                mBlueLight2.SetActive(true);
            else Debug.LogWarning("Lack second Trail attached to the script");
        }

        if (mIcon == null)
        {
            Debug.LogError("No Raw Image attached to this script");
            return;
        }

        mIcon.enabled = true;

        isPlaying = true;
    }

    private void Update()
    {
        if (isPlaying)
        {            
            // With a length of 0.6 s at 60 fps, each frame adds about 0.028.
            mTime += Time.deltaTime / mLength;
            var pos = Bezier.Bezier2D(mStartPosition, mMiddlePosition, mTargetPosition, mTime);

            transform.position = new Vector3(pos.x, pos.y, 0.0f);

            // Linear shrink. With a start of 100 and a ratio of 60, the size is 70 at mTime 0.5
            // and 40 at 1.
            mIcon.rectTransform.sizeDelta = mStartSize - mTime * mRatioSize;
            LaunchNextAnim();

            if (IsAnimationFinished())
            {
                // Cleared before the coroutine starts so it starts only once. The position snaps
                // to the target because mTime may have passed 1.
                isPlaying = false;
                transform.position = mTargetPosition;
                StartCoroutine("EndAnimation");
            }
        }
    }

    private Vector3 GetMiddlePoint()
    {
        Vector3 middleMainVec = Vector2.Lerp(mStartPosition, mTargetPosition, 0.5f);
        middleMainVec.z = 0;
        Vector3 middleVec = Vector3.zero;
        // The point is lowered by 75% of the difference between the absolute y values, and the
        // -Abs keeps it lowered whichever way the icon travels. For example, start y 100 and
        // target y 500 give an offset of -300, so the midpoint y of 300 becomes 0.
        middleVec.y -= (Mathf.Abs(mTargetPosition.y) - Mathf.Abs(mStartPosition.y)) * TranslationYOffsetPercent;
        middleVec.y = -Mathf.Abs(middleVec.y);
        middleMainVec += middleVec;
        return middleMainVec;
    }

    private bool IsAnimationFinished()
    {
        return mTime >= 1.0f;
    }

    private void LaunchNextAnim()
    {
        // The threshold is in normalized time. A spawn interval of 1.4 over 12 objects gives about
        // 0.117, so the next icon starts after roughly 12% of this flight.
        if (!mLaunchNextOne && (mTime >= mSpawnInterval / mNBMaxObjectPerTime))
        {
            mOnLaunchNextAnimation.Invoke();
            mLaunchNextOne = true;
        }
    }

    private IEnumerator EndAnimation()
    {
        // Waits for the end of the frame so the arrival position is drawn before the icon is
        // hidden. Completion runs before the object re-enters the pool.
        yield return new WaitForEndOfFrame();
        mIcon.enabled = false;
        mOnCompleteAnimation.Invoke();

        mPool.Add(gameObject);

        yield return null;
    }
}
