/*
 * Holds the state of a recordings timeline: one item per camera, the date interval shown, the
 * playback marker offset, the zoom level, the selected item and a combined brush of all camera
 * timelines. Events come in from the timeline service (clock ticks), the playback service
 * (selected camera, search status), the recording service (search start) and the timeline image
 * service (per-camera brushes). Marker drags go back to the timeline service, and selection
 * changes go to the playback and export view models. Changes to the camera list run on the UI
 * thread through the dispatcher. A new search sets the interval and clears all brushes, and
 * TimelineChanged then accepts only brushes computed for that same interval.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;

using CameraCompanion.Cameras;
using CameraCompanion.Common;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Export;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Timeline.Private.GoToTime;
using CameraCompanion.Recordings.ToolBar;

namespace CameraCompanion.Recordings.Timeline.Private
{
    [SingleInstance]
    internal class TimelineControlViewModel : ViewModelBase, ITimelineControlViewModel
    {
        #region Constants

        /// <summary>
        /// Pixel spacing that sets the export marker width: the width in days is min(15 /
        /// TimelineImageWidth, 1), so a 1500 px timeline gives 0.01 day (14.4 minutes).
        /// </summary>
        private const double ExportMarkerSpacing = 15d;

        /// <summary>
        /// Upper bound for ZoomLevel; doubling from 1 reaches it after eight zoom-in steps.
        /// </summary>
        private const double MaxZoom = 256d;

        /// <summary>
        /// Lower bound for ZoomLevel, and also the one-day cap on the export marker width.
        /// </summary>
        private const double NoZoom = 1d;

        #endregion

        #region Fields

        private readonly IDispatcherService   dispatcherService;
        private readonly ITimelineImageService timelineImageService;
        private readonly IExportViewModel exportViewModel;
        private readonly IGoToTimeDialogViewModel gotoTimeDialogViewModel;
        private readonly IDatePickerControlViewModel datePickerControlViewModel;
        private readonly IViewService          viewService;
        private readonly IPlaybackService      playbackService;
        /// <summary>
        /// Factory for timeline items, called with the camera, a null brush and a flag that is the
        /// negation of IsTimelineAggregated when the items are added.
        /// </summary>
        private readonly Func<Camera, Brush, bool, ITimelineControlItemViewModel> timelineControlItemProvider;
        /// <summary>
        /// Backing list for the displayed items; SearchStarted and TimelineChanged lock on it,
        /// while add, remove and reorder run through the UI dispatcher.
        /// </summary>
        private readonly ObservableCollection<ITimelineControlItemViewModel> timelineItems;
        private readonly ITimelineService timelineService;

        #endregion

        #region Constructor

        public TimelineControlViewModel(IExportViewModel exportViewModel, IGoToTimeDialogViewModel gotoTimeDialogViewModel, IDatePickerControlViewModel datePickerControlViewModel, ITimelineImageService timelineImageService, ITimelineService timelineService, IDispatcherService dispatcherService, IViewService viewService, IRecordingService recordingService, IPlaybackService playbackService, Func<Camera, Brush, bool, ITimelineControlItemViewModel> timelineControlItemProvider)
        {
            this.exportViewModel = exportViewModel;
            this.gotoTimeDialogViewModel = gotoTimeDialogViewModel;
            this.datePickerControlViewModel = datePickerControlViewModel;
            this.timelineService = timelineService;
            this.dispatcherService = dispatcherService;
            this.timelineImageService = timelineImageService;
            this.viewService = viewService;
            this.playbackService = playbackService;
            this.timelineControlItemProvider = timelineControlItemProvider;

            // The handlers subscribed below are the only way ticks, selection, search progress and
            // timeline images reach this view model.
            timelineService.Tick += RecordingTicked;
            playbackService.SelectedCameraChanged += SelectedCameraChanged;
            playbackService.SearchStatusUpdated += SearchStatusUpdated;
            recordingService.SearchStarted += SearchStarted;
            timelineImageService.CameraTimelineChanged += TimelineChanged;

            // Reads the property backed by the field assigned above, so it must stay after that
            // assignment.
            DatePickerControlViewModel.DateChanged += DateChanged;

            ZoomCommand = new RelayCommand(CalcZoomStep);
            GoToTimeCommand = new RelayCommand(OpenGoToTimeDialog);
            this.timelineItems = new ObservableCollection<ITimelineControlItemViewModel>();
            // Starts with the span from yesterday midnight to today midnight; the private setter
            // also pushes it to the export view model and derives Position from
            // timelineService.Position, so timelineService must already be assigned.
            this.DateTimeInterval = new DateTimeInterval(start: DateTime.Now.Date.AddDays(-1), end: DateTime.Now.Date);

            StepLeftCommand = new RelayCommand(playbackService.JumpBackward);
            StepRightCommand = new RelayCommand(playbackService.JumpForward);
            NextItemCommand = new RelayCommand(SelectNext);
            PreviousItemCommand = new RelayCommand(SelectPrevious);

            // The setter runs the visibility update over the still empty list and raises change
            // notifications.
            IsTimelineAggregated = false;
            ZoomLevel = NoZoom;
        }

        #endregion

        #region Properties

        public IExportViewModel ExportViewModel => exportViewModel;

        public IDatePickerControlViewModel DatePickerControlViewModel => datePickerControlViewModel;

        public ICommand NextItemCommand { get; }

        public ICommand PreviousItemCommand { get; }

        public ICommand ZoomCommand { get; }

        public ICommand GoToTimeCommand { get; }

        public ICommand StepLeftCommand { get; }

        public ICommand StepRightCommand { get; }

        public bool CanZoomIn => ZoomLevel < MaxZoom;

        /// <summary>
        /// Collapsing or expanding the timeline only makes sense with more than one camera.
        /// </summary>
        public bool CanExpand => timelineItems.Count > 1;

        public string ExpanderToolTip => IsTimelineAggregated ? Resources.TimelineExpander_Expand : Resources.TimelineExpander_Collapse;

        public bool CanZoomOut => ZoomLevel > NoZoom;

        public double TimelineImageWidth
        {
            get { return Get<double>();  }
            set
            {
                // The width is reported and the export marker is resized only when the width
                // actually changes.
                if (TimelineImageWidth != value)
                {
                    Set(value);
                    timelineImageService.ReportNewTimelineWidth(value);
                    // Example: width 10 gives 15 / 10 = 1.5, capped to one day by Math.Min.
                    ExportViewModel.MarkerWidth = TimeSpan.FromDays(Math.Min(ExportMarkerSpacing / value, NoZoom));
                }
            }
        }

        public bool IsTimelineAggregated
        {
            get { return Get<bool>(); }
            set
            {
                // No equality check here: every assignment updates visibility and selection and
                // refreshes all bindings.
                Set(value);
                UpdateItemVisibilitySelection();
                NotifyAllPropertiesChanged();
            }
        }

        public Brush AggregatedTimelineBrush
        {
            get { return Get<Brush>(); }
            private set { Set(value); }
        }

        public ObservableCollection<ITimelineControlItemViewModel> DisplayedTimelineItems => timelineItems;

        public IEnumerable<Camera> Cameras => timelineItems.Select(item => item.Camera);

        public DateTimeInterval DateTimeInterval
        {
            get { return Get<DateTimeInterval>(); }
            private set
            {
                // The export view model gets the interval only when it changes, but the marker is
                // recomputed on every assignment.
                if (value != DateTimeInterval)
                {
                    Set(value);
                    exportViewModel.DateTimeInterval = value;
                }

                UpdateMarkerPosition(timelineService.Position);
            }
        }

        /// <summary>
        /// Offset of the marker from DateTimeInterval.Start, clamped to [0, Duration]; for a
        /// one-day interval, 25 hours becomes 24 hours and -1 second becomes zero.
        /// </summary>
        public TimeSpan Position
        {
            get { return Get<TimeSpan>(); }
            set
            {
                if (value < TimeSpan.Zero)
                {
                    Set(TimeSpan.Zero);
                }
                else if (value > DateTimeInterval.Duration)
                {
                    Set(DateTimeInterval.Duration);
                }
                else
                {
                    Set(value);
                }

                // Only a user drag writes back to the timeline service; offsets set from clock
                // ticks arrive while the mouse is up and are not echoed back.
                if (IsMouseDown)
                {
                    if (!IsTimelineAggregated)
                    {
                        // During a drag in expanded mode, the selection follows whichever item has
                        // set its IsSelected flag.
                        SelectedTimelineItemViewModel =
                            timelineItems.FirstOrDefault(timelineControlItemViewModel => timelineControlItemViewModel.IsSelected);
                    }

                    // Uses the clamped Position, so the clock never moves outside the shown
                    // interval.
                    timelineService.Position = DateTimeInterval.Start + Position;
                }
            }
        }

        public DateTime SearchTime
        {
            get { return Get<DateTime>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Maps SearchTime onto the timeline image in pixels, clamped to [0, width]; example:
        /// interval 00:00 to 24:00, search time 06:00 and width 800 give 0.25 × 800 = 200.
        /// </summary>
        public double RecordingEndPixelPosition
        {
            get
            {
                TimeSpan position = SearchTime - DateTimeInterval.Start;
                double pixelPosition = (double)position.Ticks / (double)DateTimeInterval.Duration.Ticks * TimelineImageWidth;

                if (pixelPosition >= TimelineImageWidth)
                {
                    return TimelineImageWidth;
                }
                else if (pixelPosition < 0d)
                {
                    return 0d;
                }

                return pixelPosition;
            }
        }

        public bool IsMouseDown
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                // Previewing is on exactly while the mouse is down, and UpdateMarkerPosition
                // ignores ticks during that time so the clock does not pull the marker away from
                // the drag.
                timelineService.IsPreviewing = value;
            }
        }

        public bool IsAnyCameraSearching => timelineItems.Any(c => c.IsSearching);

        public double ZoomLevel
        {
            get { return Get<double>(); }
            // Values are clamped to [1, 256], so 512 becomes 256 and 0.5 becomes 1.
            set
            {
                if (value > MaxZoom)
                {
                    Set(MaxZoom);
                }
                else if (value < NoZoom)
                {
                    Set(NoZoom);
                }
                else
                {
                    Set(value);
                }

                NotifyAllPropertiesChanged();
            }
        }

        public ITimelineControlItemViewModel SelectedTimelineItemViewModel
        {
            get { return Get<ITimelineControlItemViewModel>(); }
            set
            {
                // Acts only on a real change; null is allowed and forwards a null camera to
                // playback.
                if (value != SelectedTimelineItemViewModel)
                {
                    Set(value);
                    Camera selectedCamera = null;

                    if (value != null)
                    {
                        selectedCamera = value.Camera;
                    }

                    Log.Info($"Selected camera: {selectedCamera}");
                    // Playback receives the absolute time: interval start plus marker offset.
                    playbackService.SetSelectedCamera(selectedCamera, DateTimeInterval.Start + Position);
                    exportViewModel.SelectedExportItemChanged(SelectedTimelineItemViewModel);
                    // Refreshes IsSelected and IsVisible on every item so that collapsed mode
                    // shows the new selection.
                    UpdateItemVisibilitySelection();
                    NotifyAllPropertiesChanged();
                }
            }
        }

        #endregion

        #region Public methods

        public override async Task OnLoadedAsync()
        {
            // Every item is marked as searching; SearchStatusUpdated clears the flag per camera
            // once its status is Completed.
            foreach (ITimelineControlItemViewModel item in timelineItems)
            {
                item.IsSearching = true;
            }

            await datePickerControlViewModel.RefreshAsync();
        }

        public void AddCameras(IEnumerable<Camera> camerasToAdd)
        {
            Parameter.RequiresNotNull(camerasToAdd, nameof(camerasToAdd));

            // Runs later on the UI thread, so camerasToAdd is enumerated only then.
            dispatcherService.BeginDispatchOnUIThread(
                () =>
                {
                    bool aggregationEnabled = !IsTimelineAggregated;

                    foreach (Camera camera in camerasToAdd)
                    {
                        // Copies the loop variable for the predicate below.
                        Camera localCamera = camera;

                        // Cameras whose id is already present are skipped, so a duplicate id
                        // within the same input is added only once.
                        if (!timelineItems.Contains(item => item.CameraId == localCamera.Id))
                        {
                            ITimelineControlItemViewModel item = timelineControlItemProvider.Invoke(camera, null, aggregationEnabled);
                            timelineItems.Add(item);
                            exportViewModel.AddExportItem(item);
                        }
                    }

                    // Adopts the playback service's selected camera when nothing is selected yet,
                    // as long as that camera is now in the list.
                    if (SelectedTimelineItemViewModel == null && playbackService.SelectedCamera != null)
                    {
                        SelectedTimelineItemViewModel = timelineItems.FirstOrDefault(item => item.CameraId == playbackService.SelectedCamera.Id);
                    }
                });
        }

        public void RemoveCameras(IEnumerable<Camera> camerasToRemove)
        {
            Parameter.RequiresNotNull(camerasToRemove, nameof(camerasToRemove));

            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Ids that have no item are ignored.
                foreach (Camera camera in camerasToRemove)
                {
                    ITimelineControlItemViewModel camToRemove = timelineItems.FirstOrDefault(c => c.CameraId == camera.Id);

                    if (camToRemove != null)
                    {
                        timelineItems.Remove(camToRemove);
                        exportViewModel.RemoveExportItem(camToRemove);
                    }
                }

                // With one camera or none left, collapsing cannot stay on.
                if (!CanExpand)
                {
                    IsTimelineAggregated = false;
                }

                NotifyAllPropertiesChanged();
            });
        }

        public void UpdateCameras(IEnumerable<Camera> camerasToUpdate)
        {
            Parameter.RequiresNotNull(camerasToUpdate, nameof(camerasToUpdate));

            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Only replaces the Camera on existing items, matched by id; cameras that are not
                // known are not added.
                foreach (Camera camera in camerasToUpdate)
                {
                    ITimelineControlItemViewModel camToUpdate = timelineItems.FirstOrDefault(c => c.CameraId == camera.Id);

                    if (camToUpdate != null)
                    {
                        camToUpdate.Camera = camera;
                    }
                }
            });
        }

        public void ReorderCameras(IEnumerable<Camera> reorderedCameras)
        {
            Parameter.RequiresNotNull(reorderedCameras, nameof(reorderedCameras));

            dispatcherService.BeginDispatchOnUIThread(
                () =>
                {
                    // A count mismatch is logged and the whole reorder is dropped.
                    if (reorderedCameras.Count() != timelineItems.Count)
                    {
                        Log.Info($"Reordered cameras and cameras in viewmodel have different count. Reordered cameras: {reorderedCameras.Count()}, viewmodel cameras {timelineItems.Count}");

                        return;
                    }

                    // Moves the item for each target position into place; example: [A,B,C] with
                    // target [C,A,B] moves C to index 0, giving [C,A,B], and later positions
                    // already match.
                    for (int i = 0; i < reorderedCameras.Count(); ++i)
                    {
                        CameraId id = reorderedCameras.ElementAt(i).Id;
                        if (timelineItems[i].CameraId != id)
                        {
                            ITimelineControlItemViewModel camera = timelineItems.FirstOrDefault(c => c.CameraId == id);
                            if (camera != null)
                            {
                                timelineItems.Remove(camera);
                                timelineItems.Insert(i, camera);
                            }
                        }
                    }
                });
        }

        #endregion

        #region Private methods

        private void UpdateItemVisibilitySelection()
        {
            // Falls back to the first item, so in a non-empty list some item is always flagged
            // selected even when SelectedTimelineItemViewModel is null.
            ITimelineControlItemViewModel selected = SelectedTimelineItemViewModel ?? timelineItems.FirstOrDefault();
            // When collapsed, only the selected item is visible; when expanded, every item is
            // visible.
            ITimelineControlItemViewModel visible = IsTimelineAggregated ? selected : null;

            foreach (ITimelineControlItemViewModel item in timelineItems)
            {
                item.IsSelected = (item == selected);
                item.IsVisible = visible == null || item == visible;
            }
        }

        /// <summary>
        /// Turns an absolute clock time into an offset from interval start; skipped during a drag
        /// so user input wins.
        /// </summary>
        private void UpdateMarkerPosition(DateTime newClockPosition)
        {
            if (!IsMouseDown)
            {
                Position = newClockPosition - DateTimeInterval.Start;
            }
        }

        private void RecordingTicked(object sender, TickEventArgs e)
        {            
            UpdateMarkerPosition(e.Position);
        }

        private void SearchStarted(object sender, SearchStartedEventArgs e)
        {
            Log.Info("Clearing timeline data for new recording search.");

            // The lock is shared with TimelineChanged, so a brush cannot be stored between the
            // interval change and the clearing below.
            lock (timelineItems)
            {
                SearchTime = e.SearchTime;
                // Setting the interval also moves the marker to the current clock position.
                DateTimeInterval = e.SearchInterval;

                foreach (ITimelineControlItemViewModel item in timelineItems)
                {
                    item.TimelineBrush = null;
                }

                // With every brush cleared, this only sets AggregatedTimelineBrush to null.
                CombineTimelines();
            }
        }

        /// <summary>
        /// Overlays all per-camera brushes into one brush for the collapsed view, or sets it to
        /// null when no camera has a brush yet.
        /// </summary>
        private void CombineTimelines()
        {
            if (timelineItems.All(item => item.TimelineBrush == null))
            {
                AggregatedTimelineBrush = null;
                return;
            }

            // Every non-null brush must be a VisualBrush, or the cast throws; the list is captured
            // here, so later item changes do not affect this drawing.
            List<VisualBrush> timelineBrushes = timelineItems.Select(item => (VisualBrush)item.TimelineBrush).Where(brush => brush != null).ToList();

            dispatcherService.BeginDispatchOnUIThread(
                () =>
                {
                    DrawingVisual drawingVisual = new DrawingVisual();

                    using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                    {
                        foreach (VisualBrush brush in timelineBrushes)
                        {
                            // Each brush is drawn at the origin at its own viewbox size, so the
                            // timelines overlay one another.
                            drawingContext.DrawRectangle(brush, null, new Rect(0d, 0d, brush.Viewbox.Width, brush.Viewbox.Height));
                        }
                    }

                    VisualBrush visualBrush = new VisualBrush(drawingVisual);
                    visualBrush.Stretch = Stretch.None;
                    // The combined viewbox takes the first brush's size, truncated to whole units.
                    visualBrush.Viewbox = new Rect(x: 0, y: 0, width: (int)timelineBrushes[0].Viewbox.Width, height: (int)timelineBrushes[0].Viewbox.Height);
                    visualBrush.ViewboxUnits = BrushMappingMode.Absolute;

                    AggregatedTimelineBrush = visualBrush;
                    NotifyAllPropertiesChanged();
                });
        }

        private void TimelineChanged(object sender, CameraTimelineChangedEventArgs e)
        {
            lock (timelineItems)
            {
                ITimelineControlItemViewModel matchingItem = timelineItems.FirstOrDefault(c => c.CameraId == e.CameraId);

                if (matchingItem == null)
                {
                    return;
                }

                // A brush computed for another interval, for example from an earlier search, is
                // dropped, but the combined brush is still rebuilt.
                if (DateTimeInterval == e.SearchInterval)
                {
                    matchingItem.TimelineBrush = e.TimelineBrush;
                }

                CombineTimelines();
            }
        }

        private void SelectedCameraChanged(object sender, EventArgs e)
        {
            // Mirrors the playback selection; a camera with no item also gives null through
            // FirstOrDefault.
            if (playbackService.SelectedCamera == null)
            {
                SelectedTimelineItemViewModel = null;
                return;
            }

            SelectedTimelineItemViewModel = timelineItems.FirstOrDefault(camera => camera.Camera.Id == playbackService.SelectedCamera.Id);
        }

        private void SearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            ITimelineControlItemViewModel item = timelineItems.FirstOrDefault(c => c.CameraId == e.CameraId);
            if (item != null)
            {
                // Any status other than Completed counts as still searching.
                item.IsSearching = e.SearchStatus != SearchStatus.Completed;
                item.SearchResult = e.SchedulerResult;
                NotifyAllPropertiesChanged();
            }
        }

        private void DateChanged(object sender, EventArgs e)
        {
            // A new date resets the zoom to the full interval and leaves export mode.
            ZoomLevel = NoZoom;
            exportViewModel.IsExportModeEnabled = false;
        }

        private void OpenGoToTimeDialog()
        {
            viewService.ShowDialog<GoToTimeDialog>(this, gotoTimeDialogViewModel);
        }

        private void CalcZoomStep(object zoomAction)
        {
            // The command parameter must be a ZoomAction; any value other than ZoomIn halves the
            // zoom. Example: 4 becomes 8 or 2, and at 256 a zoom-in stays at 256 through the
            // setter's clamp.
            if ((ZoomAction)zoomAction == ZoomAction.ZoomIn)
            {
                ZoomLevel *= 2.0;
            }
            else
            {
                ZoomLevel /= 2.0;
            }

            NotifyAllPropertiesChanged();
        }

        private void SelectNext()
        {
            // Does nothing while nothing is selected; from the last item it wraps to the first, so
            // with three items index 2 goes to index 0.
            if (SelectedTimelineItemViewModel != null)
            {
                if (SelectedTimelineItemViewModel == timelineItems.Last())
                {
                    SelectedTimelineItemViewModel = timelineItems.First();
                }
                else
                {
                    int i = timelineItems.IndexOf(SelectedTimelineItemViewModel);
                    SelectedTimelineItemViewModel = timelineItems[++i];
                }
            }
        }

        private void SelectPrevious()
        {
            // Mirror of SelectNext: from the first item it wraps to the last.
            if (SelectedTimelineItemViewModel != null)
            {
                if (SelectedTimelineItemViewModel == timelineItems.First())
                {
                    SelectedTimelineItemViewModel = timelineItems.Last();
                }
                else
                {
                    int i = timelineItems.IndexOf(SelectedTimelineItemViewModel);
                    SelectedTimelineItemViewModel = timelineItems[--i];
                }
            }
        }

        #endregion
    }
}
