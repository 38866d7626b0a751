using System.Windows.Input;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands
{
    /// <summary>
    /// Shows the video overlay dialog of the selected camera and sets the overlay chosen there on it.
    /// </summary>
    internal interface IVideoOverlayCommand : ICommand
    {
    }
}
