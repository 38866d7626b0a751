/*
 * Stored list of sites: the current site, all sites, adding a site, and removing one or many by
 * Guid, which returns a bool. It also renames a site and sets its internet id and optional
 * version, and declares a SiteNameChanged event.
 */
namespace CameraCompanion.Sites
{
    using System;
    using System.Collections.Generic;

    using Telvonex.Core.DependencyInjection;

    using LantaRia;

    [SingleInstance]
    public interface ISiteListSettingService
    {
        event EventHandler<EventArgs> SiteNameChanged;

        Site CurrentSite { get; set; }
        IEnumerable<Site> Sites { get; }
        void AddNewSite(Site newSite);
        bool RemoveSite(Guid id);
        bool RemoveSites(IEnumerable<Guid> siteIds);
        void RenameSite(Guid siteId, string newSiteName);
        void SetInternetSiteInfo(Guid id, string internetId, int? internetVersion);
    }
}
