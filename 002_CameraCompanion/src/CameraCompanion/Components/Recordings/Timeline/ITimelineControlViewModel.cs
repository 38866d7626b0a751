using System.Collections.Generic;
using System.Windows.Input;
using Services.Components.Cameras;

namespace CameraCompanion.Components.Recordings.Timeline
{
    /// <summary>
    /// ViewModel interface that TimelineGrip.xaml listens to.
    /// </summary>
    public interface ITimelineControlViewModel
    {
        /// <summary>
        /// Gets a value indicating whether any camera is searching.
        /// </summary>
        bool IsAnyCameraSearching { get; }

        /// <summary>
        /// Gets the zoom command.
        /// <c>CommandParameter</c> is: 0 for zoom in and 1 for zoom out.
        /// </summary>
        ICommand ZoomCommand { get; }

        /// <summary>
        /// Gets value indicating whether cameras are aggregated.
        /// </summary>
        bool IsTimelineAggregated { get; set; }

        /// <summary>
        /// Gets the next item command.
        /// </summary>
        ICommand NextItemCommand { get; }

        /// <summary>
        /// Gets the previous item command.
        /// </summary>
        ICommand PreviousItemCommand { get; }

        /// <summary>
        /// Gets the command that jumps to a specific time.
        /// <c>CommandParameter</c> is: <see cref="System.DateTime"/>.
        /// </summary>
        ICommand GoToTimeCommand { get; }

        /// <summary>
        /// Gets the step right command used for moving timeline 10% to the right.
        /// </summary>
        ICommand StepRightCommand { get; }

        /// <summary>
        /// Gets the step left command used for moving timeline 10% to the left.
        /// </summary>
        ICommand StepLeftCommand { get; }

        /// <summary>
        /// Gets or sets the zoom level.
        /// </summary>
        double ZoomLevel { get; set; }

        /// <summary>
        /// Gets a value indicating whether timeline can be expanded.
        /// </summary>
        bool CanExpand { get; }

        /// <summary>
        /// Gets the expander tool tip.
        /// </summary>
        string ExpanderToolTip { get; }

        /// <summary>
        /// Adds the cameras.
        /// </summary>
        void AddCameras(IEnumerable<Camera> camerasToAdd);

        /// <summary>
        /// Removes the cameras.
        /// </summary>
        void RemoveCameras(IEnumerable<Camera> camerasToRemove);

        /// <summary>
        /// Updates the cameras.
        /// </summary>
        void UpdateCameras(IEnumerable<Camera> camerasToUpdate);

        /// <summary>
        /// Reorders the cameras.
        /// </summary>
        void ReorderCameras(IEnumerable<Camera> reorderedCameras);
    }
}
