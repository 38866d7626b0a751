/*
 * Storage setup wizard page contract. It has commands to connect and remove network shares, a
 * selectable list of cameras that can take a share, and a separate observable list of cameras
 * already configured. It also exposes a busy flag and visibilities for progress and for each
 * section.
 */
using Telvonex.UI.Mvvm;
using CameraCompanion.Devices.Storage;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.StorageSetup
{
    public interface IStorageSetupControlViewModel : IWizardPage
    {
        ICommand ConnectNetworkShareCommand { get; }
        ICommand RemoveNetworkShareCommand { get; }

        SelectableCollection<IWizardStorageCameraViewModel> NetworkShareCameras { get; }
        ObservableCollection<IWizardStorageCameraViewModel> ConfiguredNetworkShareCameras { get; }

        bool IsWorking { get; set; }

        Visibility ProgressVisibility { get; }
        Visibility NetworkShareCamerasVisibility { get; }
        Visibility ConnectNetworkShareVisibility { get; }

        string StorageSetupDescription { get; }
    }

    /// <summary>
    /// Per-camera row used in both lists. It pairs a wizard camera with its share path, user name,
    /// share info and snapshot, and it is selectable so it can sit in the selectable list.
    /// </summary>
    public interface IWizardStorageCameraViewModel : Telvonex.UI.Mvvm.IViewModelBase, Telvonex.UI.Mvvm.ISelectable
    {
        CameraCompanion.SetupWizard.WizardCamera Camera { get; }
        string CameraName { get; }
        string NetworkSharePath { get; }
        string UserName { get; }

        Visibility RemoveButtonVisibility { get; }

        NetworkShareInfo NetworkShareInfo { get; }
        System.Windows.Media.ImageSource Snapshot { get; }
    }
}
