using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;

namespace CameraCompanion.Sites.InternetSites.Private
{
    // Interface for a service that uploads local offline sites to an authenticated user
    // It has 2 methods, one is for uploading a single site, the other is for uploading all local offlinessites to a user
    internal interface IUploadInternetSiteService
    {
        Task UploadAllNonInternetSitesAsync(TokenCredentials credentials, CancellationToken ct);
        /// <summary>
        /// Uploads a single site. Both methods use the caller's credentials, so every upload goes
        /// to the account those credentials authenticate.
        /// </summary>
        Task UploadNonInternetSiteAsync(Site siteToUpload, TokenCredentials credentials, CancellationToken ct);

    }
}
