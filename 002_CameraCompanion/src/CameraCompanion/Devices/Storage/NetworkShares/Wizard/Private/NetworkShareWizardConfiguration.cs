using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.AddUsers;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.Discovery;

namespace CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private
{
    /// <summary>
    /// Mutable state shared by all wizard pages. Any property a page has not filled yet stays null
    /// or false, so readers must allow for that.
    /// </summary>
    internal class NetworkShareWizardConfiguration
    {
        /// <summary>Gets or sets the selected network share device.</summary>
        public INetworkStorageDeviceViewModel Device { get; set; }
        /// <summary>Gets or sets the network share names.</summary>
        public IEnumerable<string> ShareNames { get; set; }
        /// <summary>Gets or sets the name of the discovery user.</summary>
        public string DiscoveryUserName { get; set; }
        /// <summary>Gets or sets the discovery password.</summary>
        public string DiscoveryPassword { get; set; }
        /// <summary>Gets or sets the current network share information.</summary>
        public NetworkShareInfo CurrentNetworkShareInfo { get; set; }
        /// <summary>Gets or sets the current network share administration page address.</summary>
        public string CurrentNetworkShareAdminPageAddress { get; set; }
        /// <summary>Gets or sets a value indicating whether the user is entering manually.</summary>
        public bool IsEnteringManually { get; set; }
        /// <summary>Gets or sets a value indicating whether this instance is automatic installation.</summary>
        public bool IsAutomaticInstallation { get; set; }
        /// <summary>Gets or sets the configure nas result.</summary>
        public ConfigureNasResult ConfigureNasResult { get; set; }
        /// <summary>Gets or sets the storage cameras.</summary>
        public IEnumerable<IStorageCameraControlViewModel> StorageCameras { get; set; }
        /// <summary>Gets or sets the wizard cameras.</summary>
        public IEnumerable<IWizardStorageCameraViewModel> WizardCameras { get; set; }

        /// <summary>Check if any user is missing of any selected camera.</summary>
        /// <returns>TRUE if any user is missing; otherwise FALSE.</returns>
        public bool IsAnyUserMissing()
        {
            // "Missing" means any camera whose share test is not Ok. A null or empty
            // StorageCameras counts as nothing missing.
            return StorageCameras != null && StorageCameras.Any(camera => camera.ShareTestStatus != NetworkShareStatus.Ok);
        }

        /// <summary>Check if any camera has a duplicate user.</summary>
        /// <returns>TRUE if any camera has a duplicate user; otherwise FALSE.</returns>
        public bool IsAnyUserDuplicated()
        {
            // Entries are first reduced to one per serial number, so several video sources of one
            // camera sharing a user do not count as a duplicate. Cameras without a user name are
            // ignored, and ShareDeviceInfo must be non-null for every entry. Example: S1 with user
            // "cam" on two sources and S2 with user "cam" gives a group of 2, so the result is
            // true.
            return StorageCameras != null && StorageCameras.Distinct((camera1, camera2) => camera1.SerialNumber == camera2.SerialNumber)
                .Where(camera => camera.ShareDeviceInfo.UserName != null)
                .GroupBy(c => c.ShareDeviceInfo.UserName)
                .Any(element => element.Count() > 1);
        }
    } 
}
