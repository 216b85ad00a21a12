/*
 * Shows the pointing tutorial: an animated hand on mobile, a mouse cursor on desktop. It is
 * placed, rotated and animated from one config that SetupAppearance stores. A docked mouse appears
 * only after a delay, handled by a coroutine that is stopped on destroy.
 */
namespace BelsaZa
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    [GUIAttribute(typeof(TutorialPointingHandPresenter))]
    public class TutorialPointingHandView : GUIBaseView, ITutorialView, ITutorialPointingHandView
    {
        /// <summary>
        /// On mobile, hand rotations greater than 135 and up to 315 degrees are mirrored and turned
        /// a further 90 degrees.
        /// </summary>
        private const float HandUpAngle = 135;
        private const float HandDownAngle = 315;
        private const string PressAndHoldFlag = "PressAndHold";
        private const string MouseClickTrigger = "Click";
        private const string MouseOverTrigger = "Over";

        public RectTransform mHandContainer;
        public RectTransform mMouseContainer;
        public Animator mHandMotion;
        public Animator mMouseMotion;
        public RectTransform mPointingArrow;
        public GameObject mNormalMouse;
        public GameObject mHaloMouse;

        private TutorialPointingHandPresenter Presenter
        {
            get { return mPresenter as TutorialPointingHandPresenter; }
        }
        private ITutorialPointingConfig mConfig;

        private Coroutine mMouseAppearCoroutine;

        public override string SortingLayerName
        {
            get { return "GUI"; }
        }

        /// <summary>
        /// Stores the config first because SetRotation, SetAnchoredPosition and PressAndHold all
        /// read mConfig.
        /// </summary>
        public void SetupAppearance(ITutorialPointingConfig config)
        {
            mConfig = config;

            mHandMotion.gameObject.SetActive(PlatformConfig.IsMobile);

            if (config.DisplayArrow)
            {
                mPointingArrow.gameObject.SetActive(!PlatformConfig.IsMobile);
            }

            if (!config.DockMouse)
            {
                mMouseMotion.gameObject.SetActive(!PlatformConfig.IsMobile);
                // An undocked mouse is reparented under the hand container, so it follows the
                // hand's position and rotation and starts animating at once.
                mMouseMotion.GetComponent<Transform>().SetParent(mHandContainer, false);
                mNormalMouse.SetActive(true);
                mHaloMouse.SetActive(false);
                PressAndHold();
            }
            else
            {
                mNormalMouse.SetActive(false);
                mHaloMouse.SetActive(true);
                // A docked mouse shows the halo cursor and appears only after a 4-second delay.
                mMouseAppearCoroutine = StartCoroutine(ShowMouseDelayed());
            }

            GetComponent<Animation>().Play("TouchingHandAppearance");

            SetAnchoredPosition();
            SetRotation();
        }

        IEnumerator ShowMouseDelayed()
        {
            yield return new WaitForSeconds(4f);
            mMouseMotion.gameObject.SetActive(!PlatformConfig.IsMobile);
            PressAndHold();
        }

        /// <summary>
        /// Desktop uses ArrowRotation. Mobile uses HandRotation, and a hand angle in the mirrored
        /// range is mirrored and turned a further 90 degrees. For example, 200 becomes 290, while
        /// 100 is unchanged. Rotate adds to the current rotation, so a second call would turn the
        /// container again.
        /// </summary>
        public void SetRotation()
        {
            float finalRotation = mConfig.HandRotation;

            if (!PlatformConfig.IsMobile)
            {
                finalRotation = mConfig.ArrowRotation;
            }
            else
            {
                if (mConfig.HandRotation > HandUpAngle && mConfig.HandRotation <= HandDownAngle)
                {
                    finalRotation += 90f;
                    mHandContainer.localScale = new Vector3(-1, 1);
                }
            }

            mHandContainer.Rotate(new Vector3(0, 0, finalRotation));
        }

        public void SetAnchoredPosition()
        {
            mHandContainer.anchoredPosition = mConfig.TargetPosition;
        }

        /// <summary>
        /// Mobile sets a bool the hand animator holds. Desktop fires a single trigger: Over for
        /// press-and-hold, Click otherwise.
        /// </summary>
        public void PressAndHold()
        {
            if (PlatformConfig.IsMobile)
            {
                mHandMotion.SetBool(PressAndHoldFlag, mConfig.PressAndHold);
            }
            else
            {
                if (mConfig.PressAndHold)
                {
                    mMouseMotion.SetTrigger(MouseOverTrigger);
                }
                else
                {
                    mMouseMotion.SetTrigger(MouseClickTrigger);
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the delayed mouse reveal if it is still pending, so it cannot touch objects
            // after destroy.
            if (mMouseAppearCoroutine != null)
            {
                StopCoroutine(mMouseAppearCoroutine);
            }
        }
    }
}
