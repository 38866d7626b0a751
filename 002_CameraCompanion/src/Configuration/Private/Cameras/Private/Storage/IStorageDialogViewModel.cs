using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// The storage dialog of a camera: an SD card or a network share, and how many days the camera keeps recordings.
    /// </summary>
    internal interface IStorageDialogViewModel : IExtendedDialogViewModelBase
    {
        bool IsSDCardSelected { get; set; }

        bool IsNetworkShareSelected { get; set; }

        /// <summary>The network share chosen, with the clean-up age set when OK was clicked.</summary>
        StorageConfiguration NetworkShareConfiguration { get; }

        /// <summary>The SD cards chosen, each with the cameras to record to it and the clean-up age set when OK was clicked.</summary>
        IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> GetSDCardStorageConfigurations();
    }
}
