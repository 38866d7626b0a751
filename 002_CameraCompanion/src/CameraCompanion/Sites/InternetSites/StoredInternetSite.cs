/*
 * An InternetSite tagged with the Guid under which it is stored. It is built either from an
 * existing site, by copying its fields, or from the serialized form.
 */
namespace CameraCompanion.Sites.InternetSites
{
    using System;

    public class StoredInternetSite : InternetSite
    {
        /// <summary>
        /// The source site's Cameras sequence is passed on as it is, so both sites share it.
        /// </summary>
        public StoredInternetSite(Guid siteId, InternetSite internetSite)
            : base(internetSite.Id, internetSite.Version, internetSite.LocalVersion, internetSite.Name, internetSite.Cameras)
        {
            SiteId = siteId;
        }

        public StoredInternetSite(Guid siteId, InternetSiteSerializable internetSiteSerializable)
            : base(internetSiteSerializable)
        {
            SiteId = siteId;
        }

        public Guid SiteId { get; private set; }

        public override string ToString()
        {
            return base.ToString() + " SiteId: " + SiteId;
        }
    }
}
