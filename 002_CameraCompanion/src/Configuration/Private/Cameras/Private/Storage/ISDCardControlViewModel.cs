using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using CameraCompanion.Devices.Storage;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// One SD card of the device in the storage dialog: its status and size, and the cameras that record to it.
    /// </summary>
    internal interface ISDCardControlViewModel : IViewModelBase
    {
        StorageConfiguration StorageConfiguration { get; }

        string DiskName { get; }

        string StatusText { get; }

        bool ShowStatusAsLink { get; }

        string StorageSize { get; }

        Visibility SizeVisibility { get; }

        ObservableCollection<ISDCardSlot> SDCardSlots { get; }

        Visibility SDCardSlotsVisibility { get; }

        bool HasMoreThanTwoCameras { get; }

        ICommand TroubleshootingCommand { get; }
    }
}
