/*
 * One camera row on the timeline, usable as an export item too: camera id, timeline brush, search
 * state and result, hover, selection and visibility flags, and status text with its visibility.
 */
namespace CameraCompanion.Recordings.Timeline.Private
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Cameras;
    using CameraCompanion.Recordings.Export;
    using CameraCompanion.Recordings.Playback;
    using System.Windows;
    using System.Windows.Media;

    internal interface ITimelineControlItemViewModel : IViewModelBase, IExportItem
    {
        IExportViewModel ExportViewModel { get; }

        CameraId CameraId { get; }

        Brush TimelineBrush { get; set; }

        bool IsSearching { get; set; }

        bool IsHovered { get; set; }

        bool IsSelected { get; set; }

        bool IsVisible { get; set; }

        SchedulerResult SearchResult { get; set; }

        Visibility StatusVisibility { get; set; }

        string StatusText { get; }
    }
}
