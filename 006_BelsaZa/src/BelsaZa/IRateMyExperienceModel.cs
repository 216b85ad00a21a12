/*
 * Model contract for the rate popup: close, in-app rating, or in-app feedback.
 */
using System;

namespace BelsaZa
{
    public interface IRateMyExperienceModel : IDisposable, IGUIModel
    {
        void OnClose ();

        void LaunchRateMyAppInApp ();

        void LaunchFeedbackInApp ();
    }
}
