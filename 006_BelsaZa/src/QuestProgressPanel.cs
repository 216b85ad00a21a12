/*
 * Pops up a quest progress panel and animates its bar from the progress last seen to the current
 * progress. If the quest reaches its target, the panel grants the reward, and then it hides
 * itself. Init fills in the title, reward map, bar values and icons, then calls Show, which plays
 * the show clip forward. The clip's end event starts the fill coroutine, and every path after it,
 * with or without a reward, ends in a delayed hide. Hide plays the same clip backwards, and its
 * end event deactivates the panel and runs the callback passed to Init; mIsHiding lets each end
 * event act only in its own direction.
 */
using System.Collections;
using System.Collections.Generic;
using BelsaZa;
using SaveData;
using UnityEngine;
using UnityEngine.UI;
using Ease = Equations.Ease;

public class QuestProgressPanel : MonoBehaviour
{
    [SerializeField]
    BelsaZa.CaseProgressPanelView mView;

    [SerializeField]
    BelsaZa.ProgressPanel mQuestPanel = null;

    [SerializeField]
    Animation mAnimation = null;

    [SerializeField]
    Text mRewardAmount = null;

    [SerializeField]
    Image mRewardIcon = null;

    [SerializeField]
    Image mQuestIcon = null;

    const string ShowAnimName = "QuestPanelShowHide";

    //ProgressBar params
    private float FillProgressBarLenght = 0.5f;
    /// <summary>
    /// Runs once the panel has fully hidden; Init replaces it with the caller's callback.
    /// </summary>
    System.Action OnQuestProgressEnd = () => { };

    //Status varibles
    private bool mIsHiding = true;

    //Quest Progress params
    private int mTargetValue = 0;
    /// <summary>
    /// Bar positions as fractions of the target: the saved last-seen progress and the current
    /// progress, so 3 and 7 of 10 give 0.3 and 0.7.
    /// </summary>
    private float mCurrentProgressionValue;
    private float mNextProgressionValue;

    QuestItem.Quest mQuest = null;

    /// <summary>
    /// Maps each reward type string to the action that grants RewardAmount of it; the keys must
    /// match those in UpdateUserPropertyValue for the metrics to count.
    /// </summary>
    Dictionary<string, System.Action> mRewardMap;

    /// <summary>
    /// Order matters: the reward map and the progress values must exist before Show, since the end
    /// of the show animation starts the fill that reads them.
    /// </summary>
    public void Init(QuestItem.Quest quest, System.Action onQuestProgressEnd)
    {
        OnQuestProgressEnd = onQuestProgressEnd;

        mQuest = quest;
        SetTitle();
        SetupRewardMap();

        SetProgressionValues();

        SetQuestIcon();
        SetReward();

        Show();
    }

    void SetTitle()
    {
        // Targets above 1 use the plural key, which has a _PLU suffix. The target number, inside a
        // red rich-text color tag, fills the {0} slot of the localized text.
        var localID = (mQuest.GetTargetValue() > 1) ? mQuest.mLocaleID + "_PLU" : mQuest.mLocaleID;
        var targetValue = string.Format("<color=red>{0}</color>", mQuest.GetTargetValue().ToStringWithThousandsSeparator());
        mQuestPanel.Title.text = string.Format(LocalizationManager.GetLocal(localID), targetValue);
    }

    void SetupRewardMap()
    {
        // The lambdas read mQuest.RewardAmount when they run, not when the map is built.
        mRewardMap = new Dictionary<string, System.Action>
        {
            { "Coins", () => { GiveResource(ResourceType.SocialCoins, mQuest.RewardAmount); } },
            { "Energy", () => { GiveResource(ResourceType.Energy, mQuest.RewardAmount); } },
            { "Cash", () => { GiveResource(ResourceType.Cash, mQuest.RewardAmount); } },

            { "ConsumableSmall", () => { GiveItem(EconomyConfig.EnergyPackType.Small, mQuest.RewardAmount); } },
            { "ConsumableMedium", () => { GiveItem(EconomyConfig.EnergyPackType.Medium, mQuest.RewardAmount); } },
            { "ConsumableLarge", () => { GiveItem(EconomyConfig.EnergyPackType.Large, mQuest.RewardAmount); } },

            { "TimeBooster", () => { GiveBooster(BoosterInventory.TacticalBoosterType.Time, mQuest.RewardAmount); } },
            { "HelperBooster", () => { GiveBooster(BoosterInventory.TacticalBoosterType.Helper, mQuest.RewardAmount); } },
            { "MultiplierBooster", () => { GiveBooster(BoosterInventory.TacticalBoosterType.Multiplier, mQuest.RewardAmount); } },
        };
    }

    void SetProgressionValues()
    {
        mTargetValue = mQuest.GetTargetValue();

        mCurrentProgressionValue = (float)mQuest.LastProgressSeen / (float)mTargetValue;
        mNextProgressionValue = (float)mQuest.Progress / (float)mTargetValue;

        mQuestPanel.CompletionSliders[0].value = mCurrentProgressionValue;
        // Turns the bar value back into units, rounded up and kept between 0 and the target; with
        // target 10 and a bar of 0.3 this reads "3 / 10".
        var progress = Mathf.Clamp(Mathf.CeilToInt(mQuestPanel.CompletionSliders[0].value * mTargetValue), 0, mTargetValue);
        mQuestPanel.CompletionPercentage[0].text = string.Format("{0} / {1}", progress.ToStringWithThousandsSeparator(), mTargetValue.ToStringWithThousandsSeparator());
    }

    void SetReward()
    {
        mRewardAmount.text = string.Format("+{0}", mQuest.RewardAmount.ToStringWithThousandsSeparator());

        // If the reward type has no icon path, the sprite keeps whatever it already had.
        if (Quest.RewardIconMap.ContainsKey(mQuest.mRewardType))
        {
            var path = Quest.RewardIconMap[mQuest.mRewardType];
            mRewardIcon.sprite = CoreEngine.BundleManager.AssetLoader.LoadAsset<Texture2D>(path).CreateSprite();
        }
    }

    void SetQuestIcon()
    {
        if (Quest.QuestIconMap.ContainsKey(mQuest.mQuestAction))
        {
            var path = Quest.QuestIconMap[mQuest.mQuestAction];
            mQuestIcon.sprite = CoreEngine.BundleManager.AssetLoader.LoadAsset<Texture2D>(path).CreateSprite();
        }
    }

    public void Show()
    {
        LockInputManager.EnableGUIInput(true);
        EventSystemLock.Unlock();

        gameObject.SetActive(true);
        mIsHiding = false;

        // Speed is reset to 1 because Hide leaves the clip at speed -1.
        mAnimation[ShowAnimName].speed = 1;
        mAnimation.Play(ShowAnimName);

        DarkTonic.MasterAudio.MasterAudio.PlaySound("Open_Window");
    }

    IEnumerator DelayedHide()
    {
        yield return new WaitForSeconds(1.3f);
        Hide();
    }

    void Hide()
    {
        mIsHiding = true;

        // Starting from the clip's end at speed -1 plays the show animation backwards as the hide.
        mAnimation[ShowAnimName].time = mAnimation[ShowAnimName].length;
        mAnimation[ShowAnimName].speed = -1;
        mAnimation.Play(ShowAnimName);

        DarkTonic.MasterAudio.MasterAudio.PlaySound("Open_Window");
    }

    // Called by the animator ///
    void OnHideAnimEnd()
    {
        // Acts only after Hide has set mIsHiding, so this event does nothing while the panel is
        // being shown.
        if (!mIsHiding)
            return;

        gameObject.SetActive(false);

        if (OnQuestProgressEnd != null)
            OnQuestProgressEnd();
    }

    void OnShowAnimEnd()
    {
        // Skipped once Hide has begun, so the fill runs only after a forward show.
        if (mIsHiding)
            return;

        StartCoroutine(ProgressionFeedbackInProgress());
    }

    IEnumerator ProgressionFeedbackInProgress()
    {
        float time = 0;

        DarkTonic.MasterAudio.MasterAudio.PlaySound("Progression_Popup");

        // Eases the bar with an in-out quad curve over FillProgressBarLenght seconds and refreshes
        // the count each frame; 0.3 to 0.7 over 0.5 seconds passes "5 / 10" near the middle.
        while (time <= FillProgressBarLenght)
        {
            time += Time.deltaTime;
            var ease = Equations.ChangeFloat(time, mCurrentProgressionValue, mNextProgressionValue - mCurrentProgressionValue, FillProgressBarLenght, Ease.EaseInOutQuad);
            mQuestPanel.CompletionSliders[0].value = ease;

            var progress = Mathf.Clamp(Mathf.CeilToInt(mQuestPanel.CompletionSliders[0].value * mTargetValue), 0, mTargetValue);
            mQuestPanel.CompletionPercentage[0].text = string.Format("{0} / {1}", progress.ToStringWithThousandsSeparator(), mTargetValue.ToStringWithThousandsSeparator());

            yield return new WaitForEndOfFrame();
        }

        mQuest.ProgressShown();

        // A fraction of 1 or more means the target is reached. The reward path hides through
        // OnRewardGiven, so only the other branch starts DelayedHide here.
        if (mNextProgressionValue >= 1)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("Daily_Gift_Cheer");
            GiveReward();

            var values = new System.Collections.Generic.Dictionary<string, object>();
            values.Add("Type", mQuest.mQuestAction);
            FenteRaAnalytics.LogEvent("Quest;Completed", values);

            TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().QuestsCompleted.Value++;
        }
        else
        {
            StartCoroutine(DelayedHide());
        }
    }

    void GiveReward()
    {
        // An unknown reward type is logged and grants nothing, but it still calls OnRewardGiven,
        // so the panel hides and the callback runs.
        if (mRewardMap.ContainsKey(mQuest.mRewardType))
        {
            mRewardMap[mQuest.mRewardType]();

            // Metrics are updated only for known types, after the grant.
            UpdateUserPropertyValue(mQuest.mRewardType, mQuest.RewardAmount);
        }

        else
        {
            Debug.LogWarning("Unkown reward type: [" + mQuest.mRewardType + "].");
            OnRewardGiven();
        }
    }

    void GiveResource(ResourceType resType, int amount)
    {
        // The fly-to animation starts at the reward icon and ends at the matching resource icon.
        // The amount is granted as the animation starts, and the hide delay begins.
        ResourceTranslationFXGenerator.LaunchAnimationSequence(resType, amount, mRewardIcon.transform.position,
            mView.Controller.GetIconPosition(resType), null, true);
        ResourcesHelper.GiveResource(resType, amount);
        OnRewardGiven();
    }

    void GiveItem(EconomyConfig.EnergyPackType itemType, int amount)
    {
        // Items and boosters have no resource icon of their own, so the animation uses the reward
        // sprite and its size and flies toward the ResourceType.None position.
        ResourceTranslationFXGenerator.LaunchAnimationSequence(mRewardIcon.rectTransform.sizeDelta, amount, mRewardIcon.transform.position,
            mView.Controller.GetIconPosition(ResourceType.None), null, true, null, null, mRewardIcon.sprite, 0.6f);
        InventoryData.AddInventoryItem(itemType, amount);
        OnRewardGiven();
    }

    void GiveBooster(BoosterInventory.TacticalBoosterType boosterType, int amount)
    {
        ResourceTranslationFXGenerator.LaunchAnimationSequence(mRewardIcon.rectTransform.sizeDelta, amount, mRewardIcon.transform.position,
            mView.Controller.GetIconPosition(ResourceType.None), null, true, null, null, mRewardIcon.sprite, 0.6f);
        TacticalBooster.AddBoosterToInventory(boosterType, amount);
        OnRewardGiven();
    }

    void OnRewardGiven()
    {
        StartCoroutine(DelayedHide());
    }

    void UpdateUserPropertyValue(string rewardType, int amount)
    {
        MetricsData metrics = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();

        // Keys mirror those of mRewardMap. The three consumable sizes share one counter, as do the
        // three booster kinds, and any other type adds nothing.
        switch (rewardType)
        {
            case "Coins":
                metrics.QuestRewardCoins.Value += amount;
                break;
            case "Energy":
                metrics.QuestRewardEnergy.Value += amount;
                break;
            case "Cash":
                metrics.QuestRewardCash.Value += amount;
                break;

            case "ConsumableSmall":
            case "ConsumableMedium":
            case "ConsumableLarge":
                metrics.QuestRewardConsummable.Value += amount;
                break;

            case "TimeBooster":
            case "HelperBooster":
            case "MultiplierBooster":
                metrics.QuestRewardBoosters.Value += amount;
                break;
        }
    }
}
