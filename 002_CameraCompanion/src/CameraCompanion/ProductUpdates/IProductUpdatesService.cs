/*
 * Checks for program updates, user-started or not, raises NewUpdateAvailable, and downloads the
 * latest version.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    public interface IProductUpdatesService
    {
        event EventHandler<NewUpdateEventArgs> NewUpdateAvailable;

        Task<UpdateResult> CheckForUpdateAsync(bool isUpdateInitiatedByUser, CancellationToken ct);

        Task DownloadLatestVersionAsync();
    }
}
