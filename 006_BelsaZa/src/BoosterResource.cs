/*
 * Drives one strategic booster toggle button. Initialize shows the cost and cash icons, hooks the
 * launch screen's Launch and Back events, clears all BoosterData flags, and greys out RandomTactic
 * until it is learned. Each toggle change goes to OnChange. Selecting a booster checks the cash,
 * reserves it in a payload and plays the cash animation. Deselecting it reverses those steps.
 * Launch applies the payload, Back cancels it, and the Spended state is mirrored into BoosterData.
 */
using BelsaZa;
using CoreEngine.BundleManager;
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using System.Linq;
using UIFX;
using UnityEngine;
using UnityEngine.UI;

public class BoosterResource : MonoBehaviour
{
    #region consts
    const string IconPrefix = "gui_icon_";
    const string OutlinePulseBool = "Focus";
    const float ButtonImageSizeOffset = 5f;
    const string StrategicBoosterActivationAnim = "StrategicBoosterActivation";
    #endregion

    /// <summary>
    /// Initialize adds an empty handler, so the call in Spend always has a subscriber.
    /// </summary>
    public event Action OnSelection;

    //Inspector
    [SerializeField] private List<Image> mGrayScaledImages = new List<Image>();
    public BoosterType bType;

    public int mCost;
    public ResourceType rType;
    public Text[] Labels;
    public RawImage[] Icons;

    [SerializeField]
    private Material mGrayScale;

    //private

    [SerializeField]
    private BoosterSelectionView mBoosterView;

    /// <summary>
    /// Stays false while the booster is locked, and OnChange then ignores toggles.
    /// </summary>
    private bool mIsActive = true;
    private HoLaunchGUIView mLaunchView;
    private Material[] mMaterialHolder;
    private ResourcePayload mPayload;

    private bool mMarketLock;

    /// <summary>
    /// Set to false by SetFreeAndForbidDeselection. TransferComplete copies it into the toggle's
    /// interactability.
    /// </summary>
    private bool mCanDeselect = true;

    /// <summary>
    /// True while this booster is selected and its cash is reserved. Its value is copied into
    /// BoosterData after every change.
    /// </summary>
    private bool Spended;

    private GameObject ResourcesContainer;

    string oldText;

    private readonly string mResourceStrings = IconPrefix + "cash";

    private ToggleButton mToggle;

    /// <summary>
    /// Unhooks both launch view events and returns any reserved cash by cancelling the payload.
    /// </summary>
    private void BackAction()
    {
        if (!this.mIsActive)
        {
            return;
        }

        this.mLaunchView.LaunchClickedEvent -= OnLaunchClicked;
        this.mLaunchView.BackClickedEvent -=BackAction;
        if (Spended)
        {
            CancelPayload();
            Spended = false;
        }
    }

    public void Initialize(int boosterCost)
    {
        mCost = boosterCost;
        this.OnSelection += () => { };
        Labels[0].text = mCost.ToString();

        var hhConfig = SwrveConfig.Get<HappyHoursConfig>();

        Labels[0].GetComponent<UISpriteOutline>().enabled = false;

        foreach (var img in Icons)
        {
            // Every icon gets the same cash texture, named from IconPrefix plus "cash".
            var tex = AssetLoader.LoadAsset<Texture>(mResourceStrings);
            img.texture = tex;
        }

        mLaunchView = FindObjectOfType<HoLaunchGUIView>();
        if (mLaunchView != null)
        {
            this.mLaunchView.LaunchClickedEvent += OnLaunchClicked;
            this.mLaunchView.BackClickedEvent += BackAction;
        }
        mToggle = GetComponent<ToggleButton>();

        // Each booster that initializes clears every shared flag, so no selection carries over
        // from an earlier round.
        BoosterData.DisableBoosters();

        // Lock booster if it is not yet learned and is booster of verify type
        if (!FTUEUtils.FTUEData.RandomPickBoosterLearned.Value)
        {
            if (this.bType == BoosterType.RandomTactic)
            {
                // The holder stores the grey-scaled images first and then the icons. For example,
                // with 2 images and 3 icons the array has 5 slots and the icons use slots 2 to 4.
                // ActivateBooster reads the slots back with the same offset.
                this.mMaterialHolder = new Material[this.Icons.Length + this.mGrayScaledImages.Count];
                DeactivateBooster();
            }
        }
    }

    /// <summary>
    /// Deactivates the booster button.
    /// Should be used only when booster is disabled.
    /// To disable button (On level complete or when booster is locked to left it for selection in next ho) use setInteractable false.
    /// </summary>
    private void DeactivateBooster()
    {
        this.mIsActive = false;
        gameObject.GetComponent<ToggleButton>().IsInteractable = false;

        if (this.mGrayScaledImages != null)
        {
            for (int i = 0; i < this.mGrayScaledImages.Count; i++)
            {
                this.mMaterialHolder[i] = this.mGrayScaledImages[i].material;
                this.mGrayScaledImages[i].material = this.mGrayScale;
            }
        }

        for (int i = 0; i < this.Icons.Length; i++)
        {
            this.mMaterialHolder[i + this.mGrayScaledImages.Count] = this.Icons[i].material;
            this.Icons[i].material = this.mGrayScale;
        }
    }

    /// <summary>
    /// Force enable button from unity.
    /// Should be called after the booster is learned
    /// </summary>
    private void ActivateBooster()
    {
        // Needs DeactivateBooster to have filled mMaterialHolder first, because it reads the saved
        // materials back before clearing the holder.
        this.mIsActive = true;
        gameObject.GetComponent<ToggleButton>().IsInteractable = true;

        if (this.mGrayScaledImages != null)
        {
            for (int i = 0; i < this.mGrayScaledImages.Count; i++)
            {
                this.mGrayScaledImages[i].material = this.mMaterialHolder[i];
            }
        }

        for (int i = 0; i < this.Icons.Length; i++)
        {
            this.Icons[i].material = this.mMaterialHolder[i + this.mGrayScaledImages.Count];
        }

        this.mMaterialHolder = null;
    }

    /// <summary>
    /// Plays the booster activation animation.
    /// </summary>
    public void PlayActivationAnim()
    {
        this.GetComponent<Animation>().Play(StrategicBoosterActivationAnim);
    }

    private void DeactivateOutline()
    {
        var btn = GetComponent<ToggleButton>().Unchecked;
        btn.GetComponent<UISpriteOutline>().m_Radius = 0;
    }

    /// <summary>
    /// The Spended guard stops a second reservation if the toggle reports on twice.
    /// </summary>
    private void Spend()
    {
        if (Spended)
        {
            return;
        }

        DeactivateOutline();

        // Example: with 500 cash, a cost of 500 leaves 0 and is allowed, while a cost of 1500
        // would leave -1000 and opens the market instead.
        if (EnoughResources(mCost))
        {
            Spended = true;
            ManagePayload();
            // A free booster, or a busy effects generator, skips the animation and makes the
            // button interactive again at once.
            if (mCost > 0 && !ResourceTranslationFXGenerator.isBusy())
            {
                PlayResourceAnimationSequence();
            }
            else
            {
                //Free or Busy case
                TransferComplete();
            }
            this.OnSelection();
        }
        else
        {
            ShowMarketPopup();
            Spended = false;
            // Unchecks the toggle so the button does not stay selected without payment.
            mToggle.isOn = false;
        }

        BoosterData.Set(bType, Spended);
    }

    private void UpdateBoosterUsedProperties()
    {
        SaveData.MetricsData md = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
        // Adds one to this booster type's use count and stores the new count as user data under a
        // key such as Booster_BulletTime_Used.
        int boosterUsed = md.AddOneBoosterUseThenGetValue(this.bType.ToString());
        string usedName = string.Format("Booster_{0}_Used", this.bType);
        var fields = new Dictionary<string, object>() { { usedName, boosterUsed } };
        FenteRaAnalytics.SetUserData(fields);
        // Stores the round number that is about to be played, one more than the rounds played so
        // far.
        md.HoPlayedAtLastBooster.Set(md.NumberOfHOPlayed.Get() + 1);
        UpdateStrategicBoosterAchievements();
    }

    private void UpdateStrategicBoosterAchievements()
    {
        AchievementManager.ReportCountAchievementById("usexstrategicboosterseasy", 1);
        AchievementManager.ReportCountAchievementById("usexstrategicboosters_step2", 1);
        AchievementManager.ReportCountAchievementById("usexstrategicboostersmedium", 1);
    }

    private void PlayResourceAnimationSequence()
    {
        Vector3 targetPosition = mBoosterView.GetResourcePosition(ResourceType.Cash);
        // Disables the button until the animation callback runs TransferComplete.
        this.mToggle.IsInteractable = false;
        ResourceTranslationFXGenerator.LaunchAnimationSequence(ResourceType.Cash, mCost, targetPosition, transform.position, () => { TransferComplete(); }, false);
    }

    private void Restore()
    {
        if (!Spended)
        {
            //If the booster was not switched on as such, we don't have to restore it back to zero.
            return;
        }

        if (!ResourceTranslationFXGenerator.isBusy())
        {
            Vector3 targetPosition = mBoosterView.GetResourcePosition(ResourceType.Cash);
            this.mToggle.IsInteractable = false;
            // Passes the two positions in the reverse order used by PlayResourceAnimationSequence.
            ResourceTranslationFXGenerator.LaunchAnimationSequence(ResourceType.Cash, mCost, transform.position, targetPosition, () => { TransferComplete(); }, true);
            Spended = false;
            BoosterData.Set(bType, Spended);
        }
        else
        {
            //Busy case
            Spended = false;
            TransferComplete();
            BoosterData.Set(bType, Spended);
        }

        // Spended is false at this point, so this cancels the payload and releases the reserved
        // cash.
        ManagePayload();
    }

    private bool EnoughResources(int spentValue)
    {
        int value = TaldavexSingleton.Context.CurrentUser.Value.Cash.Value;
        if (value - spentValue < 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Cancels any earlier payload first, so only one reservation is held. A cost of 0 creates
    /// none, so OnLaunchClicked records no use for a free booster.
    /// </summary>
    private void CreatePayload()
    {
        if (mPayload != null)
        {
            mPayload.Cancel();
        }

        if (mCost > 0)
        {
            mPayload = ResourcesHelper.SpendResourceWithPayload(ResourceType.Cash, this.bType.ToString(), mCost, 1) as ResourcePayload;
        }
    }

    /// <summary>
    /// On Launch, a selected booster commits its payload and records its use, an unselected one
    /// releases the payload, and the reference is then dropped.
    /// </summary>
    private void OnLaunchClicked()
    {
        if (mPayload != null)
        {
            if (Spended)
            {
                mPayload.Apply();
                UpdateBoosterUsedProperties();
            }
            else
            {
                mPayload.Cancel();
            }
            mPayload = null;
        }
    }

    private void CancelPayload()
    {
        if (mPayload != null)
        {
            mPayload.Cancel();
            mPayload = null;
        }
    }


    private void ShowMarketPopup()
    {
        MarketController.OpenMarket(ResourceType.Cash, () => { }, HoLaunchController.Instance);
    }

    private void HidePopup()
    {
    }

    /// <summary>
    /// After SetFreeAndForbidDeselection this keeps the button locked once it has been selected.
    /// </summary>
    private void TransferComplete()
    {
        this.mToggle.IsInteractable = this.mCanDeselect;
    }
    #region Manage Boosters
    private void ManagePayload()
    {
        if (Spended)
        {
            CreatePayload();
        }
        else
        {
            CancelPayload();
        }
    }

    #endregion

    public void OnChange(bool state)
    {
        if (!this.mIsActive)
        {
            return;
        }

        if (state)
        {
            Spend();
        }
        else
        {
            Restore();
        }
    }

    /// <summary>
    /// Makes the booster cost 0, hides the cash icons and the price label, and shows the second
    /// label instead. Selecting it then passes the cash check, reserves nothing and locks the
    /// toggle.
    /// </summary>
    public void SetFreeAndForbidDeselection()
    {
        this.mCost = 0;
        this.mCanDeselect = false;
        this.mToggle.Checked.enabled = false;
        foreach (RawImage image in this.Icons)
        {
            image.gameObject.SetActive(false);
        }
        this.Labels[0].gameObject.SetActive(false);
        this.Labels[1].gameObject.SetActive(true);
    }
}
