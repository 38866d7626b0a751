using System.Collections.ObjectModel;
using System.Windows.Input;
using Telvonex.Dewarp;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Snapshot.Result;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    /// <summary>
    /// View model for traversing frames of a recording one by one.
    /// </summary>
    public interface IFrameByFrameControlViewModel : ISnapshotVisualizerViewModel
    {
        /// <summary>
        /// Gets the next frame command.
        /// </summary>
        ICommand NextFrameCommand { get; }

        /// <summary>
        /// Gets the previous frame command.
        /// </summary>
        ICommand PreviousFrameCommand { get; }

        /// <summary>
        /// Gets the save snapshot command.
        /// </summary>
        RelayCommandAsync SaveSnapshotCommand { get; }

        /// <summary>
        /// Gets the retry command.
        /// </summary>
        ICommand RetryCommand { get; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        ICommand CloseCommand { get; }

        /// <summary>
        /// Gets the upper thumbnails.
        /// </summary>
        ObservableCollection<IFrameItemViewModel> UpperThumbnails { get; }

        /// <summary>
        /// Gets the lower thumbnails.
        /// </summary>
        ObservableCollection<IFrameItemViewModel> LowerThumbnails { get; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        int Position { get; set; }

        /// <summary>
        /// Gets the last frame position.
        /// </summary>
        int LastFramePosition { get; }

        /// <summary>
        /// Gets or sets the frame item.
        /// </summary>
        IFrameItemViewModel FrameItem { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is transcoding frames.
        /// </summary>
        bool IsTranscodingFrames { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has transcoding error.
        /// </summary>
        bool HasTranscodingError { get; set; }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        /// <value>
        /// The progress value from 0 to 100.
        /// </value>
        double ProgressValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether dewarping effect supported.
        /// </summary>
        bool IsDewarpEffectSupported { get; }

        /// <summary>
        /// Gets or sets the dewarp data.
        /// </summary>
        DewarpData DewarpData { get; set; }

        /// <summary>
        /// Gets a value indicating whether digital ptz is used.
        /// </summary>
        bool IsUsingDigitalPtz { get; }

        /// <summary>
        /// Gets or sets the tilt orientation.
        /// </summary>
        TiltOrientation TiltOrientation { get; set; }

        /// <summary>
        /// Gets a value indicating whether to disable the dewarp keyboard capturing
        /// </summary>
        bool DisableDewarpKeyboardCapturing { get; }
    }
}
