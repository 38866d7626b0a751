using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// A camera of the same device that an SD card slot can take instead of (or besides) the cameras it has.
    /// </summary>
    internal interface ISwitchableCameraViewModel : IViewModelBase
    {
        string Name { get; }

        /// <summary>Records the camera to the slot's SD card.</summary>
        ICommand SwitchToCameraCommand { get; }
    }
}
