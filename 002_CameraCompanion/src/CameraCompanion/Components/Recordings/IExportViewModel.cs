using System;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Recordings.Timeline;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Defines interface for the ExportViewModel class.
    /// </summary>
    /// <seealso cref="Telvonex.UI.Mvvm.IViewModelBase" />
    public interface IExportViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets the export command.
        /// </summary>
        RelayCommandAsync ExportCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is export mode enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is export mode enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsExportModeEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can enter export mode.
        /// </summary>
        bool CanEnterExportMode { get; }

        /// <summary>
        /// Gets the export control visibility.
        /// </summary>
        Visibility ExportControlVisibility { get; }

        /// <summary>
        /// Gets or sets the zoom start.
        /// </summary>
        DateTime ZoomStart { get; set; }

        /// <summary>
        /// Gets or sets the zoom end.
        /// </summary>
        DateTime ZoomEnd { get; set; }

        /// <summary>
        /// Gets the left outside indicator visibility.
        /// </summary>
        Visibility LeftOutsideIndicatorVisibility { get; }

        /// <summary>
        /// Gets the right outside indicator visibility.
        /// </summary>
        Visibility RightOutsideIndicatorVisibility { get; }

        /// <summary>
        /// Gets the both markers outside indicator visibility.
        /// </summary>
        Visibility BothMarkersOutsideVisibility { get; }

        /// <summary>
        /// Gets the name of the selected camera.
        /// </summary>
        string SelectedCameraName { get; }

        /// <summary>
        /// Gets or sets the position of the first marker to be set.
        /// </summary>
        double FirstMarkerPosition { get; set; }

        /// <summary>
        /// Gets or sets the position of the second marker to be set.
        /// </summary>
        double SecondMarkerPosition { get; set; }

        /// <summary>
        /// Gets the export time text.
        /// </summary>
        string ExportTimeText { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ExportViewModel"/> is position switched.
        /// </summary>
        bool IsPositionSwitched { get; }

        /// <summary>
        /// Gets or sets the date time interval.
        /// </summary>
        DateTimeInterval DateTimeInterval { get; set; }

        /// <summary>
        /// Gets or sets the width of the marker.
        /// </summary>
        TimeSpan MarkerWidth { get; set; }

        /// <summary>
        /// Gets or sets the first marker pixel position.
        /// </summary>
        double FirstMarkerPixelPosition { get; set; }

        /// <summary>
        /// Gets or sets the second marker pixel position.
        /// </summary>
        double SecondMarkerPixelPosition { get; set; }

        /// <summary>
        /// Gets the exporting area width in pixels.
        /// </summary>
        double ExportAreaWidth { get; }

        /// <summary>
        /// Gets the close export mode command.
        /// </summary>
        ICommand CloseExportModeCommand { get; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        ICommand SaveCommand { get; }

        /// <summary>
        /// Gets the command used for first marker in export area to be moved left by one pixel.
        /// </summary>
        ICommand FirstLeftCommand { get; }

        /// <summary>
        /// Gets the command used for first marker in export area to be moved right by one pixel.
        /// </summary>
        ICommand FirstRightCommand { get; }

        /// <summary>
        /// Gets the command used for second marker in export area to be moved left by one pixel.
        /// </summary>
        ICommand SecondLeftCommand { get; }

        /// <summary>
        /// Gets the command used for second marker in export area to be moved right by one pixel.
        /// </summary>
        ICommand SecondRightCommand { get; }

        /// <summary>
        /// Gets a value indicating whether export area is small.
        /// </summary>
        bool IsSmallExportArea { get; }

        /// <summary>
        /// Gets the tooltip text depending on current view (export or default playback view).
        /// </summary>
        string SaveRecordingsButtonToolTipText { get; }

        /// <summary>
        /// Gets the information message text.
        /// </summary>
        string SaveInformationMessage { get; }

        /// <summary>
        /// Gets or sets the width of the timeline in pixels.
        /// </summary>
        double TimelineWidthInPixels { get; set; }

        /// <summary>
        /// Gets the right marker pixel position.
        /// </summary>
        double RightMarkerPixelPosition { get; }

        /// <summary>
        /// Gets the left marker pixel position.
        /// </summary>
        double LeftMarkerPixelPosition { get; }

        /// <summary>
        /// Gets the text that is shown on context menu when clicking on save recordings button.
        /// Default text is preset in resources.
        /// </summary>
        /// <returns>
        /// Default resource text only if it is being called from the default playback view(export mode is closed).
        /// If export mode is enabled and it is called from Playback or Timeline, it returns string "Export".
        /// </returns>
        string SaveRecordingsContextMenuButtonText { get; }

        /// <summary>
        /// Gets the input gesture text used for redirecting to Export Mode. Ctrl+E is used.
        /// </summary>
        /// <value>
        /// The input gesture text.
        /// </value>
        string ExportInputGestureText { get; }

        /// <summary>
        /// Adds export mode view model to the items.
        /// </summary>
        /// <param name="itemViewModel">The item view model.</param>
        void AddExportItem(ITimelineControlItemViewModel itemViewModel);

        /// <summary>
        /// Removes export mode view model from the items.
        /// </summary>
        /// <param name="itemViewModel">The item view model.</param>
        void RemoveExportItem(ITimelineControlItemViewModel itemViewModel);

        /// <summary>
        /// Event handler for selected item in timeline changed.
        /// </summary>
        /// <param name="itemViewModel">The item view model.</param>
        void SelectedExportItemChanged(ITimelineControlItemViewModel itemViewModel);
    }
}
