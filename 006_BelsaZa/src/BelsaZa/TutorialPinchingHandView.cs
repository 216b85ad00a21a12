/*
 * Drives the pinch tutorial graphic: a hand with arrows on mobile, a mouse wheel on desktop. The
 * presenter calls its setters once on connection.
 */
namespace BelsaZa
{
	using UnityEngine;
	using UnityEngine.UI;

	[GUIAttribute(typeof(TutorialPinchingHandPresenter))]
	public class TutorialPinchingHandView : GUIBaseView, ITutorialView, ITutorialPinchingHandView
	{
		public Animator mHandAnimator;
		/// <summary>
		/// Normalized time, from 0 to 1, at which the Pinch animation restarts after the arrows are
		/// inverted.
		/// </summary>
		[Range(0.0f, 1.0f)] public float mAnimationOffsetWhenInverted;
		public RectTransform mHandContainer;
		public RectTransform mTopArrow;
        public RectTransform mBottomArrow;
		public GameObject mMobile;
		public GameObject mDesktop;
		public Image mMouseRoll;
		public Animator mMouse;

		private TutorialPinchingHandPresenter Presenter
		{
			get { return mPresenter as TutorialPinchingHandPresenter; }
		}
       

		public void SetArrowsPointingOutside()
		{
			InverseOrientation(mTopArrow);
			InverseOrientation(mBottomArrow);
			mHandAnimator.Play("Pinch", 0, mAnimationOffsetWhenInverted);
		}

		public void SetAnchoredPosition(Vector2 position)
		{
			mHandContainer.anchoredPosition = position;
		}

		void InverseOrientation(RectTransform rect)
		{
			// Turns the arrow 180 degrees about z and mirrors it horizontally, then restarts its
			// arrow animation from the beginning.
			rect.Rotate(Vector3.forward, 180);
			rect.localScale = Vector3.Scale(rect.localScale, new Vector3(-1, 1, 1));
			rect.GetComponent<Animator>().Play("PinchingArrow", 0, 0);
		}

		/// <summary>
		/// On desktop, inverse flips the wheel fill origin and selects the RollOut rather than the
		/// RollIn trigger. The appearance animation plays on both platforms.
		/// </summary>
		public void SetupAppearance(bool mobile, bool inverse)
		{
			mMobile.SetActive(mobile);
			mDesktop.SetActive(!mobile);

			if(!mobile)
			{
				mMouseRoll.fillOrigin = inverse? 1 : 0;
				mMouse.SetTrigger(inverse? "RollOut" : "RollIn");
			}

			GetComponent<Animation>().Play("PinchingHandAppearance");
		}
	}
}
