using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.DependencyInjection;
using CameraCompanion.Components.Help;
using CameraCompanion.Components.Recordings.Timeline;
using CameraCompanion.Components.Recordings.ToolBar;
using CameraCompanion.Components.Workspace;
using Services.Components.Cameras;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Defines interface for the RecordingsControlViewModel class.
    /// </summary>
    /// <seealso cref="CameraCompanion.Components.Help.IHelpSource" />
    /// <seealso cref="CameraCompanion.Components.Workspace.IWorkspace" />
    [SingleInstance]
    public interface IRecordingsControlViewModel : IWorkspace, IHelpSource
    {
        /// <summary>
        /// Gets the save selection control height command.
        /// </summary>
        ICommand SaveSelectionControlHeightCommand { get; }

        /// <summary>
        /// Gets view model for date picker control that enables switching between days.
        /// </summary>
        IDatePickerControlViewModel DatePickerControlViewModel { get; }

        /// <summary>
        /// Gets the playback control view model.
        /// </summary>
        IMainPlaybackControlViewModel PlaybackControlViewModel { get; }

        /// <summary>
        /// Gets the camera selection thumbnail view model.
        /// </summary>
        ICameraSelectionControlViewModel CameraSelectionControlViewModel { get; }

        /// <summary>
        /// Gets the timeline control view model that has: Day Date Marker, Zoom Slider, Timeline Ruler, Timeline.
        /// </summary>
        ITimelineControlViewModel TimelineControlViewModel { get; }

        /// <summary>
        /// Gets the playback tool bar that has a play, pause, start, back, stop and slow motion buttons.
        /// </summary>
        IPlaybackToolBarViewModel PlaybackToolBarViewModel { get; }

        /// <summary>
        /// Gets the export area view model.
        /// </summary>
        IExportViewModel ExportViewModel { get; }

        /// <summary>
        /// Gets the name of the selected camera.
        /// </summary>
        string SelectedCameraName { get; }

        /// <summary>
        /// Gets the fast forward visibility. When speed control of playback is slower than one...
        /// ...(rewind button will be visible).
        /// </summary>
        Visibility FastForwardVisibility { get; }

        /// <summary>
        /// Gets the slow motion visibility. When speed control of playback is faster than one...
        /// ...(fast forward button will be visible).
        /// </summary>
        Visibility SlowMotionVisibility { get; }

        /// <summary>
        /// Gets the play visibility.
        /// </summary>
        Visibility PlayVisibility { get; }

        /// <summary>
        /// Gets the pause visibility.
        /// </summary>
        Visibility PauseVisibility { get; }

        /// <summary>
        /// Removes cameras.
        /// </summary>
        /// <param name="cameras">The cameras.</param>
        void RemoveCameras(IEnumerable<Camera> cameras);

        /// <summary>
        /// Updates the cameras.
        /// </summary>
        /// <param name="cameras">The cameras.</param>
        void UpdateCameras(IList<Camera> cameras);

        /// <summary>
        /// Adds cameras.
        /// </summary>
        /// <param name="cameras">The cameras.</param>
        void AddCameras(IEnumerable<Camera> cameras);

        /// <summary>
        /// Reorders the cameras.
        /// </summary>
        /// <param name="cameras">The cameras.</param>
        void ReorderCameras(IEnumerable<Camera> cameras);
    }
}
