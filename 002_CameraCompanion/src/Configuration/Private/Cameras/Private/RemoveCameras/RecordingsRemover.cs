/*
 * Wraps another removal operation and first clears the camera's network storage. It lists the
 * camera's network shares and takes the first. It then deletes the camera from the NAS using the
 * NAS info given at construction. Next it unmounts the share's disk and unbinds the share. Only
 * after that does it delegate to the wrapped operation, so any unhandled failure along the way
 * leaves the camera in place.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;
    using Telvonex.Vapix.Shares;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Devices.Storage.NetworkAttachedStorage;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "There is no point in disposing this.")]
    internal class RecordingsRemover : IRecordingsRemover
    {
        private readonly IRemoveCameraOperation removeCameraOperation;
        private readonly IStorageService storageService;
        private readonly INasService nasService;
        /// <summary>
        /// Fixed per instance, so every removal by this object deletes from the same NAS.
        /// </summary>
        private readonly CameraNasInfo nasInfo;

        public RecordingsRemover(INasService nasService, IRemoveCameraOperation removeCameraOperation, IStorageService storageService, CameraNasInfo nasInfo)
        {
            // Only the NAS info is checked for null; the other dependencies are stored as given.
            Parameter.RequiresNotNull(nasInfo);
            this.removeCameraOperation = removeCameraOperation;
            this.storageService = storageService;
            this.nasService = nasService;
            this.nasInfo = nasInfo;
        }

        public async Task<bool> RemoveAsync(Camera cameraToRemove, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameraToRemove);
            Log.Info("Removing recordings for camera: {0}", cameraToRemove);

            var networkShares = await this.storageService.ListNetworkSharesAsync(cameraToRemove.ToVapixDevice(), ct);
            // Only the first share is handled; any further shares on the camera are left
            // untouched.
            var networkShare = networkShares.FirstOrDefault();

            // With no share, false is returned and the wrapped operation never runs, so the camera
            // itself is not removed.
            if (networkShare == null)
            {
                Log.Warn("No network share found");
                return false;
            }

            // These steps run strictly in this order, with the unmount before the unbind. An
            // exception from any of them skips the final removal.
            await this.nasService.DeleteCameraFromNasAsync(this.nasInfo, ct);
            await this.UnmountNetworkShareAsync(cameraToRemove, networkShare, ct);
            await this.UnbindNetworkShareAsync(cameraToRemove, networkShare, ct);

            return await this.removeCameraOperation.RemoveAsync(cameraToRemove, ct);
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Better to keep the camera in the site list than to not remove it.")]
        private async Task UnmountNetworkShareAsync(Camera cameraToRemove, NetworkShare networkShare, CancellationToken ct)
        {
            Log.Info("Unmounting network share.");
            try
            {
                // The disk is addressed by the share's DiskId, while the unbind below uses its
                // ShareId.
                await this.storageService.UnmountDiskAsync(cameraToRemove.ToVapixDevice(), networkShare.DiskId, ct);
            }
            catch (VapixProtocolException)
            {
                // Cannot unmount share due to numerous bugs in the VAPIX API.
                Log.Info("Share is already unmounted.");
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Better to keep the camera in the site list than to not remove it.")]
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "It IS disposed only once.")]
        private async Task UnbindNetworkShareAsync(Camera cameraToRemove, NetworkShare networkShare, CancellationToken ct)
        {
            Log.Info("Unbinding network share.");
            // Nothing is caught here, so an unbind failure propagates to the caller.
            await this.storageService.UnbindNetworkShareAsync(cameraToRemove.ToVapixDevice(), networkShare.ShareId, ct);
        }
    }
}
