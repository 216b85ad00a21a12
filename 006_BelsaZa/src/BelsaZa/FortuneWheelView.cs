/*
 * Drives the fortune wheel screen. Init chooses the normal or mega layout, fills the slot images
 * and the price, and clears the quantity. Opening starts the Turn coroutine, which spins until the
 * stop button sets mStopRequested, eases onto the presenter's winning index, shows the quantity,
 * cancels the money payload and may offer the mega spin. The mega button re-runs Init for the mega
 * layout. While the tutorial plays, clicks and offer steps are reported to its controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    /// <summary>
    /// The wheel turns once open until the stop button is pressed, then slows down onto the prize
    /// the model has drawn; slot i of the wheel shows prize i of the model's ordering. After a normal
    /// wheel the mega (second) spin is offered.
    /// </summary>
    [GUI(typeof(FortuneWheelPresenter))]
    public class FortuneWheelView : GUIBaseView, IFortuneWheelView
    {
        [SerializeField] RectTransform mWheel;
        [SerializeField] RawImage[] mPrizeImages;
        [SerializeField] Text mPrizeQuantity;
        [SerializeField] GameObject mNormalLayout;
        [SerializeField] GameObject mMegaLayout;
        [SerializeField] GameObject mStopButton;
        [SerializeField] GameObject mMegaButton;
        [SerializeField] Text mMegaButtonPrice;
        [SerializeField] GameObject mBackButton;
        [SerializeField] float mTurnSpeed = 360f;
        [SerializeField] float mStopTime = 3f;
        [SerializeField] int mStopTurns = 2;

        bool mIsMegaWheel;
        bool mStopRequested;
        bool mTutorialPlaying;

        FortuneWheelPresenter Presenter { get { return mPresenter as FortuneWheelPresenter; } }

        public GameObject BackButtonForTutorial { get { return mBackButton; } }

        public void Init(bool isMegaWheel)
        {
            mIsMegaWheel = isMegaWheel;
            mNormalLayout.SetActive(!isMegaWheel);
            mMegaLayout.SetActive(isMegaWheel);

            IList<string> prizes = Presenter.WheelPrizes;
            // The loop stops at the shorter of the image array and the prize list. Extra slots
            // keep their old texture, and extra prizes go unshown.
            for (int i = 0; i < mPrizeImages.Length && i < prizes.Count; i++)
            {
                mPrizeImages[i].texture = Presenter.GetPrizeImage(prizes[i]);
            }
            mPrizeQuantity.text = string.Empty;
            mMegaButtonPrice.text = Presenter.SecondSpinPrice;
            // The mega button stays hidden until a normal wheel stops or a purchase fails.
            mMegaButton.SetActive(false);
        }

        public override void OnOpenCompleted()
        {
            base.OnOpenCompleted();
            StartWheel();
            // The first wheel, before its free second spin, is shown with the tutorial.
            if (!Presenter.FreeSecondSpinGiven() && Presenter.TutorialController != null)
            {
                mTutorialPlaying = true;
                Presenter.TutorialController.PlayWheelTutorial(mStopButton);
            }
        }

        public void StartWheel()
        {
            mStopRequested = false;
            mPrizeQuantity.text = string.Empty;
            mStopButton.SetActive(true);
            StartCoroutine(Turn());
        }

        public void HideMegaButton()
        {
            mMegaButton.SetActive(false);
        }

        public void OnPurchaseFailed()
        {
            // After a failed purchase, the mega offer comes back only if the presenter still
            // allows buying.
            mMegaButton.SetActive(Presenter.CanBuyWheel());
        }

        // Called by button
        public void OnStopClicked()
        {
            WheelClicked();
            mStopRequested = true;
            mStopButton.SetActive(false);
        }

        // Called by button
        public void OnMegaClicked()
        {
            WheelClicked();
            mMegaButton.SetActive(false);
            Presenter.InitMegaWheel();
            // This runs after InitMegaWheel, so Init reads the presenter's prize list and price as
            // they stand after that call.
            Init(true);
            if (mTutorialPlaying)
            {
                Presenter.TutorialController.WheelTutorialStep(mStopButton);
            }
            Presenter.OnMegaWheelClicked(mMegaButton.transform);
        }

        // Called by button
        public void Close()
        {
            Presenter.Close();
        }

        void WheelClicked()
        {
            if (Presenter.TutorialController != null)
            {
                Presenter.TutorialController.OnWheelClicked();
            }
        }

        IEnumerator Turn()
        {
            while (!mStopRequested)
            {
                // Lowering z each frame turns the wheel clockwise at mTurnSpeed degrees per
                // second, and deltaTime keeps the speed independent of the frame rate.
                mWheel.localEulerAngles = new Vector3(0f, 0f, mWheel.localEulerAngles.z - mTurnSpeed * Time.deltaTime);
                yield return null;
            }

            // Slows down (ease out) onto the prize's slot, which then sits under the needle at 0.
            float slot = 360f / Mathf.Max(1, Presenter.WheelPrizes.Count);
            float from = mWheel.localEulerAngles.z;
            float to = Presenter.WinningPrizeIndex * slot;
            // Example with 8 prizes, winning index 3 and two stop turns: slot is 45 and to is 135.
            // Starting from 300, Repeat(165, 360) gives 165, and adding 720 makes 885. The wheel
            // ends at 300 - 885 = -585, which is 135 modulo 360.
            float distance = Mathf.Repeat(from - to, 360f) + 360f * mStopTurns;
            for (float elapsed = 0f; elapsed < mStopTime; elapsed += Time.deltaTime)
            {
                float t = elapsed / mStopTime;
                // The value 1 - (1 - t)^2 rises from 0 to 1 with a falling slope, so the wheel
                // starts fast and slows to rest. At t = 0.5 it has covered 75% of the distance.
                mWheel.localEulerAngles = new Vector3(0f, 0f, from - distance * (1f - (1f - t) * (1f - t)));
                yield return null;
            }
            // The loop can end with t just under 1, so the final angle is set exactly here.
            mWheel.localEulerAngles = new Vector3(0f, 0f, to);

            mPrizeQuantity.text = "x" + Presenter.WinningPrizeQuantity;
            Presenter.CancelMoneyPayload();

            // The mega offer follows only a normal wheel, never a mega one, and only when the
            // presenter allows buying.
            if (!mIsMegaWheel && Presenter.CanBuyWheel())
            {
                mMegaButton.SetActive(true);
                if (mTutorialPlaying)
                {
                    Presenter.TutorialController.WheelTutorialStep(mMegaButton);
                }
            }
        }
    }
}
