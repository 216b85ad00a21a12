/*
 * Runs the rate-experience prompt and its follow-up in-app message, keeping progress flags in the
 * current user's metrics data and saving the game context after each change.
 * CanLaunchRateMyExperienceInApp decides whether a prompt may appear. LaunchRateMyExperienceInApp
 * then either opens RateMyExperienceView with a new model, which happens only the first time, or
 * sends the rating in-app message event. The view's presenter calls LaunchRateMyAppInApp or
 * LaunchFeedbackInApp on that model when a button is pressed.
 */
namespace BelsaZa
{
    using Taldavex;
    using Taldavex.Async;

    using SaveData;

    using System;
    using Taldavex.Data;

    using UnityEngine;
    using Object = UnityEngine.Object;
    using System.Collections.Generic;

    using MiniJSON;

    public sealed class RateMyExperienceModel : IDisposable, IGUIModel, IRateMyExperienceModel
	{
        private const string RatingTag = "Global.Rating.";

		public RateMyExperienceModel()
        {
		}

		public void Dispose()
        {
		}

		public void OnClose()
		{

		}

        public void LaunchRateMyAppInApp()
        {
            RateMyAppConfig rateMyAppConfig = SwrveConfig.Get<RateMyAppConfig>();
            Application.OpenURL(rateMyAppConfig.RateURL);

            // With zero, the message is sent at once as appearance 1. Otherwise the wait is
            // stored, and LaunchRateMyExperienceInApp sends appearance 1 only once it reads zero
            // there.
            int hosBetweenPopup = rateMyAppConfig.HOsBetweenPopup;

            if (hosBetweenPopup == 0)
            {
                SendRateMyAppIAM(1);
            }
            else
            {
                TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().RateMyAppShowHosLeft.Set(hosBetweenPopup);
            }
            TaldavexSingleton.Context.Save(false);
        }

        public void LaunchFeedbackInApp()
        {
            // The flag is set and saved before the problem report form opens.
            TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().FeedbackInAppShown.Set(true);
            TaldavexSingleton.Context.Save(false);

            OptionsModel.OpenProblemReportForm();
        }

        public static bool CanLaunchRateMyExperienceInApp()
        {
            MetricsData metricsData = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
            // Clears the ready flag when the second FTUE is not finished and the popup was already
            // shown, so those users get no prompt.
            if (metricsData.RateMyAppInAppReadyToShow.Get() && (!FTUEUtils.IsFtue2Completed && metricsData.RateMyExpPopupShown.Get()))
            {
                metricsData.RateMyAppInAppReadyToShow.Set(false);
            }
            // Returns true only if no message was sent yet (count 0), the ready flag holds and the
            // network status is Full.
            return metricsData.RateMyAppInAppShown.Get() == 0 && metricsData.RateMyAppInAppReadyToShow.Get() && NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full;
        }

        public static void LaunchRateMyExperienceInApp()
        {
            GameContext context = TaldavexSingleton.Context;
            MetricsData metricsData = context.CurrentUser.Get().GetMetricsData();
            // Cleared first, so every branch below uses up the ready flag.
            metricsData.RateMyAppInAppReadyToShow.Set(false);
            if (!metricsData.RateMyExpPopupShown.Get())
            {
                metricsData.RateMyExpPopupShown.Set(true);
                RateMyExperienceModel model = new RateMyExperienceModel();
                GUIManager.ShowUI<RateMyExperienceView>(model, null, true, null, true, false, true).Then(delegate (RateMyExperienceView view)
                {
                    // Raises the canvas sorting order by one once the view is shown, so it draws
                    // above canvases at its previous order.
                    view.GetComponent<Canvas>().sortingOrder++;
                }).Done();
            }
            else if (metricsData.RateMyAppShowHosLeft.Get() == 0)
            {
                SendRateMyAppIAM(1);
            }
            else
            {
                // A nonzero remaining wait still sends the message, recorded as appearance 2.
                SendRateMyAppIAM(2);
            }
            context.Save(false);
        }

        /// <summary>
        /// The stored count is the value RateMyAppPayload reads as Apparition_Order. The click
        /// callback is registered before the event goes out.
        /// </summary>
        private static void SendRateMyAppIAM(int InappCount)
        {
            TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().RateMyAppInAppShown.Set(InappCount);
            BaseListenerHelper.InitInAppCallback(OnRateMyAppClicked, null, null);
            SwrveWrapper.SendIAMEvent("Rating;RateMyApp", false);
        }

        private static Dictionary<string, object> RateMyAppPayload()
        {
            int InappCount = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().RateMyAppInAppShown.Get();

            Dictionary<string,object> dictioPayload = new Dictionary<string,object>();
            dictioPayload.Add("Apparition_Order", InappCount);

            return dictioPayload;
        }

        private static void OnRateMyAppClicked()
        {
            TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().RateMyAppInAppClicked.Set(true);
        }
    }
}
