/*
 * Unity view for the case-unlock popup, bound to its presenter by the GUI attribute and to the
 * fixed-data model by the MockModel attribute. Button handlers forward to the presenter. When cash
 * is short, the presenter calls back to close this popup and run the market action once closing
 * completes.
 */
using DexterUtils;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [MockModel(typeof(MockWorldmapNewCaseUnlockModel))]
    [GUI(typeof(WorldmapNewCaseUnlockPresenter))]
    public class WorldmapNewCaseUnlockView : GUIBaseView, IWorldmapNewCaseUnlockView
    {
        [SerializeField] private Text mTimeRemaining;
        [SerializeField] private Text mSocialCoinAmount;
        [SerializeField] private Text mRealMoneyAmount;
        [SerializeField] private Image mSocialCoin;
        [SerializeField] private GameObject mLockedGroup;
        [SerializeField] private GameObject mUnlockedGroup;
        [SerializeField] private GameObject[] mTranslationWarningObjectsToShow;
        [SerializeField] private GameObject[] mTranslationWarningObjectsToHide;

        private bool mStartUpdate;

        private WorldmapNewCaseUnlockPresenter Presenter
        {
            get { return mPresenter as WorldmapNewCaseUnlockPresenter; }
        }

        /// <summary>
        /// Writes the integer cost as plain text.
        /// </summary>
        public void SetCost(int socialCoins)
        {
            CultureInfo culture = PriceTableManager.GetCultureInfo();
            mSocialCoinAmount.text = socialCoins.ToString();
        }

        public void StartUpdate()
        {
            mStartUpdate = true;
        }

        public void OnSocialCoinsClicked()
        {
            UIEventManager.LogEvent(gameObject, Vector2.zero);
            Presenter.OnSocialCoinsClicked(CloseOnNotEnoughResource);
        }

        /// <summary>
        /// The action is attached to OnCloseComplete before closing, so it runs after this popup
        /// has finished closing.
        /// </summary>
        private void CloseOnNotEnoughResource(Action onCloseCallback)
        {
            OnCloseComplete += onCloseCallback;
            Presenter.Close();
        }

        public void OnCloseClicked()
        {
            Presenter.Close();
        }

        public RectTransform GetSpendResourcesDestination()
        {
            return mSocialCoin.rectTransform;
        }

        /// <summary>
        /// True shows the warning objects and hides the others; false does the reverse.
        /// </summary>
        public void ShowTranslationWarning(bool show)
        {
            SetGameObjectsActive(mTranslationWarningObjectsToShow, show);
            SetGameObjectsActive(mTranslationWarningObjectsToHide, !show);
        }

        /// <summary>
        /// Applies the same active state to every element; an empty array leaves everything
        /// unchanged.
        /// </summary>
        private void SetGameObjectsActive(GameObject[] objects, bool active)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].SetActive(active);
            }
        }
    }
}
