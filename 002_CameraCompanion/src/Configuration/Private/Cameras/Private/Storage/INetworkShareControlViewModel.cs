using System.Windows;
using System.Windows.Input;
using CameraCompanion.Devices.Storage;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// The network share part of the storage dialog: the camera's share and its status, and the network-share wizard to
    /// connect another.
    /// </summary>
    internal interface INetworkShareControlViewModel : IViewModelBase
    {
        /// <summary>The share the camera records to, or the one connected in the wizard; null when it has none.</summary>
        StorageConfiguration StorageConfiguration { get; }

        ICommand ConnectNetworkShareCommand { get; }

        ICommand TroubleshootingCommand { get; }

        Visibility NoNetworkShareVisibility { get; }

        Visibility HasNetworkShareVisibility { get; }

        string StatusText { get; }

        bool ShowStatusAsLink { get; }

        string UserName { get; }

        string StorageSize { get; }

        string Path { get; }

        /// <summary>The network share was chosen in the dialog.</summary>
        void NotifySelected();

        /// <summary>Whether the camera can record to the share.</summary>
        bool IsConfigurationOk();
    }
}
