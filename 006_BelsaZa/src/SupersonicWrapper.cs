/*
 * Bridges a Supersonic ad agent to the game for interstitials, rewarded videos and an offerwall.
 * Awake publishes the component as the static Instance and keeps it across scene loads. Start
 * starts the agent, and OnEnable and OnDisable attach and detach the SDK event handlers. Each ad
 * kind needs its static Init call, after which SDK availability callbacks update the ready flags.
 * Game code subscribes through the static events, or passes callbacks to ShowOfferwall and
 * GetOfferwallCredits; the handlers invoke these when the SDK reports back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SupersonicWrapper : MonoBehaviour
{
    /// <summary>
    /// Forwards subscriptions to the live Instance. A handler added while Instance is null is
    /// dropped without error, so callers must subscribe after Awake has run.
    /// </summary>
    public static event Action OnRewardVideoEvent
    {
        add
        {
            if (Instance != null)
            {
                Instance.mOnRewardVideoEvent += value;
            }
        }
        remove
        {
            if (Instance != null)
            {
                Instance.mOnRewardVideoEvent -= value;
            }
        }
    }

    /// <summary>
    /// Forwards subscriptions the same way as OnRewardVideoEvent. It fires when a rewarded video
    /// closes, or when ShowRewardVideo finds no video to play.
    /// </summary>
    public static event Action OnRewardVideoClosed
    {
        add
        {
            if (Instance != null)
            {
                Instance.mOnRewardVideoClosed += value;
            }
        }
        remove
        {
            if (Instance != null)
            {
                Instance.mOnRewardVideoClosed -= value;
            }
        }
    }

    /// <summary>
    /// Set in Awake; if several of these components wake, the last one wins.
    /// </summary>
    public static SupersonicWrapper Instance { get; set; }
    /// <summary>
    /// These flags are written only by SDK callbacks: interstitial and video availability, and
    /// offerwall init success. Nothing here ever clears IsOfferwallReady.
    /// </summary>
    public bool IsInterstitialReady { get; set; }
    public bool IsRewardVideoReady { get; set; }
    public bool IsOfferwallReady { get; set; }

    /// <summary>
    /// The delegates start as empty lambdas, so the handlers can invoke them without subscribers
    /// and without a null check.
    /// </summary>
    private event Action mOnRewardVideoEvent = () => { };
    private event Action mOnRewardVideoClosed = () => { };
    /// <summary>
    /// Offerwall callbacks are single-use. Each handler runs the accumulated delegate once and then
    /// replaces it with an empty one, so a queued callback fires at most once.
    /// </summary>
    private Action mOnCloseOfferwall = () => { };
    private Action<Dictionary<string, object>> mOnOfferwallCreditsSuccess = (a) => { };
    private Action<string> mOnOfferwallCreditsFailed = (a) => { };

    private const string ApplicationKey = "YOUR_SUPERSONIC_APP_KEY";

    public void Awake()
    {
        Instance = this;
        // Keeps the object alive across scene changes, and with it the SDK subscriptions made in
        // OnEnable.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        Supersonic.Agent.start();
    }

    /// <summary>
    /// Each subscription here is mirrored in OnDisable, so a disabled or destroyed wrapper leaves
    /// no handlers on the static SDK events.
    /// </summary>
    void OnEnable()
    {
        /************* Interstitial API *************/
        SupersonicEvents.onInterstitialAvailabilityEvent += InterstitialAvailabilityEvent;
        SupersonicEvents.onInterstitialInitSuccessEvent += InterstitialInitSuccessEvent;
        SupersonicEvents.onInterstitialInitFailEvent += InterstitialInitFailEvent;

        /************* RewardedVideo API *************/
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;

        /************* Offerwall API *************/
        SupersonicEvents.onOfferwallInitSuccessEvent += OfferwallInitSuccessEvent;
        SupersonicEvents.onOfferwallInitFailEvent += OfferwallInitFailEvent;
        SupersonicEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
        SupersonicEvents.onGetOfferwallCreditsFailEvent += GetOfferwallCreditsFailEvent;
        SupersonicEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
    }

    void OnDisable()
    {
        /************* Interstitial API *************/
        SupersonicEvents.onInterstitialAvailabilityEvent -= InterstitialAvailabilityEvent;
        SupersonicEvents.onInterstitialInitSuccessEvent -= InterstitialInitSuccessEvent;
        SupersonicEvents.onInterstitialInitFailEvent -= InterstitialInitFailEvent;

        /************* RewardedVideo API *************/
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;

        /************* Offerwall API *************/
        SupersonicEvents.onOfferwallInitSuccessEvent -= OfferwallInitSuccessEvent;
        SupersonicEvents.onOfferwallInitFailEvent -= OfferwallInitFailEvent;
        SupersonicEvents.onOfferwallAdCreditedEvent -= OfferwallAdCreditedEvent;
        SupersonicEvents.onGetOfferwallCreditsFailEvent -= GetOfferwallCreditsFailEvent;
        SupersonicEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
    }

    /// <summary>
    /// Forwards application pause and resume to the agent.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            Supersonic.Agent.onPause();
        }
        else
        {
            Supersonic.Agent.onResume();
        }
    }

    #region Intersitial

    public static void InitInterstitial()
    {
        // Passes the application key and the shared context's device identifier to the agent.
        Supersonic.Agent.initInterstitial(ApplicationKey, TaldavexSingleton.Context.DeviceIdentifier);
    }

    private void InterstitialInitSuccessEvent()
    {
        Debug.Log("Successfully initialized Supersonic Interstitials");
    }

    private void InterstitialInitFailEvent(SupersonicError error)
    {
        Debug.LogWarning("Failed to init Supersonic Interstitials, code :  " + error.getCode() + ", description : " + error.getDescription());
    }

    private void InterstitialAvailabilityEvent(bool canShowAd)
    {
        IsInterstitialReady = canShowAd;
    }

    public static void DisplayInterstitial()
    {
        // Asks the agent directly instead of reading IsInterstitialReady; when nothing is
        // available, the call does nothing.
        if (Supersonic.Agent.isInterstitialAdAvailalbe())
        {
            Supersonic.Agent.showInterstitial();
        }
    } 

    #endregion

    #region RewardedVideos

    public static void InitRewardVideos()
    {
        Supersonic.Agent.initRewardedVideo(ApplicationKey, TaldavexSingleton.Context.DeviceIdentifier);
    }

    private void RewardedVideoInitSuccessEvent()
    {
        Debug.Log("Successfully initialized Supersonic Reward Video");
    }

    private void RewardedVideoInitFailEvent(SupersonicError error)
    {
        Debug.LogWarning("Failed to init Supersonic Reward Videos, code :  " + error.getCode() + ", description : " + error.getDescription());
    }

    private void VideoAvailabilityChangedEvent(bool available)
    {
        IsRewardVideoReady = available;
    }

    private void RewardedVideoAdRewardedEvent(SupersonicPlacement obj)
    {
        // Subscribers learn only that a reward was earned, not which placement or amount.
        mOnRewardVideoEvent();
    }

    private void RewardedVideoAdClosedEvent()
    {
        if (mOnRewardVideoClosed != null)
        {
            mOnRewardVideoClosed();
        }
    }

    public static void ShowRewardVideo()
    {
        if (Supersonic.Agent.isRewardedVideoAvailable())
        {
            Supersonic.Agent.showRewardedVideo("DefaultRewardedVideo");
        }
        else
        {
            // With no video to play, the close handler runs directly, so listeners waiting for the
            // video to end still continue; no reward event fires in this case.
            Instance.RewardedVideoAdClosedEvent();
        }
    }

    #endregion

    #region OfferWalls

    public static void InitOfferwall()
    {
        Supersonic.Agent.initOfferwall(ApplicationKey, TaldavexSingleton.Context.DeviceIdentifier);
    }

    private void OfferwallInitSuccessEvent()
    {
        // Readiness is set once on init success, not from an availability event.
        IsOfferwallReady = true;
        Debug.Log("Successfully initialized Supersonic OfferWall");
    }

    private void OfferwallInitFailEvent(SupersonicError error)
    {
        Debug.LogWarning("Failed to init Supersonic OfferWall,  code :  " + error.getCode() + ", description : " + error.getDescription());
    }

    private void OfferwallClosedEvent()
    {
        if (mOnCloseOfferwall != null)
        {
            Debug.Log("Supersonic Closed Offerwall");
            mOnCloseOfferwall();
            mOnCloseOfferwall = () => { };
        }
    }

    private void OfferwallAdCreditedEvent(Dictionary<string, object> dict)
    {
        if (mOnOfferwallCreditsSuccess != null)
        {
            mOnOfferwallCreditsSuccess(dict);
            mOnOfferwallCreditsSuccess = (a) => { };
        }
    }

    private void GetOfferwallCreditsFailEvent(SupersonicError error)
    {
        if (mOnOfferwallCreditsFailed != null)
        {
            mOnOfferwallCreditsFailed(error.ToString());
            mOnOfferwallCreditsFailed = (a) => { };
        }
    }

    public static void ShowOfferwall(Action onClose)
    {
        if (Instance != null)
        {
            // The callback is queued even when no offerwall is available, and it then waits for
            // the next close event.
            Instance.mOnCloseOfferwall += onClose;
        }

        if (Supersonic.Agent.isOfferwallAvailable())
        {
            Supersonic.Agent.showOfferwall();
        }
    }
  
    /// <summary>
    /// Both callbacks are attached before the request. Whichever one the SDK answers with runs once
    /// and is reset, while the other stays attached for a later answer.
    /// </summary>
    public static void GetOfferwallCredits(Action<Dictionary<string, object>> onSuccess, Action<string> onFailed)
    {
        if (Instance != null)
        {
            Instance.mOnOfferwallCreditsSuccess += onSuccess;
            Instance.mOnOfferwallCreditsFailed += onFailed;
            // Credits are requested only when an Instance exists; without one, neither callback
            // ever runs.
            Supersonic.Agent.getOfferwallCredits();
        }
    }
    #endregion
}
