/*
 * Plays a sequence of up to twelve ResourceTranslationFX icons flying between two points, with a
 * matching sound, and reports progress through optional callbacks. The static entry points create
 * the scene instance on demand and start nothing while a sequence runs; when busy, the first and
 * third overloads run onCompleteBuy at once and the second drops the request.
 * LaunchAnimationSequenceImpl sizes the sequence from the cost and the distance. Each icon, once
 * partway along, calls PlayBuyAnimation to launch the next one, and each arrival calls
 * OnFinishedEachAnim. When arrivals reach the icon count, FinishAnimation clears the busy flag and
 * runs onCompleteBuy.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResourceTranslationFXGenerator : CoreEngine.SceneSingleton<ResourceTranslationFXGenerator>
{
    /// <summary>
    /// Flight time of each icon in seconds, passed to the FX as its length.
    /// </summary>
    private const float DefaultAnimationDuration = 0.6f;

    [SerializeField]
    private GameObject mTranslatorGeneric;

    [SerializeField]
    private Sprite mEnergyIcon;
    [SerializeField]
    private Sprite mSocialCoinsIcon;
    [SerializeField]
    private Sprite mSoftCashIcon;
    [SerializeField]
    private Sprite mStarIcon;
    [SerializeField]
    private Sprite mXPIcon;

    /// <summary>
    /// Shared pool. Icons return themselves to it when they arrive.
    /// </summary>
    [SerializeField]
    private GenericGameObjectPool mPool;

    //Internal
    private Action mOnCompleteBuy = () => { };
    /// <summary>
    /// Receives the resource type and the cumulative amount shown so far, not a per-icon delta.
    /// </summary>
    private Action<ResourceType, int> mFakeResourceChange = (a, b) => { };
    private Action mOnResourceTick = () => { };

    private ResourceType mResourceBuyType;

    private int mSequenceSpriteMaxCount;
    /// <summary>
    /// Upper bound on icons per sequence, and also the number of objects preallocated in Awake.
    /// </summary>
    private int mMaxSpritesPerSequence = 12;
    private int mCost;

    private int mNbAnimLaunched;
    private int mNbAnimFinished;

    private float mLenghtOtherResource = DefaultAnimationDuration;
    private float mResourcePerAnim = 1;
    /// <summary>
    /// Distance cap for scaling the spawn interval, in the same units as the positions.
    /// </summary>
    private float mMaxLength = 600f;
    private float mSpawnInterval;
    private float mStarDelayBeforeAnimationFinish;
    private float mSpawnIntervalMin = 0.8f;
    private float mSpawnIntervalMax = 2f;

    /// <summary>
    /// Set when the first icon launches and cleared only in FinishAnimation.
    /// </summary>
    private bool mAnimationInProgress;

    private Vector3 mStartPos = Vector3.zero;
    private Vector3 mEndPos = Vector3.zero;

    private Vector2 mTargetIconSize = Vector3.zero;

    private Sprite mStartingIcon;
    private RectTransform mStartTransform;

    private bool AnimationInProgress
    {
        get
        {
            return mAnimationInProgress;
        }
    }

    public override void Awake()
    {
        base.Awake();

        mPool.Allocate(mTranslatorGeneric, mMaxSpritesPerSequence);
    }

    public static void LaunchAnimationSequence(ResourceType resourceType, int cost, Vector3 startPosition, Vector3 endPosition, Action onCompleteBuy = null,
                        bool isIncrementing = true, Action<ResourceType, int> fakeResourceChange = null, Action onResourceTick = null, Sprite startingIcon = null, RectTransform startTransform = null)
    {
        InstantiateIfNeeded();

        // Only this overload sets mStartTransform, and it does so even when busy. The other
        // overloads reuse whatever value it last held.
        Instance.mStartTransform = startTransform;

        if (Instance.AnimationInProgress == false)
        {
            // The native pixel size of the resource's sprite becomes the target size the icon
            // scales toward.
            Instance.LaunchAnimationSequenceImpl(Instance.GetNativeIconSize(resourceType), resourceType, cost, startPosition, endPosition, onCompleteBuy,
                isIncrementing, fakeResourceChange, onResourceTick, startingIcon, DefaultAnimationDuration);
        }
        else
        {
            if(onCompleteBuy != null)
            {
                onCompleteBuy();
                Debug.LogWarning("There is already an animation playing, so the action is started immediately.");
            }
        }
    }

    public static void LaunchAnimationSequence(Vector2 targetIconSize, int cost, Vector3 startPosition, Vector3 endPosition, Action onCompleteBuy = null,
                        bool isIncrementing = true, Action<ResourceType, int> fakeResourceChange = null, Action onResourceTick = null, Sprite startingIcon = null, float lengthOtherResources = DefaultAnimationDuration)
    {
        InstantiateIfNeeded();

        if (Instance.AnimationInProgress == false)
        {
            // With ResourceType.None, the icon falls back to the energy sprite unless startingIcon
            // is given, the default sound plays and no trails show. A request made while busy is
            // dropped, and onCompleteBuy never runs.
            Instance.LaunchAnimationSequenceImpl(targetIconSize, ResourceType.None, cost, startPosition, endPosition, onCompleteBuy,
                isIncrementing, fakeResourceChange, onResourceTick, startingIcon, lengthOtherResources);
        }
    }

    public static bool isBusy()
    {
        // Creates no instance. With no instance, nothing can be playing.
        return HasInstance ? Instance.AnimationInProgress : false;
    }

    public static void LaunchAnimationSequence(Vector2 targetIconSize, ResourceType resourceType, int cost, Vector3 startPosition, Vector3 endPosition, Action onCompleteBuy = null,
                        bool isIncrementing = true, Action<ResourceType, int> fakeResourceChange = null, Action onResourceTick = null)
    {
        InstantiateIfNeeded();

        if (Instance.AnimationInProgress == false)
        {
            // Passes no starting icon and uses the default duration.
            Instance.LaunchAnimationSequenceImpl(targetIconSize, resourceType, cost, startPosition, endPosition, onCompleteBuy,
                isIncrementing, fakeResourceChange, onResourceTick);
        }
        else
        {
            if (onCompleteBuy != null)
            {
                onCompleteBuy();
                Debug.LogWarning("There is already an animation playing, so the action is started immediately.");
            }
        }
    }

    private static void InstantiateIfNeeded()
    {
        if (!HasInstance)
        {
            // Loads the prefab holding this component and parents it under the FX canvas.
            CoreEngine.BundleManager.AssetLoader.Instantiate<GameObject>("ResourceTranslator");
            FXCanvas.AddChild(Instance.gameObject);
        }
    }

    private void LaunchAnimationSequenceImpl(Vector2 targetIconSize, ResourceType resourceType, int cost, Vector3 startPosition, Vector3 endPosition, Action onCompleteBuy = null,
                        bool isIncrementing = true, Action<ResourceType, int> fakeResourceChange = null, Action onResourceTick = null, Sprite startingIcon = null, float lengthOtherResources = DefaultAnimationDuration)
    {
        float distance = Vector3.Distance(startPosition, endPosition);

        if (distance > mMaxLength)
            distance = mMaxLength;

        // Distance 0 gives 2, 300 gives 1.4, and 600 or more gives 0.8.
        mSpawnInterval = Mathf.Lerp(mSpawnIntervalMax, mSpawnIntervalMin, distance / mMaxLength);

        mNbAnimLaunched = 0;
        mNbAnimFinished = 0;

        // Mathf.Sign returns 1 for 0, so a zero cost behaves like a positive one.
        float sign = Mathf.Sign(cost);

        mCost = Mathf.Abs(cost);
        // For cost -30: sign is -1, mCost is 30, there are 12 icons at 2.5 each, so
        // mResourcePerAnim is -2.5. Cost 5 gives 5 icons of 1 each, and cost 0 gives one icon of
        // 1.
        mSequenceSpriteMaxCount = Mathf.Clamp(mCost, 1, mMaxSpritesPerSequence);
        mResourcePerAnim = Mathf.Clamp(mCost / (float)mSequenceSpriteMaxCount, 1, float.MaxValue) * sign;
        mTargetIconSize = targetIconSize;
        mStartingIcon = startingIcon;

        mOnCompleteBuy = onCompleteBuy;
        mResourceBuyType = resourceType;
        mOnResourceTick = onResourceTick;

        mStartPos = startPosition;
        mEndPos = endPosition;
        mLenghtOtherResource = lengthOtherResources;

        mFakeResourceChange = fakeResourceChange;

        // PlayBuyAnimation launches the first icon, and each later icon is launched by the
        // previous icon's callback. mResourceBuyType must already be set here because PlaySound
        // reads it.
        StartCoroutine("PlayBuyAnimation");
        PlaySound(isIncrementing);
    }

    private IEnumerator FinishAnimation()
    {
        // Clears the busy flag before onCompleteBuy so that callback can start a new sequence.
        yield return new WaitForSeconds(mStarDelayBeforeAnimationFinish);

        mAnimationInProgress = false;

        if (mOnCompleteBuy != null)
            mOnCompleteBuy();
    }

    public void OnFinishedEachAnim()
    {
        if (mOnResourceTick != null)
            mOnResourceTick();

        mNbAnimFinished++;

        // Arrivals are counted rather than tracked per icon, so the sequence ends once as many
        // have landed as were planned.
        if (mNbAnimFinished >= mSequenceSpriteMaxCount)
        {            
            StartCoroutine("FinishAnimation");
        }
    }

    private void PlayBuyAnimation()
    {
        mAnimationInProgress = true;

        mNbAnimLaunched++;

        // The last icon also calls back, which pushes the count past the icon count and launches
        // nothing.
        if (mNbAnimLaunched <= mSequenceSpriteMaxCount)
        {
            if (mFakeResourceChange != null)
                mFakeResourceChange(mResourceBuyType, (int)Math.Round(mNbAnimLaunched * mResourcePerAnim));
            
            CreateAnimation();
        }
    }

    private void PlaySound(bool isIncrementing)
    {
        // Experience, None and any other type keep this energy sound.
        string soundTitle = "Using_Energy";

        if (mResourceBuyType == ResourceType.Star)
            soundTitle = "Use_Star";
        else if (mResourceBuyType == ResourceType.Energy)
            soundTitle = "Using_Energy";
        else if (mResourceBuyType == ResourceType.Cash)
            soundTitle = "Add_Money_Tail";
        else if (mResourceBuyType == ResourceType.SocialCoins)
            soundTitle = "Add_Coins_Tail";

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(soundTitle, 1f);
    }

    private Sprite GetResourceIcon(ResourceType resourceType)
    {
        switch (resourceType)
        {
            case ResourceType.Energy:
                return mEnergyIcon;
            case ResourceType.Cash:
                return mSoftCashIcon;
            case ResourceType.Experience:
                return mXPIcon;
            case ResourceType.SocialCoins:
                return mSocialCoinsIcon;
            case ResourceType.Star:
                return mStarIcon;
            // Unlisted types, None included, log a warning and fall back to the energy sprite.
            default:
                Debug.LogWarning(string.Format("Sprite for resource [{0}] cannot be found",(resourceType)));
                return mEnergyIcon;
        }
    }

    private Vector2 GetNativeIconSize(ResourceType resourceType)
    {
        Sprite resourceIcon = GetResourceIcon(resourceType);
        // Pixel size of the sprite's area within its texture.
        return new Vector2(resourceIcon.textureRect.width, resourceIcon.textureRect.height);
    }

    private void CreateAnimation()
    {
        var animationObject = mPool.Get(mTranslatorGeneric).transform;

        if (animationObject != null)
        {
            animationObject.position = mStartPos;

            var resourceTranslationFX = animationObject.GetComponent<ResourceTranslationFX>();

            // Resolved once and cached, so every icon of the sequence shares it.
            // LaunchAnimationSequenceImpl resets it for each sequence.
            if(mStartingIcon == null)
                mStartingIcon = GetResourceIcon(mResourceBuyType);

            if (resourceTranslationFX != null)
            {
                // OnFinishedEachAnim is the arrival callback and PlayBuyAnimation the launch-next
                // callback; together they form the chain.
                resourceTranslationFX.InitializeAnimation(mStartingIcon, mStartPos, mEndPos, mTargetIconSize, mLenghtOtherResource, mSequenceSpriteMaxCount,
                    mPool, mStarDelayBeforeAnimationFinish, OnFinishedEachAnim, PlayBuyAnimation, mResourceBuyType, mSpawnInterval, mStartTransform);
            }
        }
    }

}
