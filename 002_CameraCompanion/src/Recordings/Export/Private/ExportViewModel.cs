/*
 * Holds the state of an export mode laid over a timeline. Two marker times bound the interval, and
 * they are shown as fractions of the zoomed range. The registered items flagged IsExporting pick
 * the cameras. Almost every setter and command ends in Update, which re-raises every property and
 * both command availability checks, so derived values are recomputed on each read. ExportAsync
 * collects clips per camera, may ask for a signature password, makes sure the folder exists and
 * hands all of it to the export service. It then leaves export mode on full success or shows a
 * message otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Export.DigitalSignature;
using CameraCompanion.Recordings.Export.Private.RecordingExport;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline;
using global::Common.FileSystem;

namespace CameraCompanion.Recordings.Export.Private
{
    /// <summary>
    /// The export mode of the recordings workspace: two markers on the timeline choose an interval, the timeline items
    /// ticked for export choose the cameras, and Export writes the recording clips of each camera in that interval to
    /// the recordings folder, signed with a password when the digital signature options are shown and a password is given.
    /// </summary>
    [SingleInstance]
    internal class ExportViewModel : ViewModelBase, IExportViewModel
    {
        /// <summary>
        /// Below this pixel distance between the markers, IsSmallExportArea becomes true; for
        /// example, markers at 100 and 140 px are 40 apart and count as small.
        /// </summary>
        private const double SmallExportAreaWidth = 60d;
        /// <summary>
        /// Fractions of the zoom range where the markers land when export mode is entered or the
        /// shown day no longer holds them; a zoom of 10:00 to 20:00 puts them at 14:00 and 16:00.
        /// </summary>
        private const double InitialFirstMarkerPosition = 0.4;
        private const double InitialSecondMarkerPosition = 0.6;

        private readonly IRecordingClipService recordingClipService;
        private readonly IRecordingExportService recordingExportService;
        private readonly IRecordingsDirectorySetting recordingsDirectorySetting;
        private readonly IShowDigitalSignatureOptions showDigitalSignatureOptions;
        private readonly Func<IDigitalSignatureDialogViewModel> digitalSignatureDialogProvider;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IViewService viewService;
        /// <summary>
        /// Filled only through AddExportItem, without duplicates; each item stays subscribed to
        /// ExportStateChanged while it is in this list.
        /// </summary>
        private readonly List<IExportItem> exportItems = new List<IExportItem>();

        /// <summary>
        /// Set from outside through SelectedExportItemChanged and cleared when that item is
        /// removed.
        /// </summary>
        private IExportItem selectedExportItem;
        /// <summary>
        /// The marker times are what is stored; positions are derived from them against ZoomStart
        /// and ZoomEnd, so zooming moves a marker on screen but keeps its time.
        /// </summary>
        private DateTime firstMarkerTime;
        private DateTime secondMarkerTime;
        /// <summary>
        /// True while an export runs; it blocks both entering export mode and a second export.
        /// </summary>
        private bool isExporting;

        public ExportViewModel(IRecordingClipService recordingClipService,
                               IRecordingExportService recordingExportService,
                               IRecordingsDirectorySetting recordingsDirectorySetting,
                               IShowDigitalSignatureOptions showDigitalSignatureOptions,
                               Func<IDigitalSignatureDialogViewModel> digitalSignatureDialogProvider,
                               IFileSystemOperations fileSystemOperations,
                               IViewService viewService)
        {
            Parameter.RequiresNotNull(recordingClipService, nameof(recordingClipService));
            Parameter.RequiresNotNull(recordingExportService, nameof(recordingExportService));

            this.recordingClipService = recordingClipService;
            this.recordingExportService = recordingExportService;
            this.recordingsDirectorySetting = recordingsDirectorySetting;
            this.showDigitalSignatureOptions = showDigitalSignatureOptions;
            this.digitalSignatureDialogProvider = digitalSignatureDialogProvider;
            this.fileSystemOperations = fileSystemOperations;
            this.viewService = viewService;

            // CanExport is re-evaluated only when Update raises CanExecuteChanged. The commands
            // are created before DateTimeInterval is set below, because that setter already calls
            // Update.
            ExportCommand = new RelayCommandAsync(ExportAsync, CanExport);
            CloseExportModeCommand = new RelayCommand(() => IsExportModeEnabled = false);
            // One command both opens export mode and, once open, exports, so its availability
            // follows whichever of the two it would do.
            SaveCommand = new RelayCommand(Save, () => IsExportModeEnabled ? CanExport() : CanEnterExportMode);
            // Each arrow command shifts one marker by the time one timeline pixel stands for.
            FirstLeftCommand = new RelayCommand(() => MoveFirstMarker(-1));
            FirstRightCommand = new RelayCommand(() => MoveFirstMarker(1));
            SecondLeftCommand = new RelayCommand(() => MoveSecondMarker(-1));
            SecondRightCommand = new RelayCommand(() => MoveSecondMarker(1));

            // Until a day is set from outside, the timeline shows today from midnight to the next
            // midnight. The default marker times lie outside it, so the setter places them at 40%
            // and 60%.
            var today = DateTime.Today;
            DateTimeInterval = new DateTimeInterval(today, today.AddDays(1));
        }

        public RelayCommandAsync ExportCommand { get; }

        public ICommand CloseExportModeCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand FirstLeftCommand { get; }

        public ICommand FirstRightCommand { get; }

        public ICommand SecondLeftCommand { get; }

        public ICommand SecondRightCommand { get; }

        public bool IsExportModeEnabled
        {
            get { return Get<bool>(); }
            set
            {
                // A request to enter becomes a request to leave when there is no item or an export
                // runs; if the mode is already off, nothing happens.
                if (value && !CanEnterExportMode)
                {
                    value = false;
                }

                if (value == IsExportModeEnabled)
                {
                    return;
                }

                Log.Info("ControlEvent - Export mode {0}", value ? "entered" : "left");
                Set(value);
                if (value)
                {
                    PlaceMarkers();
                    // On entering, the markers are reset. If no item is ticked yet, the selected
                    // one is ticked, so Export has a camera at once.
                    if (selectedExportItem != null && !exportItems.Any(item => item.IsExporting))
                    {
                        selectedExportItem.IsExporting = true;
                    }
                }

                Update();
            }
        }

        public bool CanEnterExportMode => exportItems.Count > 0 && !isExporting;

        public Visibility ExportControlVisibility => IsExportModeEnabled ? Visibility.Visible : Visibility.Collapsed;

        public DateTime ZoomStart
        {
            get { return Get<DateTime>(); }
            set
            {
                Set(value);
                Update();
            }
        }

        public DateTime ZoomEnd
        {
            get { return Get<DateTime>(); }
            set
            {
                Set(value);
                Update();
            }
        }

        /// <summary>
        /// The export interval starts left of the visible range but still reaches into it; for
        /// example, zoom 10:00 to 12:00 and export 09:30 to 10:30 show only this indicator.
        /// </summary>
        public Visibility LeftOutsideIndicatorVisibility =>
            IsExportModeEnabled && ExportStart < ZoomStart && ExportEnd >= ZoomStart ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RightOutsideIndicatorVisibility =>
            IsExportModeEnabled && ExportEnd > ZoomEnd && ExportStart <= ZoomEnd ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The whole interval lies outside the visible range, on either side, so neither partial
        /// indicator is shown.
        /// </summary>
        public Visibility BothMarkersOutsideVisibility =>
            IsExportModeEnabled && (ExportEnd < ZoomStart || ExportStart > ZoomEnd) ? Visibility.Visible : Visibility.Collapsed;

        public string SelectedCameraName => selectedExportItem == null ? string.Empty : selectedExportItem.CameraName;

        /// <summary>
        /// The first marker's place in the visible part of the timeline, 0 at its left edge and 1 at its right edge.
        /// </summary>
        public double FirstMarkerPosition
        {
            // The value falls below 0 or above 1 when the marker time lies outside the zoom range.
            get { return ToPosition(firstMarkerTime); }
            set
            {
                // The fraction becomes a time clamped to the shown day, not to the zoom range.
                firstMarkerTime = ToTime(value);
                Update();
            }
        }

        public double SecondMarkerPosition
        {
            get { return ToPosition(secondMarkerTime); }
            set
            {
                secondMarkerTime = ToTime(value);
                Update();
            }
        }

        public string ExportTimeText
        {
            get
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.ExportViewModel_ExportTimeText,
                    ExportStart.ToLocalTime().ToString("T", CultureInfo.CurrentCulture),
                    ExportEnd.ToLocalTime().ToString("T", CultureInfo.CurrentCulture),
                    (ExportEnd - ExportStart).ToString(@"hh\:mm\:ss", CultureInfo.CurrentCulture));
            }
        }

        /// <summary>
        /// The second marker may be dragged left of the first. ExportStart and ExportEnd then swap
        /// roles, so the exported interval always runs forward.
        /// </summary>
        public bool IsPositionSwitched => secondMarkerTime < firstMarkerTime;

        /// <summary>
        /// The interval the timeline shows (the searched day).
        /// </summary>
        public DateTimeInterval DateTimeInterval
        {
            get { return Get<DateTimeInterval>(); }
            set
            {
                Parameter.RequiresNotNull(value, nameof(value));
                Set(value);
                // The zoom is reset to the whole new day without going through the ZoomStart and
                // ZoomEnd setters, so Update runs once, at the end.
                Set(value.Start, nameof(ZoomStart));
                Set(value.End, nameof(ZoomEnd));
                // The markers keep their times across a change of day only if both still fall
                // inside it; otherwise both are reset.
                if (!value.Contains(firstMarkerTime) || !value.Contains(secondMarkerTime))
                {
                    PlaceMarkers();
                }

                Update();
            }
        }

        public TimeSpan MarkerWidth
        {
            get { return Get<TimeSpan>(); }
            set { Set(value); }
        }

        public double FirstMarkerPixelPosition
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                Update();
            }
        }

        public double SecondMarkerPixelPosition
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                Update();
            }
        }

        /// <summary>
        /// The distance between the markers in pixels, whichever of them is on the left.
        /// </summary>
        public double ExportAreaWidth => Math.Abs(SecondMarkerPixelPosition - FirstMarkerPixelPosition);

        public bool IsSmallExportArea => ExportAreaWidth < SmallExportAreaWidth;

        public string SaveRecordingsButtonToolTipText =>
            IsExportModeEnabled ? Resources.ExportViewModel_Export : Resources.SaveRecordingsButtonToolTipText;

        public string SaveInformationMessage
        {
            get
            {
                // The message depends on how many items are ticked: none, one, or more than one.
                var exportingCount = exportItems.Count(item => item.IsExporting);
                if (exportingCount == 0)
                {
                    return Resources.ExportViewModel_NoCameraSelectedForExport;
                }

                return exportingCount > 1 ? Resources.ExportViewModel_SaveRecordingsFromSeveralCameras : Resources.ExportViewModel_SaveInformation;
            }
        }

        public double TimelineWidthInPixels
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                Update();
            }
        }

        public double RightMarkerPixelPosition => Math.Max(FirstMarkerPixelPosition, SecondMarkerPixelPosition);

        public double LeftMarkerPixelPosition => Math.Min(FirstMarkerPixelPosition, SecondMarkerPixelPosition);

        public string SaveRecordingsContextMenuButtonText =>
            IsExportModeEnabled ? Resources.ExportViewModel_Export : Resources.SaveRecordingsButtonToolTipText;

        public string ExportInputGestureText =>
            IsExportModeEnabled ? Resources.ExportViewModel_DisableExportInputGesture : Resources.ExportViewModel_EnableExportInputGesture;

        private DateTime ExportStart => IsPositionSwitched ? secondMarkerTime : firstMarkerTime;

        private DateTime ExportEnd => IsPositionSwitched ? firstMarkerTime : secondMarkerTime;

        public void AddExportItem(IExportItem itemViewModel)
        {
            Parameter.RequiresNotNull(itemViewModel, nameof(itemViewModel));
            // Adding an item twice does nothing, so its handler is never subscribed twice.
            if (exportItems.Contains(itemViewModel))
            {
                return;
            }

            exportItems.Add(itemViewModel);
            itemViewModel.ExportStateChanged += ExportItemStateChanged;
            Update();
        }

        public void RemoveExportItem(IExportItem itemViewModel)
        {
            // A null item or one not in the list is ignored.
            if (itemViewModel == null || !exportItems.Remove(itemViewModel))
            {
                return;
            }

            itemViewModel.ExportStateChanged -= ExportItemStateChanged;
            // The selection is dropped with its item, so that item is not ticked again on the next
            // entry into export mode.
            if (selectedExportItem == itemViewModel)
            {
                selectedExportItem = null;
            }

            // Removing the last item leaves export mode.
            if (!CanEnterExportMode)
            {
                IsExportModeEnabled = false;
            }

            Update();
        }

        public void SelectedExportItemChanged(IExportItem itemViewModel)
        {
            // The selection may be null and need not be among the registered items.
            selectedExportItem = itemViewModel;
            Update();
        }

        private void ExportItemStateChanged(object sender, EventArgs e)
        {
            Update();
        }

        private void Save()
        {
            if (IsExportModeEnabled)
            {
                ExportCommand.Execute(null);
            }
            else
            {
                IsExportModeEnabled = true;
            }
        }

        private bool CanExport()
        {
            // Export mode must be on, no export may be running and the interval must be longer
            // than zero, so equal marker times disable export. Then at least one ticked item with
            // a camera needs something the clip service allows to export in that interval.
            if (!IsExportModeEnabled || isExporting || ExportEnd <= ExportStart)
            {
                return false;
            }

            var interval = new DateTimeInterval(ExportStart, ExportEnd);
            return exportItems.Where(item => item.IsExporting && item.Camera != null)
                              .Any(item => recordingClipService.CanExport(item.Camera.Id, interval));
        }

        private async Task ExportAsync()
        {
            // The interval check is repeated here, apart from CanExport.
            if (ExportEnd <= ExportStart)
            {
                return;
            }

            var interval = new DateTimeInterval(ExportStart, ExportEnd);
            // Keyed by Camera: if two ticked items share the same key, the later item's clips
            // replace the earlier ones.
            var recordingsToExport = new Dictionary<Camera, IList<RecordingClip>>();
            foreach (var item in exportItems.Where(item => item.IsExporting && item.Camera != null))
            {
                var clips = recordingClipService.GetExportClipsWithinInterval(item.Camera.Id, interval).ToList();
                // Cameras with no clips in the interval are left out. If every camera is left out,
                // the user sees the no-camera message and nothing is written.
                if (clips.Count > 0)
                {
                    recordingsToExport[item.Camera] = clips;
                }
            }

            if (recordingsToExport.Count == 0)
            {
                viewService.ShowMessageBox(this, Resources.ExportViewModel_NoCameraSelectedForExport, Resources.ExportViewModel_Export_Title);
                return;
            }

            string digitalSignature = null;
            if (showDigitalSignatureOptions.Value)
            {
                var digitalSignatureDialog = digitalSignatureDialogProvider();
                // A dialog that is cancelled or closed ends the export before any folder or file
                // work.
                if (viewService.ShowDialog<DigitalSignatureDialog>(this, digitalSignatureDialog) != true)
                {
                    Log.Info("ControlEvent - Export canceled in the digital signature dialog");
                    return;
                }

                // A confirmed dialog yields the password only when signing with a password was
                // chosen; otherwise null is passed on.
                digitalSignature = digitalSignatureDialog.IsSignWithPasswordSelected ? digitalSignatureDialog.Password : null;
            }

            // The folder setting is read at each export, so a change applies to the next export.
            var targetDirectory = recordingsDirectorySetting.Value;
            fileSystemOperations.CreateDirectoryIfNotExists(targetDirectory);

            Log.Info("ControlEvent - Export of {0} camera(s) from {1:o} to {2:o} into {3}", recordingsToExport.Count, interval.Start, interval.End, targetDirectory);
            // The flag is set before the await and cleared in finally, so a failing export still
            // frees the commands; the Update calls around it disable and re-enable them.
            isExporting = true;
            Update();
            try
            {
                var result = await recordingExportService.ExportRecordingsToAsfAsync(recordingsToExport, targetDirectory, digitalSignature);
                ShowResult(result);
            }
            finally
            {
                isExporting = false;
                Update();
            }
        }

        private void ShowResult(ExportResult result)
        {
            // Only full success leaves export mode. The other listed results show a message and
            // keep the markers for another try, and a result not listed does nothing.
            switch (result)
            {
                case ExportResult.AllExportsSuccessful:
                    IsExportModeEnabled = false;
                    break;
                case ExportResult.OneOrMoreFailed:
                    viewService.ShowMessageBox(this, Resources.ExportViewModel_Export_SomeFailed, Resources.ExportViewModel_Export_Title);
                    break;
                case ExportResult.AllExportsFailed:
                    viewService.ShowMessageBox(this, Resources.ExportViewModel_Export_Failed, Resources.ExportViewModel_Export_Title);
                    break;
                case ExportResult.MediaRuntimeException:
                    viewService.ShowMessageBox(this, Resources.ExportViewModel_Export_MediaRuntimeException, Resources.ExportViewModel_Export_Title);
                    break;
            }
        }

        private void PlaceMarkers()
        {
            firstMarkerTime = ToTime(InitialFirstMarkerPosition);
            secondMarkerTime = ToTime(InitialSecondMarkerPosition);
        }

        private void MoveFirstMarker(int pixels)
        {
            // One step adds PixelTicks and clamps to the shown day; a 24-hour zoom over 1440
            // pixels moves the marker by 60 seconds. Without a known width, a step is one second.
            firstMarkerTime = Clamp(firstMarkerTime + TimeSpan.FromTicks(PixelTicks * pixels));
            Update();
        }

        private void MoveSecondMarker(int pixels)
        {
            secondMarkerTime = Clamp(secondMarkerTime + TimeSpan.FromTicks(PixelTicks * pixels));
            Update();
        }

        // The time one pixel of the timeline stands for.
        private long PixelTicks => TimelineWidthInPixels > 0 ? (long)((ZoomEnd - ZoomStart).Ticks / TimelineWidthInPixels) : TimeSpan.TicksPerSecond;

        private double ToPosition(DateTime time)
        {
            var zoomTicks = (ZoomEnd - ZoomStart).Ticks;
            // An empty or reversed zoom gives 0 instead of dividing by zero or a negative span.
            return zoomTicks > 0 ? (time - ZoomStart).Ticks / (double)zoomTicks : 0d;
        }

        private DateTime ToTime(double position)
        {
            // For a zoom of 00:00 to 24:00, position 0.4 gives 09:36, which is then clamped to the
            // shown day.
            return Clamp(ZoomStart + TimeSpan.FromTicks((long)((ZoomEnd - ZoomStart).Ticks * position)));
        }

        private DateTime Clamp(DateTime time)
        {
            // With no day set, the time is returned unclamped.
            var interval = DateTimeInterval;
            if (interval == null)
            {
                return time;
            }

            return time < interval.Start ? interval.Start : time > interval.End ? interval.End : time;
        }

        private void Update()
        {
            // Every property is raised rather than only the changed ones, because most are derived
            // from the marker times, the zoom and the items.
            NotifyAllPropertiesChanged();
            ExportCommand.RaiseCanExecuteChanged();
            ((RelayCommand)SaveCommand).RaiseCanExecuteChanged();
        }
    }
}
