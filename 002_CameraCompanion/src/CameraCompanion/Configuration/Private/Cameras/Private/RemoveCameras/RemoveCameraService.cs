/*
 * Removes a camera through a chain of removal steps. The decorator builds the chain from the plain
 * camera remover and the chosen options, and the outermost step runs it. The current internet site
 * is then synchronised, and the removal result is returned.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Storage.NetworkAttachedStorage;
    using CameraCompanion.Sites.InternetSites;

    /// <summary>
    /// Entry point for camera removal. It holds no state of its own beyond the three injected
    /// collaborators.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "There is no point in disposing this.")]
    internal class RemoveCameraService : IRemoveCameraService
    {
        private readonly ICameraRemover cameraRemover;
        private readonly IRemoveOperationDecorator removeOperationDecorator;
        private readonly IInternetSiteSyncService internetSiteSyncService;

        public RemoveCameraService(ICameraRemover cameraRemover, IRemoveOperationDecorator removeOperationDecorator, IInternetSiteSyncService internetSiteSyncService)
        {
            this.cameraRemover = cameraRemover;
            this.internetSiteSyncService = internetSiteSyncService;
            this.removeOperationDecorator = removeOperationDecorator;
        }

        public async Task<bool> RemoveCameraAsync(Camera cameraToRemove, RemoveCameraOptions removeCameraOptions, CancellationToken ct)
        {
            // The decorator picks which steps wrap the plain remover, so the result here comes
            // from the outermost step of that chain.
            var removeResult = await this.removeOperationDecorator
                .DecorateWithSpecifiedOptions(this.cameraRemover, removeCameraOptions).RemoveAsync(cameraToRemove, ct);

            // Runs after removal whether it returned true or false, but it is skipped if the
            // removal throws. Its outcome does not change the returned value.
            await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(true, ct);

            return removeResult;
        }
    }
}
