/*
 * Declares one cancellable async call that synchronizes the site list, given OAuth token
 * credentials.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;

namespace CameraCompanion.Sites.InternetSites
{
    public interface IInternetSiteListSyncService
    {
        Task SynchronizeSiteListAsync(TokenCredentials credentials, CancellationToken ct);
    }
}
