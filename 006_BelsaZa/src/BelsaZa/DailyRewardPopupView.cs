/*
 * Runs the daily reward popup. Init lays out each day's gift from config and the user's
 * consecutive-day count, moves the shared ResourcesView onto the GUI layer, and starts
 * InitProgressBars, which fills the helper bar and the separate free-energy-boost progress bar and
 * may grant a free boost. StartSequence loads a social profile picture if one is available, then
 * DelayedInit animates today's gift and reveals the apply button. ApplyReward either hands a fixed
 * reward to the presenter or, from the last day on, plays the random-prize sequence and closes.
 * Closing is held back while a boost animation runs, and OnCloseCompleted returns ResourcesView to
 * the layer it was moved from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FenteRa.Analytics;
using CoreEngine.Loader;
using CoreEngine.Social;
using DarkTonic.MasterAudio;
using Taldavex.Data;
using Facebook.Unity;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUI(typeof (DailyRewardPopupPresenter))]
    public class DailyRewardPopupView : GUIBaseView , IDailyRewardPopupView
    {
        /// <summary>
        /// Serialized UI bundle for one day's gift slot, driven through its Animator's "Obtained"
        /// bool and its "Activate" and "Stretch" triggers.
        /// </summary>
        [Serializable]
        public class DailyGiftGUI
        {
            private const string quantityPrefix = "x";
            public int RewardID;

            public Animator ActivateAnimator;
            public GameObject RewardInfoContainer;
            public Image GiftImage;
            public Text GiftQuantity;

            /// <summary>
            /// Stored only in the Animator parameter, so reading it reflects whatever the animator
            /// currently holds.
            /// </summary>
            public bool Obtained
            {
                get { return ActivateAnimator.GetBool("Obtained"); }
                set { ActivateAnimator.SetBool("Obtained" , value); }
            }

            /// <summary>
            /// A null sprite leaves the sprite already assigned to the image in place; the last
            /// slot is initialised this way because its reward is random. Quantity is shown with an
            /// "x" prefix, so "3" displays as "x3".
            /// </summary>
            public void Init(bool obtained, Sprite giftSprite, string quantity)
            {
                if(giftSprite != null) GiftImage.sprite = giftSprite;
                GiftQuantity.text = quantityPrefix + quantity;
                Obtained = obtained;
                // Clearing the material makes an obtained gift render with the default UI material
                // instead of the material set on the image in the scene.
                if(Obtained) GiftImage.material = null;
            }

            /// <summary>
            /// Places two copies of the star prefab, scaled by 150, as children of the gift image
            /// and offset diagonally by a fifth of its size. For a 100x80 image the offset is
            /// (20,16), so the copies sit at (-20,-16) and (20,16).
            /// </summary>
            public void ShowStars(GameObject prefab)
            {
                Rect imageRect = GiftImage.GetComponent<RectTransform>().rect;
                Vector2 offset = new Vector2(imageRect.width/5 ,imageRect.height/5);
               
                GameObject leftStars = GameObject.Instantiate(prefab);
                leftStars.transform.SetParent(GiftImage.transform);
                leftStars.transform.localScale = Vector3.one * 150;
                leftStars.transform.localPosition = -offset;

                GameObject rightStars = GameObject.Instantiate(prefab);
                rightStars.transform.SetParent(GiftImage.transform);
                rightStars.transform.localScale = Vector3.one * 150;
                rightStars.transform.localPosition = offset;
            }

            /// <summary>
            /// A normal day plays "Activate" and drops the image's material. Past the last day
            /// ("plus"), the slot is reset to not obtained before "Stretch" fires, so the animator
            /// replays from the unobtained state.
            /// </summary>
            public void Animate(GameObject starsPrefab , bool isPlus)
            {
                ShowStars(starsPrefab);

                if(!isPlus)
                {
                    ActivateAnimator.SetTrigger("Activate");
                    GiftImage.material = null;
                }
                else
                {
                    Obtained = false;
                    ActivateAnimator.SetTrigger("Stretch");
                }
            }
        }


        /// <summary>
        /// Layer names handed to ResourcesView.ChangeLayer: GUI while this popup is open,
        /// OverEverythings after it closes.
        /// </summary>
        const string mOverEverythingLayer = "OverEverythings";
        const string mGUILayer = "GUI";
        /// <summary>
        /// About 0.439, the grey used for the days bar fill while it is locked.
        /// </summary>
        const float GreyColorConst = 112f/255f;
        /// <summary>
        /// Fill added per frame when animating the days bar, so an increase of 1/7 takes about 286
        /// frames.
        /// </summary>
        const float ProgressBarFillAmountStep = 0.0005f;
        const int ResourcesViewSortingOrder = 31;
        public Action OnApplyReward;
        [SerializeField] GameObject StarsFXPrefab;
        [SerializeField] List<DailyGiftGUI> Rewards = new List<DailyGiftGUI>();
        /// <summary>
        /// Added on top of the computed helper bar fill. As written it evaluates to 1f/12, roughly
        /// 0.083.
        /// </summary>
        [SerializeField] float helperOffset = (float)1/12;
        [SerializeField] GameObject mDaysProgressBar;
        [SerializeField] Image mDaysProgressBarFillMask;
        [SerializeField] Image mDaysProgressBarFillImage;
        [SerializeField] Text mDaysProgressBarCurrentDays;
        [SerializeField] Animator ApplyButtonAnimator;
        [SerializeField] GameObject ApplyButtonContainer;
        [SerializeField] Image userPicture;
        [SerializeField] Image helperProgressBar;
        [SerializeField] List<GameObject> DayLabels;
        [SerializeField] List<GameObject> HelperSections;
        [SerializeField] Button mBuyButton;
        [SerializeField] Text mBuyButtonText;
        [SerializeField] Text mTextConsecutiveDays;
        [SerializeField] Text mTextExtendEnergyBar;
        [SerializeField] Text mDaysCount;
        [SerializeField] Text mInitialEnergy;
        [SerializeField] Text mExpandedEnergy;
        [SerializeField] GameObject mLock;
        [SerializeField] GameObject mOrLabel;
        [SerializeField] GameObject mCashIcon;
        [SerializeField] GameObject mBoostEnergyArrow;
        [SerializeField] GameObject mRewardWindow;
        [SerializeField] GameObject mBackground;
        [SerializeField] GameObject mEnergyBoostIcon;
        [SerializeField] GameObject mEnergyBoostIconAfterFreeBoost;
        [SerializeField] GameObject mRandomPriceContainer;
        [SerializeField] GameObject mDonutBox;
        [SerializeField] Text mRandomRewardQuantity;
        [SerializeField] Image mRandomRewardIcon;
        [SerializeField] Image mDay5BoostEnergyIcon;
        [SerializeField] Image mDay5EnergyIcon;

        BoostEnergyBar mBoostEnergyBar;
        IResourceTranslationController mController;
        SaveData.UserData mUser;
        BoostEnergyBarConfig mConfig;
        ResourcesView mResourcesView;
        int mOriginalSortingOrder;
        string mOriginalSortingLayer;
        /// <summary>
        /// Set while a boost purchase animation plays; Close does nothing until AllowClose clears
        /// it.
        /// </summary>
        bool isBoosting;
        /// <summary>
        /// Consecutive played days read in Init. Every animation and reward choice in this view is
        /// keyed on it.
        /// </summary>
        int DaysCount;

        DailyRewardPopupPresenter Presenter { get { return mPresenter as DailyRewardPopupPresenter; } }

        public void Close()
        {
            // Requests made during a boost are dropped rather than queued, so the popup must be
            // closed again after AllowClose runs.
            if (isBoosting == false)
                Presenter.Close();
        }

        public override void Awake()
        {
            base.Awake();
            CanvasRefresh.ForceRefresh(GetComponent<Canvas>());
        }

        public override void OnCloseCompleted()
        {
            // Undoes the ChangeLayer(mGUILayer) call made in Init.
            ResourcesView.ChangeLayer(mOverEverythingLayer);
            base.OnCloseCompleted();
        }

        /// <summary>
        /// Must run before StartSequence and ApplyReward, since it sets DaysCount, mUser,
        /// mController and mBoostEnergyBar, which they rely on.
        /// </summary>
        public void Init()
        {
            userPicture.enabled = true;
            DaysCount = TaldavexSingleton.Context.CurrentUser.Value.ConsecutivePlayedDays.Get();
            for(int i = 0; i < Rewards.Count; ++i)
            {
                // Config days are 1-based, so slot i shows the data for day i + 1.
                DailyRewardConfig.DailyRewardData rewardData = SwrveConfig.Get<DailyRewardConfig>().GetDailyGiftData(i + 1);
                if(rewardData != null)
                {
                    // Only days before today count as obtained. With DaysCount 3, slots 0 and 1
                    // are obtained, and slot 2 stays unobtained until DelayedInit animates it.
                    bool isObtained = (i < DaysCount - 1);
                    // The last slot gets no sprite or quantity, because the prize for it is drawn
                    // at random in ApplyReward.
                    if(i != Rewards.Count - 1)
                    {
                        Rewards[i].Init(isObtained, rewardData.RewardImage, rewardData.RewardQuantity.ToString());
                    }
                    else
                    {
                        Rewards[i].Init(isObtained, null, string.Empty);
                    }
                }
                else
                {
                    Debug.LogError("Can't find daily gift data for consecutive day: " + i);
                }
            }

            mUser = TaldavexSingleton.Context.CurrentUser.Get();
            mController = Presenter.GetController ();
            // Moves the shared resources HUD onto the GUI layer while the popup is open;
            // OnCloseCompleted moves it back.
            ResourcesView.ChangeLayer (mGUILayer);
            mResourcesView = Presenter.GetResourcesView ();
            mBoostEnergyBar = mResourcesView.GetComponent<BoostEnergyBar> ();

            StartCoroutine(InitProgressBars());
        }

        void InitDayProgressTexts()
        {
            InitTexts();
            var daysToShow  = LocalizationManager.GetLocal("BOOSTENERGY_ACCUMULATE_DAYS");
            // Reads mConfig, which is assigned only in InitProgressBars, so this must be called
            // from there after that assignment.
            mTextConsecutiveDays.text = string.Format(daysToShow, mConfig.DaysRequiredForFreeBoost);

            var daysCount = LocalizationManager.GetLocal("BOOSTENERGY_DAYS_PROGRESS");
            mDaysCount.text = string.Format(daysCount, mUser.ConsecutiveDaysPlayedAfterLastReward.Get(), mConfig.DaysRequiredForFreeBoost);
            mOrLabel.SetActive(true);
        }

        void InitTexts()
        {
            ChangeButtonText();

            mInitialEnergy.text = mUser.Energy.RegenCap.Get().ToString();
            // The expanded value is the current regen cap plus the boost amount from
            // BoostEnergyBarConfig, so a cap of 100 with a boost of 20 shows 120.
            mExpandedEnergy.text = (mUser.Energy.RegenCap.Get() + SwrveConfig.Get<BoostEnergyBarConfig>().EnergyIncreasedByBoost).ToString();
        }

        /// <summary>
        /// Fallback texts shown when the days progress bar is hidden, offering only the paid
        /// expansion, so the "or" label is turned off.
        /// </summary>
        void InitClassicTexts()
        {
            InitTexts();
            mTextConsecutiveDays.text = LocalizationManager.GetLocal("BOOSTENERGY_WANT_MORE_ENERGY");
            mTextExtendEnergyBar.text = LocalizationManager.GetLocal("BOOSTENERGY_EXPAND_PERMANENTLY");
            mOrLabel.SetActive(false);
        }

        /// <summary>
        /// Coroutine that positions the helper bar immediately, then sets up the
        /// days-toward-free-boost bar and possibly animates it. The counter behind that bar grows
        /// by one when the user has reached the last reward day.
        /// </summary>
        private IEnumerator InitProgressBars()
        {
            // One step per reward plus one. With 5 rewards, step is 1/6, and DaysCount 3 gives 2/6
            // + 1/12 = 5/12.
            float step = 1.0f / (Rewards.Count + 1);
            helperProgressBar.fillAmount = Mathf.Clamp(step * (DaysCount - 1), 0.0f, 1.0f) + helperOffset;

            mConfig = SwrveConfig.Get<BoostEnergyBarConfig>();
            int maxDays = mConfig.DaysRequiredForFreeBoost;
            int consecutiveDaysPlayedAfterRewards = mUser.ConsecutiveDaysPlayedAfterLastReward.Get();

            int currentDays = mUser.ConsecutivePlayedDays.Get();

            // Starts the mask at the pre-increment ratio so the animation below has a starting
            // point. For example, 2 days of 7 gives about 0.286.
            mDaysProgressBarFillMask.fillAmount = Mathf.Clamp(((float)consecutiveDaysPlayedAfterRewards/(float)maxDays), 0f , 1f);

            // Only users already at or past the last reward day count toward the free boost.
            if (currentDays >= Rewards.Count)
                mUser.ConsecutiveDaysPlayedAfterLastReward.Value++;

            consecutiveDaysPlayedAfterRewards = mUser.ConsecutiveDaysPlayedAfterLastReward.Get();

            // The days bar appears only for users who haven't bought the boost and have finished
            // the FTUE step flagged by ResourceCashLearned; everyone else gets the classic texts.
            bool activateDaysProgress = (mUser.HasBoughtBoostEnergyBar.Get() == false && FTUEUtils.FTUEData.ResourceCashLearned.Get());

            if (activateDaysProgress == true)
            {
                string daysCount = LocalizationManager.GetLocal("BOOSTENERGY_DAYS_PROGRESS");
                mDaysProgressBar.SetActive(true);

                InitDayProgressTexts();

                if (currentDays >= Rewards.Count)
                {
                    int actualDays = mUser.ConsecutiveDaysPlayedAfterLastReward.Get();

                    // Shows the previous count while the bar fills, then switches to the new count
                    // at 253 once filling ends.
                    mDaysCount.text = string.Format(daysCount, actualDays - 1, mConfig.DaysRequiredForFreeBoost);
                    mLock.SetActive(false);
                    mDaysCount.color = new Color(1f, 1f, 1f);

                    float maxAmount = Mathf.Clamp(((float)consecutiveDaysPlayedAfterRewards / (float)maxDays), 0f, 1f);
                    // Adds ProgressBarFillAmountStep each frame until the mask reaches the
                    // post-increment ratio. Going from 2/7 to 3/7 takes about 286 frames.
                    while (mDaysProgressBarFillMask.fillAmount < maxAmount)
                    {
                        mDaysProgressBarFillMask.fillAmount += ProgressBarFillAmountStep;
                        yield return new WaitForEndOfFrame();
                    }
                    mDaysCount.text = string.Format(daysCount, actualDays, mConfig.DaysRequiredForFreeBoost);
                    mDaysProgressBarFillImage.color = new Color(1f, 0f, 0f);
                }
                else
                {
                    mLock.SetActive(true);
                    // Below the last reward day the bar jumps straight to the stored ratio, greyed
                    // out, with the lock shown.
                    mDaysProgressBarFillMask.fillAmount = (float)consecutiveDaysPlayedAfterRewards / (float)maxDays;
                    mDaysCount.color = new Color(0.5f, 0.5f, 0.5f);
                    mDaysProgressBarFillImage.color = new Color(GreyColorConst, GreyColorConst, GreyColorConst);
                }

                // Reaching the configured day count grants the boost for free, but only if it
                // hasn't been bought already.
                if (consecutiveDaysPlayedAfterRewards >= maxDays && mUser.HasBoughtBoostEnergyBar.Get() == false)
                {
                    GiveFreeBoostEnergyBar();
                    mBoostEnergyArrow.GetComponent<Animation>().Play("UniversalPulseOnce");
                    InitProgressBars();
                    ChangeButtonText();
                }
            }
            else
            {
                mDaysProgressBar.SetActive(false);
                InitClassicTexts();
            }
        }

        /// <summary>
        /// A free boost skips the cash check entirely. A paid one goes ahead only if SpendCash
        /// returns true. The flag is also passed negated to RefillEnergy.
        /// </summary>
        public void GiveBoostEnergyBar(bool hasFreeBoost)
        {
            if (hasFreeBoost || mBoostEnergyBar.SpendCash (mController, mRewardWindow, mBackground))
            {
                isBoosting = true;                

                Button button = mBuyButton.GetComponent<Button> ();

                mBoostEnergyBar.ExpandEnergyBar (button, mCashIcon);
                mBoostEnergyBar.RefillEnergy (!hasFreeBoost);

                ChangeButtonText();

                // The final argument is the completion callback that clears isBoosting and so lets
                // the popup close.
                mBoostEnergyBar.InitializeRewardAnimation(mEnergyBoostIcon, 
                                                          mEnergyBoostIcon.transform.position, 
                                                          mResourcesView.mHUD.BoostEnergyIcon.position, 
                                                          mEnergyBoostIconAfterFreeBoost, 
                                                          mDaysProgressBar, () => AllowClose());

                mBoostEnergyBar.UpdateMetrics();
                // Runs the progress bar setup again after the purchase, and that run reads
                // HasBoughtBoostEnergyBar as it is now.
                StartCoroutine(InitProgressBars());
            }
        }

        public void AllowClose()
        {
            isBoosting = false;
        }

        public void ChangeButtonText()
        {
            mBuyButtonText.text = mBoostEnergyBar.GetBoostPrice().ToStringWithThousandsSeparator();
        }

        /// <summary>
        /// Marks the boost as bought and counts it before calling GiveBoostEnergyBar(true). Because
        /// of that, the free-boost condition in InitProgressBars no longer holds when it is
        /// restarted.
        /// </summary>
        void GiveFreeBoostEnergyBar()
        {
            // This local shadows the field and reloads the current user from context.
            SaveData.UserData mUser = TaldavexSingleton.Context.CurrentUser.Get ();
            mUser.HasBoughtBoostEnergyBar.Set(true);
            mUser.EnergyBoostsBought.Value ++;

            FenteRaAnalytics.LogEvent ("Markets;Energy;BoostYourEnergyBar;FreeBoostEnergyBarWon");
            GiveBoostEnergyBar (true);
        }

        /// <summary>
        /// Removes itself from both events, so it runs only once whichever one fires first.
        /// </summary>
        public void StartSequence()
        {
            LoadingController.EndFadeEvent -= StartSequence;
            OnOpenComplete -= StartSequence;

            // Login is checked in a fixed order: Facebook, then GameCenter, then GooglePlayGames.
            // The first logged-in network supplies the profile.
            UserDetail fb = null;
            if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
            {
                fb = SocialController.GetUserDetail(SocialNetwork.Facebook);
            }
            else if (SocialController.IsLoggedIn(SocialNetwork.GameCenter))
            {
                fb = SocialController.GetUserDetail(SocialNetwork.GameCenter);
            }
            else if (SocialController.IsLoggedIn(SocialNetwork.GooglePlayGames))
            {
                fb = SocialController.GetUserDetail(SocialNetwork.GooglePlayGames);
            }

            // The day animation waits for the profile picture when there is one. The download
            // callback starts DelayedInit on both success and failure.
            if (fb != null && !string.IsNullOrEmpty(fb.PictureUrl) && fb.IsSilhouhette == false)
            {
                ImageLoader loader = new ImageLoader(fb.PictureCache);

                UIImageDownloadCallback callback = new UIImageDownloadCallback(userPicture);
                callback.RegisterOnComplete(() => StartCoroutine(DelayedInit()));
               
                loader.LoadAsync(fb.PictureUrl, callback);
            }
            else
            {
                StartCoroutine(DelayedInit());
            }
        }

        /// <summary>
        /// Starts the day animation, optionally after a delay.
        /// </summary>
        IEnumerator DelayedInit(float delay = 0)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            // "plus" means the user is past the last reward day. Each branch below ends up passing
            // this same value to AnimateDay.
            bool plus = DaysCount > Rewards.Count;
            
            if(DaysCount > 1)
            {
                if(DaysCount > Rewards.Count)
                {
                    AnimateDay(DaysCount , true);
                }
                else
                {
                    AnimateDay(DaysCount , false);
                }
            }
            else
            {
                AnimateDay(DaysCount , plus);
            }
            
            StartCoroutine(DelayedAnimation(0f , plus));
        }

        /// <summary>
        /// Clamps the day to a valid slot, so DaysCount 8 with 5 rewards animates slot 4. Past the
        /// end, the helper bar is filled and its animation played; otherwise it grows by one step
        /// over 0.25 s.
        /// </summary>
        void AnimateDay(int consecutiveDay , bool plus)
        {
            MasterAudio.PlaySoundAndForget ("Daily_Gift_Gauge");
            int index = Mathf.Clamp(consecutiveDay - 1,0,Rewards.Count - 1);
            Rewards[index].Animate(StarsFXPrefab , plus);
           
            if(plus) 
            {   
                helperProgressBar.fillAmount = 1;
                helperProgressBar.GetComponent<Animation>().Play();
            }
            else
                StartCoroutine(AnimateHelper(0.25f,consecutiveDay));

            // The last slot also clears the materials on its two energy icons, which are separate
            // from the slot's gift image.
            if(index == Rewards.Count - 1)
            {
                mDay5BoostEnergyIcon.material = null;
                mDay5EnergyIcon.material = null;
            }
        }

        /// <summary>
        /// Shows the apply button, then after 0.06 s plays today's day label animation (not when
        /// past the end) and pulses the button.
        /// </summary>
        IEnumerator DelayedAnimation(float delay, bool plus)
        {
            yield return new WaitForSeconds(delay);
            ApplyButtonAnimator.SetBool("Visible" , true); 
            yield return new WaitForSeconds(0.06f);
            if(!plus) DayLabels[Mathf.Clamp(DaysCount - 1,0,Rewards.Count - 1)].GetComponent<Animation>().Play();
            ApplyButtonAnimator.SetTrigger("Pulse");
        }

        /// <summary>
        /// Moves the helper bar from the previous day's fill to this day's fill over animLength
        /// seconds. With 5 rewards and animLength 0.25, the gap is 1/6, so speed is 2/3 per second.
        /// </summary>
        IEnumerator AnimateHelper(float animLength, int consecutiveDays, float delay = 0)
        {   
            float step = 1.0f / (Rewards.Count + 1);
            float fillFrom = Mathf.Clamp(step * (consecutiveDays - 1), 0.0f, 1.0f) + helperOffset;
            float fillTo   = Mathf.Clamp(step *  consecutiveDays, 0.0f, 1.0f) + helperOffset;


            float fillAmount = fillTo - fillFrom;
            
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            if (fillAmount > 0.0f)
            {
                float speed = fillAmount/animLength;

                while (helperProgressBar.fillAmount < fillTo)
                {
                    helperProgressBar.fillAmount =  Mathf.MoveTowards(helperProgressBar.fillAmount, fillTo, speed * Time.deltaTime);
                    yield return new WaitForEndOfFrame();
                }
            }

            // Plays the section animation for this day once the fill reaches its target, or right
            // away when there is no gap to fill.
            HelperSections[Mathf.Clamp(consecutiveDays - 1 , 0 , Rewards.Count)].GetComponent<Animation>().Play();
        }        

        /// <summary>
        /// Logs the click first. Before the last reward day the presenter applies that day's
        /// configured reward. From the last day on, the reward window is swapped for the random
        /// prize sequence. OnApplyReward fires right away in both cases, before that sequence
        /// finishes.
        /// </summary>
        public void ApplyReward()
        {
            MasterAudio.PlaySoundAndForget ("Progression_Popup_Complete");

            LogSwrveEvent();

            if(DaysCount < Rewards.Count)
            {
                // DaysCount is used directly as the 1-based config day, matching the i + 1 lookup
                // in Init.
                var reward = SwrveConfig.Get<DailyRewardConfig>().GetDailyGiftData(Mathf.Clamp(DaysCount , 0 , Rewards.Count));
                Presenter.ApplyReward(reward);
            }
            else
            {
                mRewardWindow.SetActive(false);
                mRandomPriceContainer.SetActive(true);
                var rewardO = Presenter.GetRandomReward();
                StartCoroutine(FifthDayRewardAnimation(rewardO));
            }

            if(OnApplyReward != null)
                OnApplyReward();
        }

        /// <summary>
        /// Fills in the prize display, then plays the appearance, show and collect animations at
        /// 0.8 s, 1 s and 1.6 s intervals. The reward is granted and saved only after about 3.4 s,
        /// and then the popup closes.
        /// </summary>
        IEnumerator FifthDayRewardAnimation(RandomDailyReward.Reward reward)
        {
            Animation donutBoxAnimation = mDonutBox.GetComponent<Animation>();

            mRandomRewardQuantity.text = "+" + reward.RewardAmount;
            mRandomRewardIcon.sprite   = reward.Image;

            mRandomPriceContainer.GetComponent<Animation>().Play("RandomDailyGiftAppearance");
            yield return new WaitForSeconds(0.8f);
            MasterAudio.PlaySoundAndForget("Task_Complete");
            donutBoxAnimation.Play("ShowRandomPrize");
            yield return new WaitForSeconds(1f);
            donutBoxAnimation.Play("CollectRandomPrize");
            yield return new WaitForSeconds(1.6f);

            reward.GiveReward();

            Presenter.SaveAndUpdateAchievements();
         
            // Still goes through Close, so it has no effect while isBoosting is set.
            Close();
        }

        /// <summary>
        /// Raises the stored DailyGiftMaxDays metric when today's streak beats it, then logs the
        /// click. The label is capped at Day5, so 9 days logs "Day5".
        /// </summary>
        void LogSwrveEvent()
        {   
            Datum<int> daysOnMaximumReward = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().DailyGiftMaxDays;

            if(DaysCount > daysOnMaximumReward.Get())
                daysOnMaximumReward.Set(DaysCount);

            var name = "DailyGift;clicked";
            var options = new Dictionary<string, object>();

            options.Add("DaysCount", string.Format("Day{0}", Math.Min(DaysCount, 5)));

            FenteRaAnalytics.LogEvent(name, options);
        }

        /// <summary>
        /// Image loader callback that puts the downloaded texture on a UI Image and then runs the
        /// registered completion actions.
        /// </summary>
        class UIImageDownloadCallback : AbstractImageLoaderCallback
        {
            private Image mImage;

            public UIImageDownloadCallback(Image image)
            {
                mImage = image;
            }
				
            /// <summary>
            /// Starts as an empty action so it can be invoked before anything is registered;
            /// RegisterOnComplete adds to it.
            /// </summary>
            private Action mOnDownloadComplete = () => {};		

            public override void OnSuccess (string url , Texture2D texture)
            {
                // Builds a sprite covering the whole texture with a centred pivot.
                if (mImage != null)
                    mImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                mOnDownloadComplete();
            }

            public override void OnFailure(string url , string error)
            {
                Debug.LogError(error);
                // Failure still runs the completion actions, so the popup sequence goes on without
                // the picture.
                mOnDownloadComplete();
            }

            public void RegisterOnComplete(Action callback)
            {
                mOnDownloadComplete += callback;
            }
        }
    }
}
