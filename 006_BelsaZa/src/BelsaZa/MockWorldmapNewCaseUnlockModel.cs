/*
 * Implements the case-unlock popup model with fixed data: a 200 cash cost, a 0.99 real-money
 * price, the sample marker, and a ten-second countdown that starts when the instance is built.
 * Each button handler only writes a log line, so nothing here spends resources or raises
 * ClosePopup.
 */
using DexterUtils;
using System;
using UnityEngine;

namespace BelsaZa
{
    public sealed class MockWorldmapNewCaseUnlockModel : IDisposable, IGUIModel, IWorldmapNewCaseUnlockModel
    {
        private int mSocialCoinCost = 200;
        private float mRealMoneyCost = 0.99f;
        private TimeSpan mWaitTime = new TimeSpan(0, 0, 10);

        private CountdownTimer mCountdownTimer;
        private IWorldmapMarkerModel mMarkerData;

        public enum CompletionType { Waited, SocialCoin, RealMoney }

        public event Action ClosePopup
        {
            add
            {
                mClosePopup += value;
            }
            remove
            {
                mClosePopup -= value;
            }
        }

        public int CashCost { get { return mSocialCoinCost; } }
        public float RealMoneyCost { get { return mRealMoneyCost; } }
        public bool TimerFinished { get { return mCountdownTimer.IsTimerDone(); } }
        public bool IsCaseTranslated { get { return true; } }
        public TimeSpan RemainingTime { get { return mCountdownTimer.GetTimerTimeSpan(); } }
        public IWorldmapMarkerModel MarkerData { get { return mMarkerData; } private set { mMarkerData = value; } }

        /// <summary>
        /// Starts as an empty delegate so the ClosePopup accessors always have something to combine
        /// with.
        /// </summary>
        private Action mClosePopup = () => { };

        public MockWorldmapNewCaseUnlockModel()
        {
            mMarkerData = MockWorldmapMarkerModel.Sample;
            // Uses the local clock, so the countdown is measured from the moment of construction.
            mCountdownTimer = new CountdownTimer(DateTime.Now, mWaitTime);
        }

        /// <summary>
        /// Dropping the delegate releases popup subscribers; a later add still works because
        /// combining with null is allowed.
        /// </summary>
        public void Dispose()
        {
            mMarkerData = null;
            mClosePopup = null;
        }

        /// <summary>
        /// The callback is ignored; the insufficient-funds path is not simulated.
        /// </summary>
        public void OnSocialCoinsClicked(Action<Action> callback)
        {
            Debug.Log("Social Coins Clicked");
        }

        public void OnRealMoneyClicked()
        {
            Debug.Log("Real Money Clicked");
        }

        public void OnWaitedClicked()
        {
            Debug.Log("Waited Clicked");
        }

        public void OnCloseClicked()
        {
            Debug.Log("Closed");
        }

        public void OnCloseComplete()
        {
            Debug.Log("Closed");
        }
    }
}
