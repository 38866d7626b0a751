/*
 * Manages sites: the current site with a CurrentSiteChanged event and the site list with a
 * SiteListChanged event. Sites can be added by name, optionally with an internet id and version,
 * or added and made current in one call. It also removes sites by id, renames asynchronously,
 * suggests new names and refreshes the list.
 */
namespace CameraCompanion.Sites
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Telvonex.Core.DependencyInjection;

    [SingleInstance]
    public interface ISiteService
    {
        event EventHandler<EventArgs> CurrentSiteChanged;
        event EventHandler<EventArgs> SiteListChanged;

        Site CurrentSite { get; set; }
        IEnumerable<Site> Sites { get; }
        Site AddNewSite(string siteName);
        Site AddNewSite(string siteName, string internetId, int? internetVersion);
        Site AddNewCurrentSite(string siteName);
        bool RemoveSite(Guid id);
        Task RenameSiteAsync(string newSiteName);
        string SuggestNewSiteName(string name = null);
        void RefreshSites();
    }
}
