/*
 * Holds the state that the network share wizard carries between its pages, and answers two
 * questions about the storage cameras whose shares are being set up.
 */
namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard
{
    using System.Collections.Generic;
    using System.Linq;
    using AddUsers;
    using CameraCompanion.Components.SetupWizard.StorageSetup;
    using Discovery;
    using CameraCompanion.Devices.Storage.NetworkAttachedStorage;
    using CameraCompanion.Devices.Storage;

    public class NetworkShareWizardConfiguration
    {
        public INetworkStorageDeviceViewModel Device { get; set; }
        public IEnumerable<string> ShareNames { get; set; }
        public string DiscoveryUserName { get; set; }
        public string DiscoveryPassword { get; set; }
        public NetworkShareInfo CurrentNetworkShareInfo { get; set; }
        public string CurrentNetworkShareAdminPageAddress { get; set; }
        public bool IsEnteringManually { get; set; }
        public bool IsAutomaticInstallation { get; set; }
        public ConfigureNasResult ConfigureNasResult { get; set; }
        public IEnumerable<IStorageCameraControlViewModel> StorageCameras { get; set; }
        public IEnumerable<IWizardStorageCameraViewModel> WizardCameras { get; set; }

        public bool IsAnyUserMissing()
        {
            // False when StorageCameras is null or empty; true as soon as one camera's share test
            // status is anything other than Ok.
            return StorageCameras != null
                   && StorageCameras.Any(camera => camera.ShareTestStatus != NetworkShareStatus.Ok);
        }

        public bool IsAnyUserDuplicated()
        {
            // Entries with the same serial number are first treated as one camera, cameras with no
            // user name are dropped, and the rest are grouped by user name. Two different cameras
            // that use one user name give true, but the same camera listed twice does not.
            return StorageCameras != null
                   && StorageCameras.Distinct((camera1, camera2) => camera1.SerialNumber == camera2.SerialNumber)
                       .Where(camera => camera.ShareDeviceInfo.UserName != null)
                       .GroupBy(c => c.ShareDeviceInfo.UserName)
                       .Any(element => element.Count() > 1);
        }
    }
}
