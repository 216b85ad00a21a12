/*
 * Fills the come-back gift popup in one of two layouts, turning one content group on and the other
 * off. The retention layout shows the reward's amount and localized resource name, taken from the
 * presenter. The achievement layout shows the given texture and amount. The accept button hands
 * off to the presenter.
 */
using UnityEngine;
using UnityEngine.UI;
using static DynamicRetentionSystem;

namespace BelsaZa
{
    [GUI(typeof(ComeBackGiftPresenter))]
    public class ComeBackGiftView : GUIBaseView, IComeBackGiftView
    {
        [SerializeField]
        private GameObject mRetentionContent;
        [SerializeField]
        private GameObject mAchievementContent;
        [SerializeField]
        private RawImage mResourceImage;
        [SerializeField]
        private Text mResourceAmount;
        [SerializeField]
        private Text mResourceName;

        private ComeBackGiftPresenter Presenter { get { return mPresenter as ComeBackGiftPresenter; } }

        public void InitRetention()
        {
            Reward reward = Presenter.GetRewardInfo();
            mRetentionContent.SetActive(true);
            mAchievementContent.SetActive(false);
            mResourceAmount.text = reward.resourceAmount.ToString();
            mResourceName.text = DynamicRetentionSystem.GetLocalizedResourceName(reward.resourceName);
        }

        public void InitAchievementReward(Texture resourceTexture, int resourceAmount)
        {
            mRetentionContent.SetActive(false);
            mAchievementContent.SetActive(true);
            mResourceImage.texture = resourceTexture;
            // mResourceName is left as it is in this layout; only the retention path sets it.
            mResourceAmount.text = resourceAmount.ToString();
        }

        // Called by button
        public void OnAcceptClicked()
        {
            Presenter.AcceptGift();
        }
    }
}
