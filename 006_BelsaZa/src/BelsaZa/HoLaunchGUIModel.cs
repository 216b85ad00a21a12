/*
 * Builds a share post for an HO scene and sends it to Facebook through the social controller, then
 * counts the share once it succeeds. The post comes from a configured feed template whose case and
 * scene tags are filled in, with a deep link back to this scene appended to its link.
 */
using CoreEngine.Social;
using BelsaZa;
using DexterUtils;
using SaveData;
using System;

namespace BelsaZa
{
    public sealed class HoLaunchGUIModel : IDisposable, IGUIModel, IHoLaunchGUIModel
    {

        string mHoName = String.Empty;

        public HoLaunchGUIModel(string hoName)
        {
            mHoName = hoName;
        }
        public void Dispose()
        {
            // Not used currently
        }

        /// <summary>
        /// Acts only once the FTUE is completed; before that it does nothing and OnShareResult is
        /// never called.
        /// </summary>
        public void ShareFacebook()
        {
            if (FTUEUtils.FTUEData.FTUECompleted.Get())
            {
                FeedDataConfig FeedData = SwrveConfig.Get<FeedDataConfig>();
                // The tag replacements below are applied to the result of Clone, not to the
                // instance the config returned.
                FeedDataConfig.FeedData feed = (FeedData.GetInstance("FeedData_PlayAndShare") as FeedDataConfig.FeedData).Clone();

                feed.ReplaceTags(FeedDataConfig.FeedData.TAGS.CASE_ID, NavigationController.CurrentCase.ToLower());
                feed.ReplaceTags(FeedDataConfig.FeedData.TAGS.HO_IMAGE, mHoName.ToLower());
                
                // The deep link carries the raw scene name, while the image tag above uses its
                // lower-cased form.
                string deepLink = DeepLinkData.GetDeeplinkString("HO", mHoName, DexterUtils.CaseUtils.GetBundleNameForCase(NavigationController.CurrentCase));

                // The first argument is left empty, and the link is the template link with the
                // deep link string appended.
                CoreEngine.Social.FeedData feedData = new CoreEngine.Social.FeedData(String.Empty, feed.Link + deepLink, feed.LinkName, feed.LinkDescription, feed.Picture);

                SocialController.FrictionlessFeed(SocialNetwork.Facebook, feedData, String.Empty, OnShareResult);
            }
        }

        /// <summary>
        /// A result carrying any error text is ignored, so only successful shares increase the
        /// user's Facebook share metric.
        /// </summary>
        private void OnShareResult(SocialResult result)
        {
            if (!String.IsNullOrEmpty(result.Error))
                return;

            TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().NumberOfFacebookShare.Value++;
        }
    }
}
