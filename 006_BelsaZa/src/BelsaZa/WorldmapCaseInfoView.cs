/*
 * Case info popup on the world map. It shows the case number, thumbnail and name, and it switches
 * between four child state objects (not downloaded, downloading, error, downloaded) based on the
 * progress value the presenter sends. While the downloading state is current, Update refreshes the
 * progress bar and a megabyte count every frame. The state objects call back into OnLaunchCase and
 * OnDownloadCase, which pass through the presenter to the model.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using CoreEngine.BundleManager;

namespace BelsaZa
{
    [GUIAttribute(typeof(WorldmapCaseInfoPresenter))]
    public class WorldmapCaseInfoView : GUIBaseView, IWorldmapCaseInfoView
    {
        private const string ThumbnailPrefix = "VC_";
        /// <summary>
        /// Popup height applied when the untranslated warning is shown.
        /// </summary>
        private const float TranslationWarningPopupHeight = 352f;

        [SerializeField]
        private Image mCaseThumbnail;
        
        [SerializeField]
        private Text mCaseNumber;
        
        [SerializeField]
        private Text mCaseName;

        [SerializeField]
        private Animation mAnim;

        [SerializeField]
        private AnimationClip mBloodAnim;

        [SerializeField]
        private GameObject mTranslationWarning;

        [SerializeField]
        private GameObject mLanguageFlag;

        /// <summary>
        /// The four state objects; ChangeState activates one and deactivates the previous one.
        /// </summary>
        [SerializeField]
        private WorldMapCaseInfoNotDownloaded mNotDownloaded;
        [SerializeField]
        private WorldMapCaseInfoDownloading mDownloading;
        [SerializeField]
        private WorldMapCaseInfoError mError;
        [SerializeField]
        private WorldMapCaseInfoDownloaded mDownloaded;

        [SerializeField]
        private Image mProgressBar;

        [SerializeField]
        private Text mPercentage;

        [SerializeField]
        private Toggle mShareCheckbox;

        /// <summary>
        /// Null until the first SetState call.
        /// </summary>
        private WorldMapCaseInfoState mState;

        /// <summary>
        /// Bundles that belong to the displayed case; SetState chooses the downloaded state only
        /// once all of them report Done.
        /// </summary>
        private List<string> mCurrentBundles = new List<string>();

        public override string SortingLayerName
        {
            get
            {
                return "Covering";
            }
        }

        private WorldmapCaseInfoPresenter Presenter
        {
            get
            {
                return mPresenter as WorldmapCaseInfoPresenter;
            }
        }

        public void DisplayCaseInfo(IWorldmapMarkerModel caseData)
        {
            // The label's current text serves as the format string, so this must run only once per
            // view; a second call would format text that is already formatted.
            mCaseNumber.text = string.Format(mCaseNumber.text, caseData.Number);
            mCaseThumbnail.sprite = AssetLoader.LoadAsset<Texture2D>(ThumbnailPrefix + caseData.Name).CreateSprite();
            mCaseName.text = caseData.Name.GetLocal();
            // The checkbox reflects the static share choice, which may have been left by an
            // earlier popup.
            mShareCheckbox.isOn = WorldmapCaseInfoModel.ShareCase;
            mCurrentBundles = NavigationController.RequestBundlesFromCaseName(caseData.Name);

            MasterAudio.PlaySoundAndForget("Open_Map_Popup");
        }

        public IWorldmapMarkerModel GetMarketData()
        {
            return Presenter.MarkerData;
        }

        /// <summary>
        /// An empty bundle list counts as complete.
        /// </summary>
        private bool IsCaseBatchComplete()
        {
            foreach (string itr in mCurrentBundles)
            {
                if (DownloadManager.GetDownloadState(itr) != DownloadState.Done)
                {
                    return false;
                }
            }

            return true;
        }

        public void Update()
        {
            // Reference comparison against the downloading state object.
            if (mState == mDownloading)
            {
                float progress = Presenter.MarkerData.DownloadProgress;
                mProgressBar.fillAmount = progress;

                // Example: progress 0.5 of 104,857,600 bytes gives 52,428,800 and shows
                // "50/100MB"; integer division drops fractions, so 1.5 MB shows as 1.
                int downloadedBytes = Mathf.CeilToInt(progress * Presenter.MarkerData.CaseTotalBytes);
                string stats = string.Format("{0}/{1}MB", downloadedBytes / 1024 / 1024, Presenter.MarkerData.CaseTotalBytes / 1024 / 1024);
                mPercentage.text = stats;

            }
        }

        public void SetState(float progress)
        {
            // NaN is tested first because it fails every comparison below and would otherwise fall
            // through to the downloading state.
            if (float.IsNaN(progress))
            {
                ChangeState(mError);
            }
            else if (progress <= 0.0f)
            {
                ChangeState(mNotDownloaded);
            }
            else if (progress >= 1.0f && IsCaseBatchComplete())
            {
                ChangeState(mDownloaded);
            }
            else
            {
                ChangeState(mDownloading);
            }
        }

        public void OnLaunchCase()
        {
            Presenter.OnLaunchCase();
            // Closes right after launching, which also removes the progress subscription.
            Presenter.Close();
        }

        public void OnDownloadCase()
        {
            Presenter.OnDownloadCase();
        }

        public void OnCloseClicked()
        {
            if (Presenter != null)
            {
                Presenter.Close();
            }
        }

        private void ChangeState(WorldMapCaseInfoState newState)
        {
            // Re-entering the current state is ignored, so EnterState effects such as the
            // downloaded sound run once per change.
            if (mState == newState)
            {
                return;
            }

            if (mState != null)
            {
                // The downloading state may start the blood animation in LeaveState, so that
                // happens as the view moves on to the next state.
                mState.LeaveState();
            }

            mState = newState;

            if (mState != null)
            {
                mState.EnterState(this);
            }
        }

        public void ShowNonTranslatedCaseWarning(bool show)
        {
            mTranslationWarning.SetActive(show);

            // Only enlarges the popup; hiding the warning does not restore the original height.
            if (show)
            {
                float x = mAnim.GetComponent<RectTransform>().sizeDelta.x;
                mAnim.GetComponent<RectTransform>().sizeDelta = new Vector2(x, TranslationWarningPopupHeight);
            }
        }

        public void OnShareToggle()
        {
            if (Presenter != null)
            {
                Presenter.OnShareToggle(mShareCheckbox.isOn);
            }
        }

        public void ShowBloodAnim()
        {
            if (mAnim != null)
            {
                // The clip is added here before it is played by name; nothing happens when mAnim
                // is unassigned.
                mAnim.AddClip(mBloodAnim, mBloodAnim.name);
                mAnim.Play(mBloodAnim.name);
            }
        }

        public void HideEnglishFlag()
        {
            mLanguageFlag.SetActive(false);
        }
    }
}
