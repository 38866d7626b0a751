/*
 * Per-site application setting for internet site data. Its default is null, so readers must handle
 * a missing value.
 */
using CameraCompanion.Sites.InternetSites;
using Common.Settings;

#pragma warning disable 169
namespace CameraCompanion.Settings
{
    internal class InternetSiteSetting : ApplicationSiteSetting<InternetSiteSerializable>, IInternetSiteSetting
    {
        public InternetSiteSetting()
            : base(null)
        {
        }
    }
}
