using System.Collections.Generic;
using System.Collections.ObjectModel;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// The SD card part of the storage dialog: the device's SD cards and which of its cameras records to each.
    /// </summary>
    internal interface ISDCardStorageControlViewModel : IViewModelBase
    {
        ObservableCollection<ISDCardControlViewModel> SDCards { get; }

        /// <summary>Whether the dialog's camera has an SD card that works or that the program can make ready.</summary>
        bool IsConfigurationOk { get; }

        /// <summary>The SD cards chosen, each with the cameras to record to it.</summary>
        IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> GetSDCardStorageConfigurations();

        /// <summary>
        /// Asks the user whether an SD card that holds data and that the program formats may be formatted; whether to go on.
        /// </summary>
        bool CheckSdCardFormatWarning();
    }
}
