/*
 * Declares current-site syncing: an async, cancellable call that needs OAuth credentials, and a
 * synchronous call against local internet settings.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;
using CameraCompanion.Sites.InternetSites.Private.Srv.Private;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal interface IInternetCurrentSiteSyncService
    {
        // Synchronize with newest from cloud
        Task SynchronizeSiteAsync(TokenCredentials credentials, CancellationToken ct);
        /// <summary>
        /// Unlike SynchronizeSiteAsync, this is synchronous and takes neither credentials nor a
        /// cancellation token.
        /// </summary>
        void SynchronizeSiteWithLocalInternetSettings();
    }
}
