/*
 * Button for one tactical booster, and SetupButton must run first. It binds the booster, wires the
 * click to its activation, loads the icon and shake settings, snaps to the inventory or cost state
 * and replaces the no-op UpdateDisplay. Inventory changes then arrive through UpdateDisplay, which
 * updates the count and animates between the two states. SetUsable greys the button out or enables
 * it, and the inactivity shake runs a limited number of times before notifying the boosters view.
 */
using UnityEngine;
using CoreEngine.BundleManager;
using UnityEngine.UI;
using System.Collections;

public class TacticalBoosterButton : MonoBehaviour 
{
	#region Data
	public string IconName
	{
		get{ return mTacticalBooster.IconName;}
	}
	public UnityEngine.UI.Button Button
	{
		get{ return mButton;}
	}

	private const string UseBoosterLocaleID = "BOOSTER_BUTTON_USE";
	private const string TransitionAnimName = "Booster_inventory";
	private const string ShakeAnimName = "Shake";
	
	[SerializeField] private Button mButton;
	[SerializeField] private RawImage mButtonIcon;
	[SerializeField] private Text mButtonCost;
	[SerializeField] private Text mInventory;
	[SerializeField] private GameObject mCashIcon;
	[SerializeField] private Image mBackground;
	[SerializeField] private Image mInventoryBackground;
	[SerializeField] private Animation mAnimation;

    /// <summary>
    /// A no-op until SetupButton replaces it with UpdateDisplayImpl, so it can be invoked safely
    /// before setup.
    /// </summary>
    public Taldavex.Data.Datum<int>.ChangedEventHandler UpdateDisplay = (int x, int y) => { };

	/// <summary>
	/// True while the inventory side is shown, where SwitchText puts the localized use text on the
	/// label; false shows the cost.
	/// </summary>
	private bool mIsInventoryShown = true;
	private Material mMaterialHolder;
	private Material mGrayScale;
	private TacticalBooster mTacticalBooster;
	private int mShakeCount;
	private int mMaxShake = 5;
	private float mShakeDelay = 2.0f;
	#endregion
	
	#region Methods
	public void SetupButton(TacticalBooster booster, Material grayScale)
	{
		mTacticalBooster = booster;
		mGrayScale = grayScale;

		// The original background material is saved so GreyOut(false) can restore it.
		mMaterialHolder = mBackground.material;

		mButton.onClick.AddListener(mTacticalBooster.OnBoosterActivation);
		SetButtonIcon();

		mButtonCost.text = mTacticalBooster.Cost.ToString();

		FetchSwrveValues();
		InstantTransition( mTacticalBooster.Inventory > 0 );
		SwitchText();

		UpdateDisplay = UpdateDisplayImpl;
		mButtonCost.GetComponent<UIFX.UISpriteOutline>().enabled = false;
	}

	public void SetUsable(bool usable)
	{
		// Enabling also needs the scene timer to be running or overridden. Disabling only acts
		// while the button is still interactable.
		if(usable && (HiddenObjectSceneController.IsTimerStarted() || HiddenObjectSceneController.HOSceneView.IsTimerOverriden))
		{
			GreyOut(false);
			mButton.interactable = true;
		}
		else if(!usable && mButton.interactable)
		{
			GreyOut(true);
			mButton.interactable = false;
		}
	}

	public void GreyOut(bool grey)
	{
		// Grey uses the grayscale material. Otherwise the saved material is used, or the image's
		// default material when none was saved.
		Material newMat = grey ? mGrayScale : mMaterialHolder == null ? mBackground.defaultMaterial : mMaterialHolder;;
		mBackground.material = newMat;
		mInventoryBackground.material = newMat;
	}

	public void SwitchText()
	{
		if( mIsInventoryShown )
		{
			mButtonCost.text = LocalizationManager.GetLocal(UseBoosterLocaleID);
		}
		else
		{
			mButtonCost.text = mTacticalBooster.Cost.ToString();
		}
	}

	public void PlayInactivityFeedback()
	{
		if( !mAnimation.IsPlaying(TransitionAnimName) && !mAnimation.IsPlaying(ShakeAnimName) )
		{
			mShakeCount = 0;
			// Starts the coroutine by name. The name resolves to Shake because the constant
			// matches the method name, which also lets ResetShakeAnim stop it with the same
			// string.
			StartCoroutine(ShakeAnimName);
		}
	}

	public void StopInactivityFeedback()
	{
		ResetShakeAnim();
	}
	
	///////Private Methods Here
	private IEnumerator Shake()
	{
		// With the defaults, the shake plays five times two seconds apart and then notifies the
		// boosters view. Stopping it early through ResetShakeAnim skips that notification.
		while(mShakeCount < mMaxShake)
		{
			if (!mAnimation.IsPlaying(ShakeAnimName))
			{
				mAnimation.Play(ShakeAnimName);
			}
			++mShakeCount;
			yield return new WaitForSeconds( mShakeDelay );
		}
		
		mTacticalBooster.mTacticalBoostersView.NotifyFeedbackEnd();
	}

	private void UpdateInventory(int newValue)
	{
		mTacticalBooster.Inventory = newValue;
		// Counts above 99 show as "99+" in a smaller, shifted font; for example, 150 shows "99+".
		if (mTacticalBooster.Inventory > 99)
		{
			AdjustTextPositionAndSize(true);
			mInventory.text = "99+";
		}
		else
		{
			AdjustTextPositionAndSize(false);
			mInventory.text = mTacticalBooster.Inventory.ToString();
		}
	}

	private const float CostTextPayingXPosition = -13.95f;
	private const float InventoryXPositionAfter99 = -31f;
	private const float InventoryXPosition = -32f;
	private const int InventoryFontSizeAfter99 = 20;
	private const int InventoryNormalFontSize = 22;
	private void AdjustTextPositionAndSize(bool moreThan99)
	{
		RectTransform transf = mInventory.gameObject.GetComponent<RectTransform>();
		Vector3 localPos = transf.localPosition;
		
		if (moreThan99)
		{
			localPos.x = InventoryXPositionAfter99;
			transf.localPosition = localPos;
			mInventory.fontSize = InventoryFontSizeAfter99;
		}
		else
		{
			localPos.x = InventoryXPosition;
			transf.localPosition = localPos;
			mInventory.fontSize = InventoryNormalFontSize;
		}
	}

	/// <summary>
	/// The first argument is ignored. A new count above zero shows the inventory side; zero or
	/// below shows the cost.
	/// </summary>
	public void UpdateDisplayImpl(int unusedValue, int newValue)
	{
		UpdateInventory(newValue);
		if(mTacticalBooster.Inventory > 0)
		{
			AnimatedTransition(true);
		}
		else
		{
			AnimatedTransition(false);
		}
	}
	
	private void AnimatedTransition(bool toInventory)
	{
		if(mIsInventoryShown == toInventory)
		{
			return;
		}

		if( mAnimation.IsPlaying(ShakeAnimName) )
	    {
	         ResetShakeAnim();
	    }
		
		// To show the inventory, the clip plays backwards from its end; to show the cost, it plays
		// forwards from the start.
		if( toInventory )
		{
			mAnimation[TransitionAnimName].speed = -1;
			mAnimation[TransitionAnimName].time = mAnimation[TransitionAnimName].length;
			mIsInventoryShown = true;
		}
		else
		{
			mAnimation[TransitionAnimName].speed = 1;
			mAnimation[TransitionAnimName].time = 0;
			mIsInventoryShown = false;
		}

		mAnimation.Play(TransitionAnimName);
	}

	private void ResetShakeAnim()
	{
		StopCoroutine(ShakeAnimName);

		mAnimation.Stop(ShakeAnimName);
		mAnimation[ShakeAnimName].time = 0;
		// Re-enabled and sampled at time 0 so the object snaps back to the first shake frame after
		// stopping.
		mAnimation[ShakeAnimName].enabled = true;
		mAnimation.Sample();
	}

	private void InstantTransition(bool toInventory)
	{
		if(mIsInventoryShown == toInventory)
		{
			return;
		}

		// Same mapping as AnimatedTransition but without playback: time 0 is the inventory pose
		// and the clip end is the cost pose, sampled at once.
		if( toInventory )
		{
			mAnimation[TransitionAnimName].time = 0f;
			mIsInventoryShown = true;
		}
		else
		{
			mAnimation[TransitionAnimName].time = mAnimation[TransitionAnimName].length;
			mIsInventoryShown = false;
		}

		mAnimation[TransitionAnimName].enabled = true;
		mAnimation.Sample();
	}

	private void FetchSwrveValues()
	{
		var config = SwrveConfig.Get<EconomyConfig>();
		mMaxShake = config.TacticalBoosterMaxShake;
		mShakeDelay = config.TacticalBoosterShakeDelay;
	}
	
	//Set the button icon, pull from data
	private void SetButtonIcon()
	{
		Texture tex = AssetLoader.Instantiate<Texture>(mTacticalBooster.IconName);
		FenteRaUtils.SetTextureAndKeepRatio( mButtonIcon, tex, true );
	}

	void OnDestroy()
	{
		mMaterialHolder = null;
		mGrayScale = null;
	}

	#endregion
}
