/*
 * Passes the rate-experience view's close, yes and feedback clicks straight to its presenter,
 * whose type the GUIAttribute names as RateMyExperiencePresenter.
 */
namespace BelsaZa
{
    using Taldavex;

    using UI;

    [GUIAttribute(typeof(RateMyExperiencePresenter))]
    public class RateMyExperienceView : GUIBaseView, IGUIView, IRateMyExperienceView
    {
		private RateMyExperiencePresenter Presenter
		{
            get { return mPresenter as RateMyExperiencePresenter; }
		}

        public void CloseClicked()
        {
            Presenter.Close();
        }

        public void YesClicked()
        {
            Presenter.YesClicked();
        }

        public void FeedbackClicked()
        {
            Presenter.FeedbackClicked();
        }
    }
}
