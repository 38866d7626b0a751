/*
 * Network storage discovery page contract. It has async commands to search, switch to manual
 * entry, open a storage page and act on a double-clicked device. It also holds the found devices,
 * the current selection, the searching state and whether refresh is visible.
 */
using Telvonex.UI.Mvvm;
using System.Collections.ObjectModel;
using System.Windows;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Discovery
{
    public interface INetworkShareDiscoveryControlViewModel : INetworkShareWizardPage
    {
        RelayCommandAsync SearchCommand { get; }
        RelayCommandAsync EnterManuallyCommand { get; }
        RelayCommandAsync DoubleClickNetworkStorageDeviceCommand { get; }
        RelayCommandAsync OpenNetworkStoragePageCommand { get; }

        bool IsEnteringManually { get; set; }

        ObservableCollection<INetworkStorageDeviceViewModel> NetworkStorageDevices { get; }

        bool IsSearching { get; }

        INetworkStorageDeviceViewModel CurrentNetworkStorageDevice { get; set; }

        Visibility RefreshButtonVisibility { get; }
    }

    /// <summary>
    /// One discovered device, with its host address, its admin page address and a command to open
    /// that page.
    /// </summary>
    public interface INetworkStorageDeviceViewModel : Telvonex.UI.Mvvm.IViewModelBase
    {
        RelayCommandAsync OpenAdminPageCommand { get; }

        string HostAddress { get; }
        string AdminPageAddress { get; }
    }
}
