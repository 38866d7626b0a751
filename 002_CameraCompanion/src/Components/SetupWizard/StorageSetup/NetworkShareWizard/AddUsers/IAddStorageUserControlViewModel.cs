/*
 * Share wizard page contract listing per-camera storage user entries for the share held in
 * SelectedShare.
 */
using CameraCompanion.Devices.Storage;
using System.Collections.Generic;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddUsers
{
    public interface IAddStorageUserControlViewModel : INetworkShareWizardPage
    {
        IEnumerable<IStorageCameraControlViewModel> StorageCameras { get; }

        NetworkShareInfo SelectedShare { get; set; }
    }
}
