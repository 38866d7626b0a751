using System;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Recordings;
using Services.Components.Cameras;
using Services.Components.Playback;
using System.Windows.Media;

namespace CameraCompanion.Components.Recordings.Timeline
{
    /// <summary>
    /// The interface with methods and properties for one camera item in the timeline.
    /// </summary>
    public interface ITimelineControlItemViewModel : IViewModelBase
    {
        /// <summary>
        /// Raised when export state changes.
        /// </summary>
        event EventHandler ExportStateChanged;

        /// <summary>
        /// Gets the export <see cref="IExportViewModel"/>.
        /// </summary>
        IExportViewModel ExportViewModel { get; }

        /// <summary>
        /// Gets or sets the camera.
        /// </summary>
        Camera Camera { get; set; }

        /// <summary>
        /// Gets the name of the camera.
        /// </summary>
        string CameraName { get; }

        /// <summary>
        /// Gets the camera identifier.
        /// </summary>
        CameraId CameraId { get; }

        /// <summary>
        /// Gets or sets the color of the timeline.
        /// </summary>
        Brush TimelineBrush { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether camera is searching.
        /// </summary>
        bool IsSearching { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether camera is exporting.
        /// </summary>
        bool IsExporting { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hovered.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hovered; otherwise, <c>false</c>.
        /// </value>
        bool IsHovered { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        bool IsVisible { get; set; }

        /// <summary>
        /// Gets the search results.
        /// </summary>
        /// <value>
        /// The search results.
        /// </value>
        SchedulerResult SearchResult { get; set; }

        /// <summary>
        /// Gets or sets a visibility of the camera status.
        /// </summary>
        /// <value>
        /// The visibility of the camera status.
        /// </value>
        System.Windows.Visibility StatusVisibility { get; set; }

        /// <summary>
        /// Gets the status text.
        /// </summary>
        /// <value>
        /// The status text.
        /// </value>
        string StatusText { get; }
    }
}
