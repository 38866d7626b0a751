using System.Collections.ObjectModel;
using CameraCompanion.Cameras;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// A camera that records to an SD card, with the cameras of the same device recording to another card that it can
    /// swap with.
    /// </summary>
    internal interface ISDCardCameraViewModel : ISDCardSlot, IViewModelBase
    {
        string CameraName { get; }

        CameraId CameraId { get; }

        ObservableCollection<ISwitchableCameraViewModel> SwitchableCameras { get; }

        bool HasSwitchableCameras { get; }
    }
}
