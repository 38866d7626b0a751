using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;
using CameraCompanion.Cameras;

namespace CameraCompanion.Sites.InternetSites.Private
{
    // This service downloads a site from the cloud if the site does not exsits, it will return it
    // If the site exists locally it will add any camera you passed with it to the local site.
    internal interface IAddInternetSiteService
    {
        /// <summary>
        /// Credentials are used for the cloud lookup. ct cancels the whole add, including the
        /// download.
        /// </summary>
        Task<AddedInternetSite> AddSiteAsync(Site site, IEnumerable<StoredCamera> cameras,TokenCredentials credentials, CancellationToken ct);
    }
}
