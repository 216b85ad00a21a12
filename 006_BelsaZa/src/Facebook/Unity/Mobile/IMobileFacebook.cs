/*
 * Extends IFacebook for mobile with a settable share dialog mode, plus deferred app link fetching
 * and app invites that report through callbacks.
 */
using System;

namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebook : IFacebook
    {
        ShareDialogMode ShareDialogMode { get; set; }

        void FetchDeferredAppLink(FacebookDelegate<IAppLinkResult> callback);

        void AppInvite(
            Uri appLinkUrl,
            Uri previewImageUrl,
            FacebookDelegate<IAppInviteResult> callback);
    }
}
