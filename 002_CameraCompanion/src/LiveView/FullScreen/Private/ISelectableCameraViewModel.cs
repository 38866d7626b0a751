using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// A camera that a cell of the full screen split can show, chosen from the cell's camera menu.
    /// </summary>
    internal interface ISelectableCameraViewModel : ISelectable
    {
        string CameraName { get; }

        ICommand SelectCameraCommand { get; }

        Camera Camera { get; }
    }
}
