/*
 * Drives a market button that offers a rewarded video ad through a small state machine. The first
 * Update enters the hidden state, and every later Update lets the current state poll
 * VideoAdsAvailable and switch between hidden, energy and cash states. The two active states
 * enable the button, show the gain and icon, and on click show an ad in their context. A finished
 * ad grants the resource, saves, and plays the reward animation through the LaunchAnimation
 * delegate unless one is already running. SetupMarketType chooses whether the button serves the
 * energy or the cash market.
 */
using UnityEngine;
using UnityEngine.UI;
using BelsaZa;

public class VideoAdButtonController : MonoBehaviour
{
	#region public static_functions
	#endregion
	#region public_functions
	#endregion
	#region inspector_public_properties
	#endregion

	#region inspector_private_properties
	[SerializeField]
	private Button mVideoAdsButton;
	[SerializeField]
	private Text mButtonText;
	[SerializeField]
	private ParticleSystem mVideoAdsSparkles;
	[SerializeField]
	private Text mGainLabel;
	[SerializeField]
	private GameObject mEnergyIcon;
	[SerializeField]
	private GameObject mCashIcon;
	#endregion
	private const string VideoAdsMarketWatch = "VIDEOADS_MARKET_WATCH";
	private const string VideoAdsMarketEmpty = "VIDEOADS_MARKET_EMPTY";


	#region private_static_functions
	#endregion
	#region private_properties
	/// <summary>
	/// Changed only by SetupMarketType, and only to Energy or Cash.
	/// </summary>
	private ResourceType mMarketType;
	/// <summary>
	/// Kept on the owner rather than on a state, so the flag survives state changes and stops
	/// reward animations from overlapping.
	/// </summary>
	private bool isAnimationRunning = false;
	private const string BounceAnim = "Bounce";
	#endregion

	#region MonoBehaviour_API
	#region state_machine
	//StateMachine
	protected BaseState mCurrentState;
	#endregion
	#endregion
	#region public_delegate
	/// <summary>
	/// A no-op until assigned. It receives the trigger and end callbacks, the quantity and the
	/// resource type.
	/// </summary>
	public System.Action<System.Action, System.Action, int, ResourceType> LaunchAnimation = (a, b, c, d) => { };
	#endregion

	#region public_properties
	/// <summary>
	/// Energy requires an energy market, a nonzero configured quantity, current energy at or below
	/// MarketEnergyLowestVisible and an available Market ad. Cash requires a cash market, or an
	/// energy market whose quantity is 0, plus an available Worldmap ad. Example: an energy market
	/// with threshold 5, energy 7 and a nonzero quantity fails both branches and gives None.
	/// </summary>
	public ResourceType VideoAdsAvailable
	{
		get
		{
			VideoAdsConfig videoAdsConfig = SwrveConfig.Get<VideoAdsConfig>();

			//for Market

			if (mMarketType == ResourceType.Energy && videoAdsConfig.MarketEnergyQuantity != 0 &&
					videoAdsConfig.MarketEnergyLowestVisible >= TaldavexSingleton.Context.CurrentUser.Value.Energy.Get()  &&
					UnityAdsHelper.CanShowAd(ContextualAds.Market) == AdDisponibility.Available)
			{
				return ResourceType.Energy;
			}
			else if (mMarketType == ResourceType.Cash || (mMarketType == ResourceType.Energy && videoAdsConfig.MarketEnergyQuantity == 0))
			{
				if (UnityAdsHelper.CanShowAd(ContextualAds.Worldmap) == AdDisponibility.Available)
				{
					return ResourceType.Cash;
				}
			}

			return ResourceType.None;
		}
	}


	#endregion
	#region protected_properties
	#endregion

	#region protected_classes
	/// <summary>
	/// The default hooks do nothing; subclasses override only what they need.
	/// </summary>
	protected class BaseState
	{
		public BaseState(VideoAdButtonController owner)
		{
			mOwner = owner;
		}
		public virtual void OnEnterState() { }
		public virtual void OnUpdate() { }
		public virtual void OnClick() { }
		protected VideoAdButtonController mOwner;
	}
	protected class HiddenState: BaseState
	{
		public HiddenState(VideoAdButtonController owner) : base(owner)
		{
		}

		public override void OnEnterState()
		{
			// The button is made non-interactable only when an EventSystem exists; the label is
			// set either way.
			if (UnityEngine.EventSystems.EventSystem.current != null)
			{
				mOwner.mVideoAdsButton.interactable = false;
			}

			mOwner.mButtonText.text = LocalizationManager.GetLocal(VideoAdsMarketEmpty);
		}
		public override void OnUpdate()
		{
			// The hidden state leaves as soon as an ad of either type becomes available.
			var adsType = mOwner.VideoAdsAvailable;
			if(adsType == ResourceType.Cash)
			{
				mOwner.ChangeState(new CashState(mOwner));
			}
			else if (adsType == ResourceType.Energy)
			{
				mOwner.ChangeState(new ActiveState(mOwner));
			}
		}
		
	} 
	protected class ActiveState : BaseState
	{
		public ActiveState(VideoAdButtonController owner) : base(owner)
		{
		}
		public override void OnEnterState()
		{
			// Without an EventSystem the state drops back to hidden; the next Update can try
			// again.
			if (UnityEngine.EventSystems.EventSystem.current == null)
			{
				mOwner.ChangeState(new HiddenState(mOwner));
				return;
			}

			if (mOwner.mVideoAdsSparkles != null)
			{
				mOwner.mVideoAdsSparkles.Play();
			}

			mOwner.mVideoAdsButton.interactable = true;
			mOwner.mButtonText.text = LocalizationManager.GetLocal(VideoAdsMarketWatch);

			// The gain shown uses the same calculation as the reward given later.
			mOwner.UpdateAdsGain(GetEnergyRecoveryQuantity());
			mOwner.mEnergyIcon.SetActive(true);
			mOwner.mCashIcon.SetActive(false);
			// The context is stored for OnClick; CashState replaces it with Worldmap.
			mContextualAd = ContextualAds.Market;
		}

		public override void OnUpdate()
		{
			var adsType = mOwner.VideoAdsAvailable;
			if (adsType == ResourceType.Cash)
			{
				mOwner.ChangeState(new CashState(mOwner));
			}
			else if (adsType == ResourceType.None)
			{
				mOwner.ChangeState(new HiddenState(mOwner));
			}			
		}

		public override void OnClick()
		{
			AdDescription ad = new AdDescription(mContextualAd, VideoAdsCallback);
			// Availability is checked again at click time because it may have changed since the
			// last Update.
			if (UnityAdsHelper.CanShowAd(ad.Context) == AdDisponibility.Available)
			{
				UnityAdsHelper.ShowVideoAd(ad);
			}
		}


		/// <summary>
		/// Virtual so that CashState can grant cash instead of energy through the same click path.
		/// </summary>
		public virtual void VideoAdsCallback(bool isFinished)
		{
			if (isFinished)
			{
				UIEventManager.LogEvent(mOwner.mEnergyIcon, Input.mousePosition);
				var quantity = GetEnergyRecoveryQuantity();
				GiveResource(TaldavexSingleton.Context.CurrentUser.Value.Energy, quantity, ResourceType.Energy);
			}
		}

		protected void GiveResource(Taldavex.Data.Datum<int> datum, int quantity, ResourceType resourceType)
		{
			// The resource is granted and saved before any animation, so a reward that arrives
			// during a running animation is still kept, just not animated.
			ResourcesHelper.GiveResource(resourceType, quantity);



			TaldavexSaveExtensions.Save(TaldavexSingleton.Context);

			if (!mOwner.isAnimationRunning)
			{
				// The payload uses the negated quantity, and the trigger callback cancels it.
				ResourcePayload payload = new ResourcePayload(datum, -quantity, null);
				System.Action onTrigger = () => payload.Cancel();

				AnimationStarted();

				mOwner.LaunchAnimationSequence(onTrigger, AnimationEnded, quantity, resourceType);
			}
		}

		private void AnimationStarted()
		{
			mOwner.isAnimationRunning = true;
		}

		private void AnimationEnded()
		{
			mOwner.isAnimationRunning = false;
			// Saves again once the animation has finished.
			TaldavexSaveExtensions.Save(TaldavexSingleton.Context);
		}
		private static int GetEnergyRecoveryQuantity()
		{
			VideoAdsConfig videoAdsConfig = SwrveConfig.Get<VideoAdsConfig>();
			int quantity = videoAdsConfig.MarketEnergyReducedEnergy;
			// The full amount is given when the Market view count equals 1 and the reduced amount
			// otherwise: a count of 1 gives MarketEnergyFullEnergy, and a count of 2 gives
			// MarketEnergyReducedEnergy.
			if (UnityAdsHelper.GetViewCount(ContextualAds.Market) == 1)
			{
				quantity = videoAdsConfig.MarketEnergyFullEnergy;
			}
			return quantity;
		}

		protected ContextualAds mContextualAd;
	}
	/// <summary>
	/// Reuses OnClick and GiveResource from ActiveState, and overrides the entry, polling and
	/// reward steps for cash.
	/// </summary>
	protected class CashState : ActiveState
	{

		public CashState(VideoAdButtonController owner):base(owner)
		{
		}

		public override void OnEnterState()
		{
			if (UnityEngine.EventSystems.EventSystem.current == null)
			{
				mOwner.ChangeState(new HiddenState(mOwner));
				return;
			}

			if (mOwner.mVideoAdsSparkles != null)
			{
				mOwner.mVideoAdsSparkles.Play();
			}

			mOwner.mVideoAdsButton.interactable = true;

			mOwner.UpdateAdsGain(GetCashRecoveryQuantity());
			mOwner.mEnergyIcon.SetActive(false);
			mOwner.mCashIcon.SetActive(true);

			mOwner.mButtonText.text = LocalizationManager.GetLocal(VideoAdsMarketWatch);

			mContextualAd = ContextualAds.Worldmap;
		}

		public override void OnUpdate()
		{
			var adsType = mOwner.VideoAdsAvailable;
			if (adsType == ResourceType.Energy)
			{
				mOwner.ChangeState(new ActiveState(mOwner));
			}
			else if (adsType == ResourceType.None)
			{
				mOwner.ChangeState(new HiddenState(mOwner));
			}
		}

		public override void VideoAdsCallback(bool isFinished)
		{
			if(isFinished)
			{
				UIEventManager.LogEvent(mOwner.mCashIcon, Input.mousePosition);
				var quantity = GetCashRecoveryQuantity();
				GiveResource(TaldavexSingleton.Context.CurrentUser.Value.Cash, quantity, ResourceType.Cash);
			}
		}

		private static int GetCashRecoveryQuantity()
		{
			VideoAdsConfig videoAdsConfig = SwrveConfig.Get<VideoAdsConfig>();
			int quantity = videoAdsConfig.WorldmapReducedCash;
			// The view count checked here is the Worldmap one, the context the cash ad is shown in.
			if (UnityAdsHelper.GetViewCount(ContextualAds.Worldmap) == 1)
			{
				// As with energy, a view count of exactly 1 selects the full cash amount.
				quantity = videoAdsConfig.WorldmapFullCash;
			}
			return quantity;
		}
	}


	#endregion

	#region public_methods
	public void OnClick()
	{
		mCurrentState.OnClick();
	}
	/// <summary>
	/// Compares by reference. Every transition passes a newly created state, so each one runs
	/// OnEnterState.
	/// </summary>
	protected void ChangeState(BaseState nextState)
	{
		if (nextState == mCurrentState)
			return;

		mCurrentState = nextState;

		mCurrentState.OnEnterState();
	}
	/// <summary>
	/// With no current state yet, the first frame enters the hidden state instead of polling.
	/// </summary>
	public void Update()
	{
		if (mCurrentState != null)
		{
			mCurrentState.OnUpdate();
		}
		else
		{
			ChangeState(new HiddenState(this));
		}
	}

	public void LaunchAnimationSequence(System.Action onTrigger, System.Action onAnimEnd, int quantity, ResourceType resourceType)
	{
		if (LaunchAnimation != null)
		{
			LaunchAnimation(onTrigger, onAnimEnd, quantity, resourceType);
		}
	}

	/// <summary>
	/// Any other value is ignored, and the previous market type stays in place.
	/// </summary>
	public void SetupMarketType(ResourceType marketType)
	{
		if (marketType == ResourceType.Energy || marketType == ResourceType.Cash)
		{
			mMarketType = marketType;
		}
	}

	private void UpdateAdsGain(int quantity)
	{
		// The quantity is formatted by ToStringWithThousandsSeparator and then prefixed with a
		// plus sign.
		mGainLabel.text = string.Format("+{0}", quantity.ToStringWithThousandsSeparator());
	}
	#endregion
}
