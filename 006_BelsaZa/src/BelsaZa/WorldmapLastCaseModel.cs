/*
 * Runtime model for the last-case popup; OpenFacebookPage opens the page URL taken from the URL
 * configuration.
 */
using System;

namespace BelsaZa
{
    public sealed class WorldmapLastCaseModel : IDisposable, IGUIModel, IWorldmapLastCaseModel
    {
        public void Dispose()
        {
        }

        public void OpenFacebookPage()
        {
            SwrveConfig.Get<UrlsConfig>().OpenFacebookPageUrl();
        }
    }
}
