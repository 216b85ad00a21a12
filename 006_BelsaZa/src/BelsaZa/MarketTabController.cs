/*
 * Handles one market tab. Clicking it reports its index to MarketPopUpView, deselects the linked
 * tabs and then selects itself. Selection swaps between a selected and an unselected panel and
 * either fades the background or sets its alpha directly, while mIsActive records the current
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    public class MarketTabController : MonoBehaviour
    {
        private const string FadeInAnimation = "FadeInBackground";
        private const string FadeOutAnimation = "FadeOutBackground";

        [SerializeField] private GameObject mSelectedPanel;
        [SerializeField] private GameObject mUnSelectedPanel;
        [SerializeField] private Animation mBackgroundAnimation;
        [SerializeField] private Image mBackgroundImage;
        [SerializeField] private List<MarketTabController> mOtherTabs;

        private bool mIsActive = false;
        private MarketPopUpView mView;
        private int mTabNumber;

        public void Init(MarketPopUpView view, int tabNumber)
        {
            mView = view;
            mTabNumber = tabNumber;
        }

        public void OnTabClicked(bool animated)
        {
            // Clicking the tab that is already selected does nothing, so the view receives no
            // repeat swap.
            if (mIsActive)
            {
                return;
            }
            // Clic on a new tab
            // SELECT panel is shown
            mView.OnTabClick(mTabNumber);
            for (int i = 0; i < mOtherTabs.Count; i++)
            {
                mOtherTabs[i].SwitchLayer(false, animated);
            }
            SwitchLayer(true, animated);
        }

        public void OnTabClicked()
        {
            OnTabClicked(true);
        }

        public void SwitchLayer(bool enable, bool animated)
        {
            mSelectedPanel.SetActive(enable);
            mUnSelectedPanel.SetActive(!enable);

            // A running fade is stopped so that it cannot override the new fade or the directly
            // set alpha.
            if (mBackgroundAnimation.isPlaying)
            {
                mBackgroundAnimation.Stop();
            }

            // Branches compare against the previous mIsActive, which is updated only at the end. A
            // tab fades in when it becomes selected and fades out when it loses selection, and a
            // tab that was already unselected just gets a transparent alpha.
            if (enable && !mIsActive)
            {
                if (animated)
                {
                    mBackgroundAnimation.Play(FadeInAnimation);
                }
                else
                {
                    // Without animation, the background is set fully opaque at once.
                    mBackgroundImage.color = new Color(1, 1, 1, 1);
                }
            }
            else if (!enable && mIsActive)
            {
                if (animated)
                {
                    mBackgroundAnimation.Play(FadeOutAnimation);
                }
                else
                {
                    mBackgroundImage.color = new Color(1, 1, 1, 0);
                }
            }
            else if (!enable)
            {
                mBackgroundImage.color = new Color(1, 1, 1, 0);
            }

            mIsActive = enable;
        }
    }
}
