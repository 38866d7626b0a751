/*
 * Pairs a site's Guid with the site's XML-serializable form; both are set once in the constructor
 * and are read-only afterwards.
 */
namespace CameraCompanion.Sites.InternetSites
{
    using System;

    public class InternetSiteSerializableData
    {
        public InternetSiteSerializableData(Guid siteId, InternetSiteSerializable internetSiteSerializable)
        {
            SiteId = siteId;
            InternetSiteSerializable = internetSiteSerializable;
        }

        public Guid SiteId { get; private set; }

        public InternetSiteSerializable InternetSiteSerializable { get; private set; }
    }
}
