/*
 * Declares a get and set pair for the single current internet site, and another pair for the whole
 * list of stored internet sites.
 */
using System.Collections.Generic;
using Telvonex.Web.OAuth;

namespace CameraCompanion.Sites.InternetSites
{
    public interface IInternetSiteSettingService
    {
        InternetSite GetInternetSite();

        IEnumerable<StoredInternetSite> GetInternetSites();

        void SetInternetSite(InternetSite internetSite);

        void SetInternetSites(IEnumerable<StoredInternetSite> storedInternetSites);
    }
}
