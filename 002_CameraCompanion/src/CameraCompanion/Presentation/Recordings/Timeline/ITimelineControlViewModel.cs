/*
 * Timeline panel contract: commands for zooming, next and previous item, going to a time and
 * stepping left or right; state for zoom level, aggregation, searching and expansion; and add,
 * remove, update and reorder calls with the same signatures as the camera picker's.
 */
namespace CameraCompanion.Recordings.Timeline
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using CameraCompanion.Cameras;

    internal interface ITimelineControlViewModel
    {
        ICommand ZoomCommand { get; }

        ICommand NextItemCommand { get; }

        ICommand PreviousItemCommand { get; }

        ICommand GoToTimeCommand { get; }

        ICommand StepRightCommand { get; }

        ICommand StepLeftCommand { get; }

        bool IsAnyCameraSearching { get; }

        bool IsTimelineAggregated { get; set; }

        double ZoomLevel { get; set; }

        bool CanExpand { get; }

        string ExpanderToolTip { get; }

        void AddCameras(IEnumerable<Camera> camerasToAdd);

        void RemoveCameras(IEnumerable<Camera> camerasToRemove);

        void UpdateCameras(IEnumerable<Camera> camerasToUpdate);

        void ReorderCameras(IEnumerable<Camera> reorderedCameras);
    }
}
