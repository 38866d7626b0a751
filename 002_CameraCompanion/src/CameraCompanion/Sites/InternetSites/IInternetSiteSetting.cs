/*
 * An application site setting holding an InternetSiteSerializable that can be read and written; it
 * adds no members.
 */
using Common.Settings;

namespace CameraCompanion.Sites.InternetSites
{
    public interface IInternetSiteSetting : IApplicationSiteSetting<InternetSiteSerializable>, IReadWriteSetting<InternetSiteSerializable>
    {
    }
}
