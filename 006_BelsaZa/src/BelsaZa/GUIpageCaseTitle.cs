/*
 * Shows the case title screen during loading. The view fills in either the case name with a
 * chapter counter or a to-be-continued panel, and after three seconds it asks the presenter to
 * end, which passes the call to the model. The model closes only on the second of two signals. Its
 * DoCloseAction is subscribed to the caller's ready delegate and is also called from the view's
 * timer, and whichever call comes second runs the close callback. The view keeps a loading-music
 * flag set from Awake until that timer fires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    public sealed class CaseTitleModel : IGUIModel, ICaseTitleModel
    {
        public enum TitleType
        {
            NormalBeginning,
            LKBeginning,
            LKToBeContinued,
        }

        private Action mOnClose = () => { };
        private bool mIsReady = false;

        TitleType mTitleType;

        /// <summary>
        /// With this constructor the title type stays NormalBeginning and closing runs an empty
        /// action.
        /// </summary>
        public CaseTitleModel()
        {
        }

        /// <summary>
        /// Because onReady is passed by ref, the subscription lands in the caller's own delegate
        /// variable; with a value parameter the caller's delegate would be left unchanged.
        /// </summary>
        public CaseTitleModel(ref Action onReady, Action onClose, TitleType titleType)
        {
            onReady += DoCloseAction;
            mOnClose = onClose;

            mTitleType = titleType;
        }

        /// <summary>
        /// Only LKBeginning counts as LK here; LKToBeContinued reports false for IsLK and true for
        /// IsToBeContinued.
        /// </summary>
        public bool IsLK { get { return mTitleType == TitleType.LKBeginning; } }
        public bool IsToBeContinued { get { return mTitleType == TitleType.LKToBeContinued; } }
        public bool AllowsTip { get { return false; } }

        /// <summary>
        /// The first call only marks the model ready, and every later call runs the close callback.
        /// The screen therefore closes once both the ready delegate and the view's timer have
        /// fired, in either order.
        /// </summary>
        public void DoCloseAction()
        {
            if (mIsReady && mOnClose != null)
                mOnClose();

            mIsReady = true;
        }

        /// <summary>
        /// After Dispose the close callback is null, so DoCloseAction skips it.
        /// </summary>
        public void Dispose()
        {
            mOnClose = null;
        }
    }

    public class CaseTitlePresenter : GUIPresenter
    {
        private ICaseTitleView View { get { return mView as ICaseTitleView; } }
        private ICaseTitleModel Model { get { return mModel as ICaseTitleModel; } }

		public CaseTitlePresenter()
        {
        }

        public bool IsLK { get { return Model.IsLK; } }
        public bool IsToBeContinued { get { return Model.IsToBeContinued; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Init();
        }


        public void DoEndAction()
        {
            Model.DoCloseAction();
        }
    }

    [GUIAttribute(typeof(CaseTitlePresenter))]
    public class CaseTitleView : BaseLoadingView, ICaseTitleView
    {
        private const int ChapterCount = 3;

        [SerializeField]
        Text mTitle;

        [SerializeField]
        Text mLKTitle;

        [SerializeField]
        Text mChapter;

        [SerializeField]
        Text mLKChapter;

        [SerializeField]
        Image mLKBackground;

        [SerializeField]
        GameObject mToBeContinuedContainer;

        private CaseTitlePresenter Presenter { get { return mPresenter as CaseTitlePresenter; } }

        public override bool WaitForPlayerAction { get { return true; } }

        /// <summary>
        /// Both setters write the normal and the LK text together, so either label can be shown
        /// without reassigning it.
        /// </summary>
        private string Title
        {
            set
            {
                mTitle.text = value;
                mLKTitle.text = value;
            }
        }

        private string Chapter
        {
            set
            {
                mChapter.text = value;
                mLKChapter.text = value;
            }
        }

        public new void Awake()
        {
            base.Awake();

            // Set here and cleared in DelayedClose, so the flag covers the whole time the title is
            // on screen.
            LoadingController.MusicShouldWaitAfterFading = true;
        }

        public void Init()
        {
            if (Presenter.IsToBeContinued)
            {
                mToBeContinuedContainer.SetActive(true);
                mTitle.gameObject.SetActive(false);
            }
            else
            {
                // LK titles look up the current LK locale ID; other titles use the next case name
                // as the localization key.
                string locale = Presenter.IsLK ? CaseProgressionUtils.CurrentLKLocaleID : NavigationController.NextCaseName;

                mLKBackground.gameObject.SetActive(Presenter.IsLK);
                // The localized name is wrapped in double quotes.
                Title = "\"" + LocalizationManager.GetLocal(locale) + "\"";

                mChapter.gameObject.SetActive(true);

                if (Presenter.IsLK)
                {
                    // For LK the normal title keeps its color but gets alpha 0, and the LK title
                    // is shown in its place; chapter 2 reads "2 / 3".
                    Chapter = CaseProgressionUtils.GetCurrentCaseChapter(true) + " / " + ChapterCount;
                    Color newColor = mTitle.color;
                    mTitle.color = new Color(newColor.r, newColor.g, newColor.b, 0f);
                    mLKTitle.enabled = true;
                }
                else if (NavigationController.NextCaseName.Contains("FTUE"))
                {
                    // Case names containing FTUE count against two chapters instead of
                    // ChapterCount, so chapter 1 reads "1 / 2".
                    Chapter = CaseProgressionUtils.GetCurrentCaseChapter(false) + " / 2";
                }
                else
                {
                    Chapter = CaseProgressionUtils.GetCurrentCaseChapter(false) + " / " + ChapterCount;
                }
            }
            // Invoke finds the method by its name, so renaming DelayedClose stops the screen from
            // closing. The three-second delay runs in both branches.
            Invoke("DelayedClose", 3);
        }

        public void DelayedClose()
        {
            Presenter.DoEndAction();
            LoadingController.MusicShouldWaitAfterFading = false;
        }
    }
}
