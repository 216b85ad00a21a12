/*
 * Drives one energy-pack inventory slot in the market. Init binds a pack type and a use callback,
 * reads the current user, and fills the quantity and energy labels. The label count is kept in
 * mCurrentQuantity, while the Use button's state is always re-read from the inventory.
 * StartFeedback moves the shown count up to the inventory amount one unit at a time, and Update
 * paces those ticks. OnUseClicked runs the tutorial listeners, then the use callback, then lowers
 * the shown count by one.
 */
using UnityEngine.UI;
namespace BelsaZa
{
using System;
using UnityEngine;

/// <summary>
/// A main script controlling the view way of an item in the Market scene
/// </summary>
public class MarketInventoryItemController : MonoBehaviour
{
    private const string PulseItemIconAnimationName = "PulseIcon"; // The animation name on the icon to pulse
    /// <summary>
    /// Counts above this display as "999+", so 1500 shows "999+".
    /// </summary>
    private const int QuantityLimitToDisplay = 999;			 

    // Feedback constants
    private const int softMaxItemGainLimit = 10; // onGains over 10 will keep same animation duration
    /// <summary>
    /// Bounds, in seconds, for the total duration of a gain animation. StartFeedback maps the size
    /// of the gain onto this range.
    /// </summary>
    private const float AnimMinTime = 0.5f;
    private const float AnimMaxTime = 2f;

    [SerializeField]
    private Image mItemSprite;

    [SerializeField]
    private Text mQuantityLabel;

    [SerializeField]
    private Button mBuyButton;

    [SerializeField]
    private Text mEnergyValueDisplay;

    [SerializeField]
    private RectTransform mEnergyIcon;

    [SerializeField]
    private Animation mBuyEffect;
    
    /// <summary>
    /// Count shown on the label. During gain feedback it trails the inventory amount and is stepped
    /// up toward it.
    /// </summary>
    private int mCurrentQuantity;

    /// <summary>
    /// Progress toward the next tick, from 0 to 1. Update adds the elapsed time divided by the
    /// per-tick period.
    /// </summary>
    private float mCurrentAnimTime;
    private float mCurrentAnimMaxTime = AnimMinTime;
    private int mNumberOfFeedbackTick;
    /// <summary>
    /// Units the running feedback must add. Update stops the feedback once mNumberOfFeedbackTick
    /// reaches this value.
    /// </summary>
    private int mQuantityToAdd;
    private bool mPlayAnim;

    private EconomyConfig.EnergyPackType mEnergyPack;
    private Action<EconomyConfig.EnergyPackType> mOnItemUsed;

    /// <summary>
    /// Starts as a no-op delegate so OnUseClicked can invoke it when no tutorial listener is
    /// registered.
    /// </summary>
    private Action mTutorialOnUseClicked = delegate() { /* Do nothing*/ };

    private SaveData.UserData mUserData;

    public RectTransform TutorialItemImageRect
    {
        get
        {
            return mItemSprite.GetComponent<RectTransform>();
        }
    }

    public GameObject TutorialUseButton
    {
        get
        {
            return mBuyButton.gameObject;
        }
    }

    public void Init(EconomyConfig.EnergyPackType energyPack, Action<EconomyConfig.EnergyPackType> onItemUsed)
    {
        mEnergyPack = energyPack;
        mOnItemUsed = onItemUsed;

        // Until Init sets mUserData, GetProperEnergyItemAmount returns 0 and the button stays
        // disabled.
        mUserData = TaldavexSingleton.Context.CurrentUser.Get();

        SetQuantityValue(GetProperEnergyItemAmount());
        SetEnergyValue();
    }
    
    /// <summary>
    /// Stores the shown count and refreshes the label. The button state comes from the inventory,
    /// not from amount.
    /// </summary>
    private void SetQuantityValue(int amount)
    {
        mCurrentQuantity = amount;
        string displayAmount = mCurrentQuantity.ToString();

        if (mCurrentQuantity > QuantityLimitToDisplay)
        {
            displayAmount = string.Format("{0}+", QuantityLimitToDisplay);
        }

        mQuantityLabel.text = displayAmount;
        SetButtonState();
    }

    private void SetEnergyValue()
    {
        mEnergyValueDisplay.text = GetEnergyOutput().ToString();
    }

    private void SetButtonState()
    {
        int itemAmount = GetProperEnergyItemAmount();
        mBuyButton.interactable = itemAmount > 0;
    }

    ///////////////////////////////////////
    ///   SERVICES FOR OTHERS   
    ///////////////////////////////////////

    public RectTransform GetEnergyTransform()
    {
        return mEnergyIcon;
    }

    ///////////////////////////////////////
    ///   BUTTONS ACTION   
    ///////////////////////////////////////

    public void OnUseClicked()
    {
        // Tutorial listeners run before the use callback. The label is then lowered by one locally
        // instead of being re-read from the inventory.
        UIEventManager.LogEvent(mEnergyIcon.gameObject, Input.mousePosition);
        mTutorialOnUseClicked();
        UseItem();
        SetQuantityValue(mCurrentQuantity - 1);
    }

    ///////////////////////////////////////
    /// FEEDBACK when gain   
    ///////////////////////////////////////

    private void PlayGainItemFeedback()
    {
        // Each tick replays the optional buy effect and raises the shown count by one.
        if (mBuyEffect != null)
        {
            mBuyEffect.Play();
        }

        mNumberOfFeedbackTick++;
        SetQuantityValue(mCurrentQuantity + 1);
    }

    public void PulseIcon()
    {
        mItemSprite.GetComponent<Animation>().Play(PulseItemIconAnimationName);
    }

    // Use it to call End Feedback automatically after a period
    public void StartFeedback()
    {
        // If the inventory holds no more than is already shown, the method returns without
        // animating.
        int currentAmount = mCurrentQuantity;
        int properAmount = GetProperEnergyItemAmount();

        if (properAmount - currentAmount <= 0)
        {
            return;
        }

        mCurrentAnimTime = 0;
        mNumberOfFeedbackTick = 0;
        mQuantityToAdd = Mathf.Clamp(properAmount - currentAmount, 1, int.MaxValue);

        // Duration grows with the gain, capped at 10 units, and Mathf.Lerp clamps t. A gain of 1
        // gives t 0 and 0.5 s. A gain of 4 gives t 0.3 and 0.95 s. A gain of 10 or more gives t
        // 0.9 and 1.85 s.
        int amount = Mathf.Clamp(mQuantityToAdd, 1, softMaxItemGainLimit);
        float x = amount / (float)softMaxItemGainLimit;
        mCurrentAnimMaxTime = Mathf.Lerp(AnimMinTime, AnimMaxTime, x - 0.1f);

        mPlayAnim = true;

        // The first unit is added at once, and Update supplies the rest.
        PlayGainItemFeedback();
    }

    private void StopFeedback()
    {
        mPlayAnim = false;
    }

    private void Update()
    {
        if (mPlayAnim)
        {
            if (mNumberOfFeedbackTick >= mQuantityToAdd)
            {
                StopFeedback();
            }
            else
            {
                // The per-tick period is mCurrentAnimMaxTime / mQuantityToAdd, floored at 0.0001
                // so the division stays finite. With 0.95 s and 4 units, a tick fires about every
                // 0.24 s.
                mCurrentAnimTime += Time.smoothDeltaTime / Mathf.Clamp(mCurrentAnimMaxTime / mQuantityToAdd, 0.0001f, float.MaxValue);

                if (mCurrentAnimTime >= 1.0f)
                {
                    PlayGainItemFeedback();
                    mCurrentAnimTime = 0.0f;
                }
            }
        }

    }
    
    /// <summary>
    /// Listeners accumulate on the multicast delegate, so pair each registration with
    /// UnregisterTutorialOnUseClicked.
    /// </summary>
    public void RegisterTutorialOnUseClicked(Action callback)
    {
        mTutorialOnUseClicked += callback;
    }

    public void UnregisterTutorialOnUseClicked(Action callback)
    {
        mTutorialOnUseClicked -= callback;
    }

    ///////////////////////////////////////
    ///   HELPERS MOST OFTEN   
    ///////////////////////////////////////

    private int GetProperEnergyItemAmount()
    {
        if (mUserData == null)
        {
            return 0;
        }

        var inventoryData = mUserData.GetInventoryData();
        return inventoryData.GetEnergyItemAmount(mEnergyPack);
    }

    /// <summary>
    /// Reads the energy granted by this slot's pack type from the EconomyConfig.
    /// </summary>
    public int GetEnergyOutput()
    {
        EconomyConfig economyConfig = SwrveConfig.Get<EconomyConfig>();
        EconomyConfig.EnergyPack data = economyConfig.GetPackData(mEnergyPack);

        return data.mEnergyGain;
    }
    ///////////////////////////////////////
    ///   ACTION ON INVENTORY   
    ///////////////////////////////////////

    public void UseItem()
    {
        mOnItemUsed(mEnergyPack);
    }

    public void PreOpen()
    {
        // Resyncs the shown count to the inventory before the view opens.
        SetQuantityValue(GetProperEnergyItemAmount());
    }

    public void OnDestroy()
    {
        // Drops the callback and user references when the object is destroyed.
        mOnItemUsed = null;
        mTutorialOnUseClicked = null;
        mUserData = null;
    }
    ///////////////////////////////////////
    ///   Block inventory while Level Progression is active   
    ///////////////////////////////////////
    public void SetupForHoLaunch(bool isHoLaunch)
    {
        // While isHoLaunch is true the button stays disabled even when items are held. The next
        // SetQuantityValue call re-applies the inventory-only rule.
        mBuyButton.interactable = (GetProperEnergyItemAmount() > 0 && !isHoLaunch );
    }
}
}
