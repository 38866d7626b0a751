using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Export
{
    internal interface IExportViewModel : IViewModelBase, INotifyPropertyChanged
    {
        RelayCommandAsync ExportCommand { get; }

        // Export mode control state
        bool IsExportModeEnabled { get; set; }
        bool CanEnterExportMode { get; }

        Visibility ExportControlVisibility { get; }

        // Export markers information
        DateTime ZoomStart { get; set; }
        DateTime ZoomEnd { get; set; }

        Visibility LeftOutsideIndicatorVisibility { get; }
        Visibility RightOutsideIndicatorVisibility { get; }
        Visibility BothMarkersOutsideVisibility { get; }

        string SelectedCameraName { get; }

        // This is used to perform transformations on the markers.
        double FirstMarkerPosition { get; set; }
        double SecondMarkerPosition { get; set; }

        string ExportTimeText { get; }

        // All non-helper variables below this line are public for 
        // data binding purpose. Do not edit these variables in other classes.

        /// <summary>
        /// Keeps track of the order of the T1-T2.
        /// If T1 is before T2, this value indicates false.
        /// </summary>
        bool IsPositionSwitched { get; }

        DateTimeInterval DateTimeInterval { get; set; }
        TimeSpan MarkerWidth { get; set; }
        double FirstMarkerPixelPosition { get; set; }
        double SecondMarkerPixelPosition { get; set; }
        double ExportAreaWidth { get; }
        ICommand CloseExportModeCommand { get; }
        ICommand SaveCommand { get; }
        ICommand FirstLeftCommand { get; }
        ICommand FirstRightCommand { get; }
        ICommand SecondLeftCommand { get; }
        ICommand SecondRightCommand { get; }
        bool IsSmallExportArea { get; }
        string SaveRecordingsButtonToolTipText { get; }
        string SaveInformationMessage { get; }
        double TimelineWidthInPixels { get; set; }
        double RightMarkerPixelPosition { get; }
        double LeftMarkerPixelPosition { get; }
        string SaveRecordingsContextMenuButtonText { get; }
        string ExportInputGestureText { get; }

        void AddExportItem(IExportItem itemViewModel);
        void RemoveExportItem(IExportItem itemViewModel);
        void SelectedExportItemChanged(IExportItem itemViewModel);
    }
}
