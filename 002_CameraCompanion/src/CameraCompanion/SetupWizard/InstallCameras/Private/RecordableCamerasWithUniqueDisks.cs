/*
 * Keeps one camera per recording disk out of cameras that share a serial number, so that each SD
 * card or network share is handled only once.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Vapix.Disks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class RecordableCamerasWithUniqueDisks : IRecordableCamerasWithUniqueDisks
    {
        public IEnumerable<InstallCamera> GetRecordableCamerasWithUniqueDisks(IEnumerable<InstallCamera> camerasSameSerial)
        {
            Parameter.RequiresNotNull(camerasSameSerial, nameof(camerasSameSerial));
            // Cameras with neither an SD card nor a network share to use are dropped. The rest are
            // grouped by disk id, with a null StorageToUse keyed as Disk.NetworkShareId, and the
            // first camera of each group is kept. For example, two views on the same SD card give
            // one camera.
            return camerasSameSerial
                .Where(camera => camera.IsStorageToUseSDCard || camera.IsStorageToUseNetworkShare)
                .GroupBy(camera => camera.StorageToUse != null ? camera.StorageToUse.Id : Disk.NetworkShareId)
                .Select(sameDisk => sameDisk.First())
                .ToList();
        }
    }
}
