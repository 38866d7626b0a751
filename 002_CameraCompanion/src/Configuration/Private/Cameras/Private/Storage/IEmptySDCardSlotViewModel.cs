using System.Collections.Generic;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// A free place on an SD card, with the cameras of the same device that can be put there.
    /// </summary>
    internal interface IEmptySDCardSlotViewModel : ISDCardSlot, IViewModelBase
    {
        IEnumerable<ISwitchableCameraViewModel> AddableCameras { get; }
    }
}
