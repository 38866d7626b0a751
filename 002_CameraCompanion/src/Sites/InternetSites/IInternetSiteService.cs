using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;
using CameraCompanion.Cameras;

namespace CameraCompanion.Sites.InternetSites
{
    public interface IInternetSiteService
    {
        // The service will try to GET the site from server.
        //  if it exists, it'll PUT the new one.
        //  if it does not exist it will create a new enviroment(Mt, Psk etc).
        // cameras should have no information in them.
        Task<int> ReplaceSiteAsync(Site site, IEnumerable<StoredCamera> cameras, TokenCredentials credentials, CancellationToken ct);

        Task RemoveSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct);

        /// <summary>
        /// Fetches the server-side InternetSite that matches a local Site, using the caller's
        /// credentials.
        /// </summary>
        Task<InternetSite> GetSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct);

        /// <summary>
        /// Returns plain Site entries rather than InternetSite. Use GetSiteAsync to get the full
        /// internet form of one entry.
        /// </summary>
        Task<IEnumerable<Site>> ListSitesAsync(TokenCredentials credentials, CancellationToken ct);
    }
}
