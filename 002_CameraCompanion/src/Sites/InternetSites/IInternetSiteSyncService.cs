/*
 * Declares the sync entry points: a full sync, a current-site sync, a site-list sync, and a
 * synchronous local-settings sync; none of these takes TokenCredentials.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Sites.InternetSites
{
    [SingleInstance]
    public interface IInternetSiteSyncService
    {
        Task SynchronizeAsync(bool incrementLocalVersion, CancellationToken ct);
        Task SynchronizeCurrentSiteAsync(bool incrementLocalVersion, CancellationToken ct);
        Task SynchronizeSiteListAsync(CancellationToken ct);
        void SynchronizeCurrentSiteWithLocalInternetSettings();
    }
}
