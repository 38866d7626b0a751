using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Media.Audio
{
    /// <summary>
    /// The volume control of a video: volume and mute, kept in their settings.
    /// </summary>
    internal interface IVolumeIndicatorControlViewModel : IViewModelBase
    {
        ICommand MuteCommand { get; }

        int Volume { get; set; }

        bool IsMuted { get; set; }

        bool IsEnabled { get; }
    }
}
