/*
 * Shows the world-map tournament button with a countdown that refreshes once per period, and the
 * happy-hour button with its info bubble and timer. Opening the tournament passes up to two gates,
 * network status and then Facebook login, and each gate shows its own popup. After a Facebook
 * login, the view waits for the context's OnUserResetCanceled event, loads tournament data and
 * tries to open again. When the countdown runs out, the button is hidden and the presenter ends
 * the tournament.
 */
using System.Collections;
using FenteRa.Analytics;
using boomlagoon.JSON;
using CoreEngine.Social;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUI(typeof(TournamentIconPresenter))]
    public class TournamentIconView : GUIBaseView, ITournamentIconView
    {
        const string ShowInfoToggle             = "Show";
        const string InfoBubbleTitleId          = "HAPPY_HOUR_LIMITED_TIME";

        [SerializeField] private GameObject         mTournamentButton;
        [SerializeField] private Text               mTimeLeft;
        
        [SerializeField] private Text mInfoBubbleTitle;
        [SerializeField] private Text mInfoBubbleDescription;
        [SerializeField] private GameObject mHappyHoursButton;
        [SerializeField] private TimerUpdater mHappyHoursTimeLeft;
        [SerializeField] private HappyHourEventHandler mHappyHourEventHandler;
        [SerializeField] private Animator               mHappyHourInfo;

        public TournamentIconView()
        {
        }

        TournamentIconPresenter Presenter { get { return mPresenter as TournamentIconPresenter; } }

        public override bool IsRoot { get { return true; }}

        public void ActivateTournamentButton(bool active)
        {
            mTournamentButton.SetActive(active);
            if (active)
            {
                // Started by name so that OnDestroy can stop it with StopCoroutine using the same
                // string; 1f is the refresh period in seconds.
                StartCoroutine("UpdateTournamentTimer", 1f);
            }
        }

        public void ActivateHappyHourButton(bool active, float timeLeft, HappyHoursConfig.HappyHoursItem currentEvent)
        {
            mHappyHoursButton.SetActive(active);
            if (active)
            {
                mInfoBubbleTitle.text = LocalizationManager.GetLocal(InfoBubbleTitleId);
                mInfoBubbleDescription.text = SwrveConfig.Get<HappyHoursConfig>().GetHappyHourText();
                mHappyHourEventHandler.SetIcon(currentEvent.Type, currentEvent.Modifier);
                mHappyHoursTimeLeft.SetAndStart(timeLeft);
            }
        }

        IEnumerator UpdateTournamentTimer(float period)
        {
         while(true)
         {
             var timeLeft = TournamentUtils.CurrentTournament.TimeLeft.TotalDays;
             // An expired tournament is ended only once no popup is open; until then, the label
             // keeps refreshing every period.
             if (timeLeft <= 0 && !GUIManager.HasOpenedPopup)
             {
                 EndTournament();
                 yield break;
             }

             mTimeLeft.text = TournamentUtils.TournementTimeLeft();
             yield return new WaitForSeconds(period);
         }
        }

        public void OpenTournament()
        {
            // The checks run in order. Without full network, the connection popup is shown.
            // Without a Facebook session, or with a non-Facebook context, the Facebook connect
            // popup is shown with OnSocialResult as its callback. Only past both checks is the
            // tournament popup shown.
            if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
            {
                InternetConnexionFailModel internetModel = new InternetConnexionFailModel();
                GUIManager.ShowUI<InternetConnexionFailView>(internetModel, () => { }, true, null, true, false, true).Done();
            }
            else if (!SocialController.IsLoggedIn(SocialNetwork.Facebook) || !TaldavexSingleton.Context.IsFacebook)
            {
                FacebookConnectModel facebookModel = new FacebookConnectModel(OnSocialResult, "TOURNAMENT_FACEBOOK_POPUP");
                GUIManager.ShowUI<FacebookConnectView>(facebookModel, () => {}, true, null, false, false, true).Done();
            }
            else
            {
                FenteRaAnalytics.LogEvent("Tournament;TournamentClicked");
                TournamentUtils.ShowTournamentPopup(Presenter.Controller(), ()=> {});
            }
        }

        public void ToggleHappyHourInfoBubble()
        {
            // Flips the animator bool, so each call toggles the bubble between shown and hidden.
            var value = !mHappyHourInfo.GetBool(ShowInfoToggle);
            mHappyHourInfo.SetBool(ShowInfoToggle, value);
        }

        public override void OnDestroy()
        {
            // Stops the countdown started by name in ActivateTournamentButton.
            StopCoroutine("UpdateTournamentTimer");
            base.OnDestroy();
        }

        private void OnSocialResult(SocialResult result)
        {
            // A failed login leaves everything unchanged.
            if (result.Error != null)
            {
                return;
            }
            
            // Background movement stays locked until UpdateTournamentWhenSynched runs on the
            // context's OnUserResetCanceled event.
            if (Facebook.Unity.FB.IsLoggedIn && !TaldavexSingleton.Context.IsFacebook)
            {
                Presenter.Controller().LockBackgroundMovement();
                TaldavexSingleton.Context.OnUserResetCanceled += UpdateTournamentWhenSynched;
            }
        }

        private void UpdateTournamentWhenSynched()
        {
            // Unsubscribes first, so this handler runs for a single event only.
            TaldavexSingleton.Context.OnUserResetCanceled -= UpdateTournamentWhenSynched;
            if (TaldavexSingleton.Context.IsFacebook)
            {
                TournamentUtils.InitTournament();
                // The leaderboard and then the cumulated score load in sequence; only after both
                // callbacks is the map unlocked and OpenTournament retried, with the context now
                // on Facebook.
                TournamentUtils.CurrentTournament.Leaderboard((a) =>
                {
                    TournamentUtils.CurrentTournament.CumulatedScore((b) =>
                    {
                        Presenter.Controller().UnlockBackgroundMovement();
                        OpenTournament();
                    });
                });
            }
            else
            {
                Presenter.Controller().UnlockBackgroundMovement();
            }
        }

        /// <summary>
        /// Hides the button before the presenter runs the model's end callback.
        /// </summary>
        private void EndTournament()
        {
            mTournamentButton.SetActive(false);
            Presenter.EndTournament();
        }
    }
}
