/*
 * Playback toolbar contract: commands for play/pause, next and previous recording, and jumping
 * forward and backward, plus a playing flag and a settable speed ratio with a default.
 */
namespace CameraCompanion.Recordings.ToolBar
{
    using Telvonex.UI.Mvvm;
    using System.Windows.Input;

    internal interface IPlaybackToolBarViewModel : IViewModelBase
    {
        bool IsPlaying { get; }

        int DefaultSpeedRatio { get; }

        ICommand PlayPauseCommand { get; }

        ICommand NextRecordingCommand { get; }

        ICommand PreviousRecordingCommand { get; }

        ICommand JumpForwardCommand { get; }

        ICommand JumpBackwardCommand { get; }

        int SpeedRatio { get; set; }
    }
}
