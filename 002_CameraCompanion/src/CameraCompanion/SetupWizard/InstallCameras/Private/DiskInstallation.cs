/*
 * Prepares the storage the recording cameras of one device use. It filters the cameras down to one
 * per disk, then sends the SD-card disks to the storage service in one call. It prepares at most
 * one network share: a new one is added, an existing one is bound. Every camera of the device that
 * records to a share is then pointed at the returned disk. It returns the prepared disks and turns
 * storage failures into CameraInstallException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Prepares the storage the cameras of one device record to: their SD cards (formatted, mounted, with cleanup) and their
    /// network share (added to the camera when new, bound and mounted). The cameras that record to a new share then record
    /// to its disk.
    /// </summary>
    internal class DiskInstallation : IDiskInstallation
    {
        private readonly IPrepareStorageService prepareStorageService;
        private readonly IRecordableCamerasWithUniqueDisks recordableCamerasWithUniqueDisks;

        public DiskInstallation(IPrepareStorageService prepareStorageService, IRecordableCamerasWithUniqueDisks recordableCamerasWithUniqueDisks)
        {
            this.prepareStorageService = prepareStorageService;
            this.recordableCamerasWithUniqueDisks = recordableCamerasWithUniqueDisks;
        }

        public async Task<IEnumerable<Disk>> InstallDisksAsync(IEnumerable<InstallCamera> camerasSameSerial)
        {
            Parameter.RequiresNotNull(camerasSameSerial, nameof(camerasSameSerial));
            // At least one camera is required, because the first camera gives the device and the
            // log text.
            Parameter.Requires(camerasSameSerial.Any(), nameof(camerasSameSerial));

            // If no camera records, an empty list is returned without contacting the device.
            var cameras = recordableCamerasWithUniqueDisks.GetRecordableCamerasWithUniqueDisks(camerasSameSerial).ToList();
            var prepared = new List<Disk>();
            if (!cameras.Any())
            {
                Log.Info("No storage to prepare for camera {0}", camerasSameSerial.First());
                return prepared;
            }

            // The cameras share one serial number, so the first camera's address and credentials
            // reach the device for all of them.
            var device = camerasSameSerial.First().ToVapixDevice();
            try
            {
                var sdCards = cameras.Where(camera => camera.IsStorageToUseSDCard).Select(camera => camera.StorageToUse).ToList();
                if (sdCards.Any())
                {
                    prepared.AddRange(await prepareStorageService.PrepareSDCardsAsync(device, sdCards));
                }

                // Only the first camera recording to a share drives the share preparation; whether
                // it has ShareToInstall chooses adding a new share or preparing its existing disk.
                var shareCamera = cameras.FirstOrDefault(camera => camera.IsStorageToUseNetworkShare);
                if (shareCamera != null)
                {
                    var share = shareCamera.ShareToInstall != null
                        ? await prepareStorageService.PrepareNewNetworkShareAsync(device, shareCamera.ShareToInstall)
                        : await prepareStorageService.PrepareNetworkShareAsync(device, shareCamera.StorageToUse);
                    prepared.Add(share);
                    // This loop runs over camerasSameSerial, not the filtered list, so cameras
                    // dropped as duplicates of the same disk also switch to the returned share
                    // disk.
                    foreach (var camera in camerasSameSerial.Where(camera => camera.IsStorageToUseNetworkShare))
                    {
                        camera.StorageToUse = share;
                    }
                }
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to prepare the storage of camera {0}: {1}", device, e.Message);
                throw new CameraInstallException("Failed to prepare the storage.", e);
            }
            catch (PrepareStorageException e)
            {
                Log.Warn("Failed to prepare the storage of camera {0}: {1}", device, e.Message);
                throw new CameraInstallException("Failed to prepare the storage.", e);
            }

            Log.Info("Storage prepared for camera {0}: {1}", device, string.Join(", ", prepared.Select(d => d.Id)));
            return prepared;
        }
    }
}
