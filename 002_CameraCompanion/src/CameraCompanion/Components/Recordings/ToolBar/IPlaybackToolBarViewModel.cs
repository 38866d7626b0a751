using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Recordings.ToolBar
{
    /// <summary>
    /// Defines the playback tool bar view model interface.
    /// </summary>
    /// <seealso cref="Telvonex.UI.Mvvm.IViewModelBase" />
    public interface IPlaybackToolBarViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets a value indicating whether this instance is playing.
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        /// Gets the default speed ratio.
        /// </summary>
        int DefaultSpeedRatio { get; }

        /// <summary>
        /// Gets the play pause command.
        /// </summary>
        ICommand PlayPauseCommand { get; }

        /// <summary>
        /// Gets the next recording command.
        /// </summary>
        ICommand NextRecordingCommand { get; }

        /// <summary>
        /// Gets the previous recording command.
        /// </summary>
        ICommand PreviousRecordingCommand { get; }

        /// <summary>
        /// Gets the forward command.
        /// </summary>
        ICommand JumpForwardCommand { get; }

        /// <summary>
        /// Gets the backward command.
        /// </summary>
        ICommand JumpBackwardCommand { get; }

        /// <summary>
        /// Gets or sets the speed ratio.
        /// </summary>
        int SpeedRatio { get; set; }
    }
}
