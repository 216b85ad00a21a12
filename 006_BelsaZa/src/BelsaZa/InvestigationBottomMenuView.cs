using UnityEngine.UI;
using UnityEngine;
using System.Collections;

namespace BelsaZa
{
    /// <summary>
    /// This class work for detective trail mode scene.
    /// It is in charge to control the bottom menu button animation.
    /// </summary>
    [GUI(typeof(InvestigationBottomMenuPresenter))]
    public sealed class InvestigationBottomMenuView : GUIBaseView, IInvestigationBottomMenuView
    {
        [SerializeField]
        private Button mMarketButton;

        [SerializeField]
        private Animator mDailyQuestAnimator;

        [SerializeField]
        private Button mDailyQuestButton;

        private IEnumerator mCheckDailyChallengeCoroutine;

        private InvestigationBottomMenuPresenter Presenter
        {
            get { return mPresenter as InvestigationBottomMenuPresenter; }
        }

        private bool mDisposed = false;

        private bool mIsDailyChallengeButtonIdle = true;

        public Button MarketButton
        {
            get { return mMarketButton; }
        }

        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }

        public void WorldMapButtonClicked()
        {
            Presenter.LoadWorldMap();
        }

		public void MarketButtonClicked()
        {
            Presenter.OpenMarket();
        }

        public void OptionClicked()
        {
            Presenter.OpenOption();
        }

        public void OnDailyQuestClicked()
        {
            Presenter.OnDailyQuestClicked();
        }

        #region Daily Quests

        public override void OnOpenCompleted()
        {
            base.OnOpenCompleted();
            if (FTUEUtils.FTUEData.TacticalBoosterLearned.Value == true)
            {
                // start quest interface
                QuestController.Init();

                // unlock button
                mDailyQuestButton.gameObject.SetActive(true);

                // call animator
                mDailyQuestAnimator.SetTrigger("Idle");

                // Reset after the Idle trigger and before the first check, so that check fires
                // Shake if a new quest is already waiting.
                mIsDailyChallengeButtonIdle = true;

                // start coroutine to check, what animator need to start
                mCheckDailyChallengeCoroutine = CheckDailyChallenge(5);
                // The handle is kept so OnCloseCompleted and Dispose can stop this exact
                // coroutine; the first check runs at once, then every 5 seconds.
                StartCoroutine(mCheckDailyChallengeCoroutine);
            }
            else
            {
                // Hidden until TacticalBoosterLearned is true, and no polling coroutine is started
                // in that case.
                mDailyQuestButton.gameObject.SetActive(false);
            }

            //if resource cash is not learned then
            //hide market gui because it is not used yet
            if (!FTUEUtils.FTUEData.ResourceCashLearned.Get())
            {
                // Only ever hidden here, never shown again, so the button's scene state decides
                // visibility once cash is learned.
                mMarketButton.gameObject.SetActive(false);
            }
        }

        public override void OnCloseCompleted()
        {
            base.OnCloseCompleted();
            // Null when the daily quest feature was not learned, since the coroutine was never
            // started.
            if (mCheckDailyChallengeCoroutine != null)
            {
                StopCoroutine(mCheckDailyChallengeCoroutine);
            }

            mCheckDailyChallengeCoroutine = null;
        }

        IEnumerator CheckDailyChallenge(float period)
        {
            while (true)
            {
                UpdateDailyChallenge();

                yield return new WaitForSeconds(period);
            }
        }

        /// <summary>
        /// A trigger fires only when the quest state changes, so the animation is not restarted on
        /// every 5 second check while it stays the same.
        /// </summary>
        private void UpdateDailyChallenge()
        {
            // set animator of daily challenge button
            if (QuestController.HasNewQuest() == true && mIsDailyChallengeButtonIdle == true)
            {
                mDailyQuestAnimator.SetTrigger("Shake");
                mIsDailyChallengeButtonIdle = false;
            }
            else if (QuestController.HasNewQuest() == false && mIsDailyChallengeButtonIdle == false)
            {
                mDailyQuestAnimator.SetTrigger("Idle");
                mIsDailyChallengeButtonIdle = true;
            }
        }

        #endregion

        /// <summary>
        /// Guarded by mDisposed so repeated calls stop the coroutine only once, while the base
        /// Dispose still runs each time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (mCheckDailyChallengeCoroutine != null)
                {
                    StopCoroutine(mCheckDailyChallengeCoroutine);
                }

                mCheckDailyChallengeCoroutine = null;

                mDisposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
