/*
 * Dialog contract that drives the network share wizard. Back and next async commands sit beside
 * CurrentShareWizardPage, which exposes one page at a time. The camera list and methods look up
 * share info by serial number and pass results to wizard cameras and existing NAS cameras.
 */
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddUsers;
using CameraCompanion.Devices.Storage;
using System.Collections.Generic;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard
{
    public interface IAddNetworkShareWizardDialogViewModel : IExtendedDialogViewModelBase
    {
        RelayCommandAsync BackCommand { get; }
        RelayCommandAsync NextCommand { get; }

        INetworkShareWizardPage CurrentShareWizardPage { get; }

        IEnumerable<IStorageCameraControlViewModel> NetworkShareCameras { get; }

        void UpdateWizardCamera(IWizardStorageCameraViewModel camera);
        NetworkShareInfo GetShareInformation(string serialNumber);
        void UpdateExistingNasCameras(IEnumerable<string> addedSerials);
    }
}
