/*
 * Drives a recording timeline with one item per camera, a playback marker, zoom, camera selection
 * and a combined "aggregated" brush that overlays every camera's timeline image. Playback,
 * recording, timeline and image services push changes in through events: ticks move the marker, a
 * search start resets the interval and clears the images, and arriving images are filtered by
 * interval and recombined. While the mouse is down the flow reverses, and the dragged Position is
 * written back to the timeline service as an absolute time. Camera list changes are queued to the
 * UI thread, and `timelineItems` is locked while search data is reset or merged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telvonex.Core;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Extensions;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Components.Recordings.ToolBar;
using CameraCompanion.Properties;
using Services.Components.Cameras;
using Services.Components.Playback;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings.Timeline
{
    [SingleInstance]
    public class TimelineControlViewModel : ViewModelBase, ITimelineControlViewModel
    {
        /// <summary>
        /// Used by the TimelineImageWidth setter as min(15 / width, 1) days; for a width of 1500
        /// that gives 0.01 days, about 14.4 minutes.
        /// </summary>
        private const double ExportMarkerSpacing = 15.0;
        /// <summary>
        /// Zoom is kept between NoZoom and MaxZoom, and CalcZoomStep doubles or halves it, so 1
        /// reaches 256 in eight zoom-in steps.
        /// </summary>
        private const double MaxZoom = 256;
        private const double NoZoom = 1;

        private readonly IDispatcherService dispatcherService;
        private readonly ITimelineImageService timelineImageService;
        private readonly IExportViewModel exportViewModel;
        private readonly IGoToTimeDialogViewModel gotoTimeDialogViewModel;
        private readonly IDatePickerControlViewModel datePickerControlViewModel;
        private readonly IViewService viewService;
        private readonly IPlaybackService playbackService;
        /// <summary>
        /// Factory that builds an item for a camera and an initial brush; AddCameras always passes
        /// a null brush, so new items start with no timeline image.
        /// </summary>
        private readonly Func<Camera, Brush, ITimelineControlItemViewModel> timelineControlItemProvider;
        private readonly ObservableCollection<ITimelineControlItemViewModel> timelineItems;
        private readonly ITimelineService timelineService;

        public TimelineControlViewModel(IExportViewModel exportViewModel,
                                        IGoToTimeDialogViewModel gotoTimeDialogViewModel,
                                        IDatePickerControlViewModel datePickerControlViewModel,
                                        ITimelineImageService timelineImageService,
                                        ITimelineService timelineService,
                                        IDispatcherService dispatcherService,
                                        IViewService viewService,
                                        IRecordingService recordingService,
                                        IPlaybackService playbackService,
                                        Func<Camera, Brush, ITimelineControlItemViewModel> timelineControlItemProvider)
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

            // Handlers are attached before any state is set, so an event raised early can reach a
            // partly built object; DatePickerControlViewModel works here only because its field
            // was assigned above.
            timelineService.Tick += RecordingTicked;
            playbackService.SelectedCameraChanged += SelectedCameraChanged;
            playbackService.SearchStatusUpdated += SearchStatusUpdated;
            recordingService.SearchStarted += SearchStarted;
            timelineImageService.CameraTimelineChanged += TimelineChanged;
            DatePickerControlViewModel.DateChanged += DateChanged;

            // The command parameter must be a ZoomAction, since CalcZoomStep casts it directly.
            ZoomCommand = new RelayCommand(CalcZoomStep, null);
            GoToTimeCommand = new RelayCommand(OpenGoToTimeDialog);
            timelineItems = new ObservableCollection<ITimelineControlItemViewModel>();
            // Defaults to the day before today, midnight to midnight; the setter also copies it to
            // the export view model and reads timelineService.Position, so both fields must
            // already be assigned.
            DateTimeInterval = new DateTimeInterval(DateTime.Now.Date.AddDays(-1), DateTime.Now.Date);
            StepLeftCommand = new RelayCommand(playbackService.JumpBackward);
            StepRightCommand = new RelayCommand(playbackService.JumpForward);
            NextItemCommand = new RelayCommand(SelectNext);
            PreviousItemCommand = new RelayCommand(SelectPrevious);
            // The setter runs UpdateItemVisibilitySelection, which needs `timelineItems` to exist;
            // with no items it changes nothing.
            IsTimelineAggregated = false;

            ZoomLevel = NoZoom;
        }

        public IExportViewModel ExportViewModel => exportViewModel;

        public IDatePickerControlViewModel DatePickerControlViewModel => datePickerControlViewModel;

        public ICommand NextItemCommand { get; private set; }
        public ICommand PreviousItemCommand { get; private set; }
        public ICommand ZoomCommand { get; private set; }

        public bool CanZoomIn => ZoomLevel < MaxZoom;

        /// <summary>
        /// With fewer than two cameras there is nothing to expand, and IsTimelineAggregated then
        /// reports true.
        /// </summary>
        public bool CanExpand => timelineItems.Count > 1;

        public string ExpanderToolTip => IsTimelineAggregated
                                             ? Resources.TimelineExpander_Expand
                                             : Resources.TimelineExpander_Collapse;

        public ICommand StepLeftCommand { get; private set; }
        public ICommand StepRightCommand { get; private set; }

        public ICommand GoToTimeCommand { get; private set; }

        public bool CanZoomOut => ZoomLevel > NoZoom;

        public double TimelineImageWidth
        {
            get { return Get<double>(nameof(TimelineImageWidth)); }

            set
            {
                // Only a real change is forwarded, so the image service is not told about repeated
                // layout passes that report the same width.
                if (TimelineImageWidth != value)
                {
                    Set(value, nameof(TimelineImageWidth));
                    timelineImageService.ReportNewTimelineWidth(value);
                    ExportViewModel.MarkerWidth = TimeSpan.FromDays(Math.Min(ExportMarkerSpacing/value, 1));
                }
            }
        }

        public bool IsTimelineAggregated
        {
            get
            {
                // The stored value is ignored while there are zero or one items, so the view shows
                // the single-row layout whatever was last set.
                if (!CanExpand)
                {
                    return true;
                }

                return Get<bool>(nameof(IsTimelineAggregated));
            }
            set
            {
                Set(value, nameof(IsTimelineAggregated));

                // Visibility and selection flags of the items are recomputed first, so that the
                // full property refresh sees consistent item state.
                UpdateItemVisibilitySelection();
                NotifyAllPropertiesChanged();
            }
        }

        public Brush AggregatedTimelineBrush
        {
            get { return Get<Brush>(nameof(AggregatedTimelineBrush)); }
            private set { Set(value, nameof(AggregatedTimelineBrush)); }
        }

        public ObservableCollection<ITimelineControlItemViewModel> DisplayedTimelineItems => timelineItems;

        public DateTimeInterval DateTimeInterval
        {
            get { return Get<DateTimeInterval>(nameof(DateTimeInterval)); }
            private set
            {
                // The export view model is only updated on a real change, but the marker is always
                // re-derived because Position is relative to the interval's Start.
                if (value != DateTimeInterval)
                {
                    Set(value, nameof(DateTimeInterval));
                    exportViewModel.DateTimeInterval = value;
                }

                UpdateMarkerPosition(timelineService.Position);
            }
        }

        public TimeSpan Position
        {
            get { return Get<TimeSpan>(nameof(Position)); }
            set
            {
                // Clamped to the interval; for example, with a 24-hour interval a value of 25
                // hours is stored as 24 hours and -1 hour as zero.
                if (value < TimeSpan.Zero)
                {
                    Set(TimeSpan.Zero, nameof(Position));
                }
                else if (value > DateTimeInterval.Duration)
                {
                    Set(DateTimeInterval.Duration, nameof(Position));
                }
                else
                {
                    Set(value, nameof(Position));
                }

                // Only a user drag writes back to the timeline service; tick-driven updates come
                // through UpdateMarkerPosition, which skips while the mouse is down, so the two
                // directions do not feed each other.
                if (IsMouseDown)
                {
                    if (!IsTimelineAggregated)
                    {
                        // In expanded mode the item whose IsSelected flag is set becomes the
                        // selection, which also moves the playback camera.
                        SelectedTimelineItemViewModel =
                            timelineItems.FirstOrDefault(timelineControlItemViewModel =>
                                                         timelineControlItemViewModel.IsSelected);
                    }
                    timelineService.Position = DateTimeInterval.Start + Position;
                }
            }
        }

        public DateTime SearchTime
        {
            get { return Get<DateTime>(nameof(SearchTime)); }
            set { Set(value, nameof(SearchTime)); }
        }

        /// <summary>
        /// Maps SearchTime to a pixel offset within the image; for a 00:00–24:00 interval,
        /// SearchTime 06:00 and width 800, the ratio is 0.25 and the result is 200, clamped to
        /// 0..width.
        /// </summary>
        public double RecordingEndPixelPosition
        {
            get
            {
                var offset = SearchTime - DateTimeInterval.Start;
                var offsetRatio = offset.Ticks/(double) DateTimeInterval.Duration.Ticks;
                var pixelPosition = offsetRatio*TimelineImageWidth;

                if (pixelPosition >= TimelineImageWidth)
                {
                    return TimelineImageWidth;
                }

                return pixelPosition < 0 ? 0 : pixelPosition;
            }
        }

        public bool IsMouseDown
        {
            get { return Get<bool>(nameof(IsMouseDown)); }
            set
            {
                Set(value, nameof(IsMouseDown));
                // The timeline service is kept in preview mode exactly while the user holds the
                // mouse on the timeline.
                timelineService.IsPreviewing = value;
            }
        }

        public bool IsAnyCameraSearching => timelineItems.Any(c => c.IsSearching);

        /// <summary>
        /// The value is clamped to 1..256, and every property is then re-announced so that
        /// CanZoomIn and CanZoomOut refresh in the view.
        /// </summary>
        public double ZoomLevel
        {
            get { return Get<double>(nameof(ZoomLevel)); }
            set
            {
                if (value > MaxZoom)
                {
                    Set(MaxZoom, nameof(ZoomLevel));
                }
                else if (value < NoZoom)
                {
                    Set(NoZoom, nameof(ZoomLevel));
                }
                else
                {
                    Set(value, nameof(ZoomLevel));
                }

                NotifyAllPropertiesChanged();
            }
        }

        public ITimelineControlItemViewModel SelectedTimelineItemViewModel
        {
            get { return Get<ITimelineControlItemViewModel>(nameof(SelectedTimelineItemViewModel)); }
            set
            {
                // The equality check makes a repeated assignment of the same item, such as from
                // SelectedCameraChanged, a no-op; null clears the playback camera.
                if (value != SelectedTimelineItemViewModel)
                {
                    Set(value, nameof(SelectedTimelineItemViewModel));
                    Camera camera = null;
                    if (value != null)
                    {
                        camera = value.Camera;
                    }
                    Log.Info("Selected camera: {0}", camera);

                    // Playback starts on the new camera at the marker's absolute time, the
                    // interval Start plus the relative Position.
                    playbackService.SetSelectedCamera(camera, DateTimeInterval.Start + Position);
                    exportViewModel.SelectedExportItemChanged(SelectedTimelineItemViewModel);
                    UpdateItemVisibilitySelection();
                    NotifyAllPropertiesChanged();
                }
            }
        }
        /// <summary>
        /// Every existing item is flagged as searching before the date picker refresh starts;
        /// SearchStatusUpdated clears the flag per camera later.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            foreach (var item in timelineItems)
            {
                item.IsSearching = true;
            }
            await this.datePickerControlViewModel.RefreshAsync();
        }

        /// <summary>
        /// Work is queued to the UI thread and runs after the method returns; cameras whose id
        /// already has an item are skipped, so duplicates are ignored.
        /// </summary>
        public void AddCameras(IEnumerable<Camera> camerasToAdd)
        {
            Parameter.RequiresNotNull(camerasToAdd);
            this.dispatcherService.BeginDispatchOnUIThread(
                () =>
                    {
                        foreach (Camera camera in camerasToAdd)
                        {
                            // Copied into a local for the Contains predicate.
                            Camera localCamera = camera;
                            if (timelineItems.Contains(c => c.CameraId == localCamera.Id))
                            {
                                continue;
                            }

                            ITimelineControlItemViewModel timelineItemsViewModel =
                                this.timelineControlItemProvider(camera, null);
                            timelineItems.Add(timelineItemsViewModel);
                            exportViewModel.AddExportItem(timelineItemsViewModel);
                        }
                        // Once items exist, an item is picked up for a camera that playback had
                        // already selected before its item was added.
                        if (SelectedTimelineItemViewModel == null && playbackService.SelectedCamera != null)
                        {
                            SelectedTimelineItemViewModel =
                                timelineItems.FirstOrDefault(
                                    item => item.CameraId == playbackService.SelectedCamera.Id);
                        }
                    });
        }

        /// <summary>
        /// Queued to the UI thread; ids with no matching item are ignored, and each removal is also
        /// mirrored in the export view model.
        /// </summary>
        public void RemoveCameras(IEnumerable<Camera> camerasToRemove)
        {
            Parameter.RequiresNotNull(camerasToRemove);
            this.dispatcherService.BeginDispatchOnUIThread(
                () =>
                    {
                        foreach (Camera camera in camerasToRemove)
                        {
                            ITimelineControlItemViewModel timelineItem =
                                timelineItems.FirstOrDefault(c => c.CameraId == camera.Id);
                            if (timelineItem != null)
                            {
                                this.timelineItems.Remove(timelineItem);
                                exportViewModel.RemoveExportItem(timelineItem);
                                NotifyAllPropertiesChanged();
                            }
                        }
                    });
        }

        /// <summary>
        /// Replaces the Camera object on the item that has the same id; unknown ids are ignored and
        /// no new items are created.
        /// </summary>
        public void UpdateCameras(IEnumerable<Camera> camerasToUpdate)
        {
            Parameter.RequiresNotNull(camerasToUpdate);

            this.dispatcherService.BeginDispatchOnUIThread(
                () =>
                    {
                        foreach (Camera camera in camerasToUpdate)
                        {
                            ITimelineControlItemViewModel timelineItem =
                                timelineItems.FirstOrDefault(c => c.CameraId == camera.Id);
                            if (timelineItem != null)
                            {
                                timelineItem.Camera = camera;
                            }
                        }
                    });
        }

        /// <summary>
        /// Reorders items in place to follow the given camera order; for items [A,B,C] and order
        /// [C,A,B], index 0 moves C to the front and the remaining indices already match.
        /// </summary>
        public void ReorderCameras(IEnumerable<Camera> reorderedCameras)
        {
            Parameter.RequiresNotNull(reorderedCameras);

            this.dispatcherService.BeginDispatchOnUIThread(
                () =>
                    {
                        // A count mismatch only gets logged, and the current order is left as it
                        // was.
                        if (reorderedCameras.Count() != timelineItems.Count)
                        {
                            Log.Info("Reordered cameras and cameras in viewmodel have different count. Reordered cameras: {0}, viewmodel cameras {1}", reorderedCameras.Count(), timelineItems.Count);
                            return;
                        }

                        for (var index = 0; index < reorderedCameras.Count(); index++)
                        {
                            CameraId cameraId = reorderedCameras.ElementAt(index).Id;
                            if (timelineItems[index].CameraId != cameraId)
                            {
                                ITimelineControlItemViewModel item =
                                    timelineItems.FirstOrDefault(c => c.CameraId == cameraId);
                                if (item != null)
                                {
                                    timelineItems.Remove(item);
                                    timelineItems.Insert(index, item);
                                }
                            }
                        }
                    });
        }

        /// <summary>
        /// The selection falls back to the first item; in aggregated mode only that item is
        /// visible, and in expanded mode all items are visible.
        /// </summary>
        private void UpdateItemVisibilitySelection()
        {
            ITimelineControlItemViewModel selectedItem = SelectedTimelineItemViewModel
                                                         ?? timelineItems.FirstOrDefault();
            ITimelineControlItemViewModel visibleItem = IsTimelineAggregated
                                                            ? selectedItem
                                                            : null;
            foreach (ITimelineControlItemViewModel timelineItem in timelineItems)
            {
                timelineItem.IsSelected = ReferenceEquals(timelineItem, selectedItem);
                timelineItem.IsVisible = visibleItem == null || ReferenceEquals(timelineItem, visibleItem);
            }
        }

        private void UpdateMarkerPosition(DateTime newClockPosition)
        {
            // Ignored while the user drags, so incoming clock ticks do not pull the marker away
            // from the mouse.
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
            // Locked together with TimelineChanged, so that an image arriving during the reset is
            // not mixed with the cleared state.
            lock (timelineItems)
            {
                SearchTime = e.SearchTime;

                // Setting the new interval also repositions the marker and updates the export view
                // model.
                DateTimeInterval = e.SearchInterval;
                foreach (ITimelineControlItemViewModel item in timelineItems)
                {
                    item.TimelineBrush = null;
                }

                // Since all brushes were just cleared, this clears the aggregated brush
                // synchronously.
                CombineTimelines();
            }
        }

        /// <summary>
        /// When at least one item has a brush, the VisualBrush instances are drawn onto a single
        /// visual on the UI thread, each at the origin in its own viewbox size, so later items
        /// paint over earlier ones.
        /// </summary>
        private void CombineTimelines()
        {
            if (timelineItems.All(item => item.TimelineBrush == null))
            {
                AggregatedTimelineBrush = null;
                return;
            }

            // The list is built now, inside the caller's lock, so the queued drawing works on that
            // snapshot rather than on the live items.
            var timelineBrushes = timelineItems.Select(item => item.TimelineBrush as VisualBrush)
                                               .Where(brush => brush != null).ToList();

            this.dispatcherService.BeginDispatchOnUIThread(
                () =>
                    {
                        var v = new DrawingVisual();
                        using (DrawingContext drawingContext = v.RenderOpen())
                        {
                            foreach (VisualBrush timelineBrush in timelineBrushes)
                            {
                                drawingContext.DrawRectangle(timelineBrush, null,
                                                             new Rect(0, 0, timelineBrush.Viewbox.Width,
                                                                      timelineBrush.Viewbox.Height));
                            }
                        }
                        // The result takes its viewbox size from the first brush, truncated to
                        // whole units, and is not stretched.
                        AggregatedTimelineBrush = new VisualBrush(v)
                            {
                                Stretch = Stretch.None,
                                Viewbox = new Rect(0, 0, (int) timelineBrushes[0].Viewbox.Width,
                                                   (int) timelineBrushes[0].Viewbox.Height),
                                ViewboxUnits = BrushMappingMode.Absolute
                            };
                        NotifyAllPropertiesChanged();
                    });
        }

        /// <summary>
        /// Images for cameras without an item are dropped, and an image is only applied when its
        /// search interval equals the current one, so results from an earlier search are discarded.
        /// </summary>
        private void TimelineChanged(object sender, CameraTimelineChangedEventArgs e)
        {
            lock (timelineItems)
            {
                ITimelineControlItemViewModel timelineItem = this.timelineItems.FirstOrDefault(c => c.CameraId == e.CameraId);

                if (timelineItem == null)
                {
                    return;
                }

                if (DateTimeInterval == e.SearchInterval)
                {
                    timelineItem.TimelineBrush = e.TimelineBrush;
                }
                // Runs even when the image was rejected, rebuilding the aggregate from the current
                // brushes.
                CombineTimelines();
            }
        }

        /// <summary>
        /// Mirrors the playback service's selection onto the matching item by camera id; if no item
        /// matches, the selection becomes null.
        /// </summary>
        private void SelectedCameraChanged(object sender, EventArgs e)
        {
            if (playbackService.SelectedCamera == null)
            {
                SelectedTimelineItemViewModel = null;
                return;
            }
            SelectedTimelineItemViewModel =
                timelineItems.FirstOrDefault(camera => camera.Camera.Id == playbackService.SelectedCamera.Id);
        }

        private void SearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            ITimelineControlItemViewModel timelineItem = timelineItems.FirstOrDefault(c => c.CameraId == e.CameraId);
            if (timelineItem != null)
            {
                // A camera counts as searching for every status other than CameraSearchFinished.
                timelineItem.IsSearching = e.SearchStatus != SearchStatus.CameraSearchFinished;
                timelineItem.SearchResult = e.SchedulerResult;
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// A new date resets zoom to 1 and leaves export mode.
        /// </summary>
        private void DateChanged(object sender, EventArgs e)
        {
            ZoomLevel = NoZoom;
            exportViewModel.IsExportModeEnabled = false;
        }

        private void OpenGoToTimeDialog()
        {
            viewService.ShowDialog<GoToTimeDialog>(this, gotoTimeDialogViewModel);
        }

        /// <summary>
        /// Any action other than ZoomIn zooms out; the ZoomLevel setter clamps the result, so 256 ×
        /// 2 stays 256 and 1 / 2 stays 1.
        /// </summary>
        private void CalcZoomStep(object zoomAction)
        {
            var action = (ZoomAction) zoomAction;
            if (action == ZoomAction.ZoomIn)
            {
                ZoomLevel *= 2;
            }
            else
            {
                ZoomLevel /= 2;
            }

            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Does nothing without a selection; from the last item it wraps to the first.
        /// </summary>
        private void SelectNext()
        {
            if (SelectedTimelineItemViewModel != null)
            {
                if (SelectedTimelineItemViewModel == timelineItems.Last())
                {
                    SelectedTimelineItemViewModel = timelineItems.First();
                }
                else
                {
                    int selectedIndex = timelineItems.IndexOf(SelectedTimelineItemViewModel);
                    SelectedTimelineItemViewModel = timelineItems[++selectedIndex];
                }
            }
        }

        /// <summary>
        /// Does nothing without a selection; from the first item it wraps to the last.
        /// </summary>
        private void SelectPrevious()
        {
            if (SelectedTimelineItemViewModel != null)
            {
                if (SelectedTimelineItemViewModel == timelineItems.First())
                {
                    SelectedTimelineItemViewModel = timelineItems.Last();
                }
                else
                {
                    int selectedIndex = timelineItems.IndexOf(SelectedTimelineItemViewModel);
                    SelectedTimelineItemViewModel = timelineItems[--selectedIndex];
                }
            }
        }
    }
}
