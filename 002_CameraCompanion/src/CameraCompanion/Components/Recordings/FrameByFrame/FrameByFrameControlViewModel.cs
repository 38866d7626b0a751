/*
 * Transcodes a short window of recorded video around the timeline position into JPEG frames, then
 * lets the user step through them one frame at a time, with a large current frame, two thumbnail
 * strips and snapshot saving. OnLoadedAsync clears the buffers, reads the camera's tilt
 * orientation, then calls StartImageTranscodingAsync. That method computes the time window,
 * requests the frames and hands them to HandleGetImages, which fills the frame lists on the UI
 * thread and sets Position. Every Position change rebuilds FrameItem and both thumbnail strips
 * from the parallel images and frameItemViewModels lists. Progress events are subscribed per
 * attempt and removed on success, error or unload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.Dewarp;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Components.Snapshot;
using CameraCompanion.Components.Snapshot.Result;
using CameraCompanion.Components.Startup;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding;
using Telvonex.Vapix;
using Telvonex.MediaStreaming;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "Not needed to dispose CancellationTokenSource")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "The maintainability is ok.")]
    internal class FrameByFrameControlViewModel : ViewModelBase, IFrameByFrameControlViewModel
    {
        /// <summary>
        /// Frame rate limit, in frames per second, that SetThumbnailNavigationSteps uses to choose
        /// between small and large thumbnail step sizes.
        /// </summary>
        private const int SmallStepFpsLimit = 12;
        private const int ThumbnailDecodeHeight = 120; // The height of one thumbnail

        private readonly ISnapshotFileNamer snapshotFileNamer;
        private readonly ISnapshotFileWriter snapshotFileWriter;
        private readonly IDispatcherService dispatcher;
        private readonly ITimelineService timelineService;
        private readonly IPlaybackService playbackService;
        private readonly IStreamTranscodeService streamTranscodeService;
        private readonly IBitmapLoader bitmapLoader;
        private readonly Func<Telvonex.Core.Threading.IProgress<double>> progressProvider;
        private readonly Func<FrameItemParameters, IFrameItemViewModel> frameItemProvider;
        private readonly ICommandManagerService commandManagerService;
        private readonly IDeviceParametersCache capabilitiesService;
        private readonly IRenderCapabilityService renderCapabilityService;
        private readonly IDewarpSnapshotHelper dewarpSnapshotHelper;
        private readonly ISnapshotResultService snapshotResultService;
        /// <summary>
        /// Time taken on each side of the timeline position, so the requested window is normally 8
        /// seconds long.
        /// </summary>
        private readonly TimeSpan clipInterval = TimeSpan.FromSeconds(4);

        /// <summary>
        /// Parallel to images: the item at index i has Position i and belongs to images[i].
        /// </summary>
        private readonly IList<IFrameItemViewModel> frameItemViewModels;
        private readonly List<byte[]> images;
        /// <summary>
        /// Null until HandleGetImages runs, and UpdateThumbnails iterates it, so Position must not
        /// be set before the frames have arrived.
        /// </summary>
        private List<int> navigationSteps;
        /// <summary>
        /// Replaced on each transcoding attempt; NewProgressValue is attached in
        /// StartImageTranscodingAsync and detached on success, error or unload.
        /// </summary>
        private Telvonex.Core.Threading.IProgress<double> progress;
        private string timeFormat;
        /// <summary>
        /// Created anew for each transcoding attempt and cancelled only from OnUnloaded.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public FrameByFrameControlViewModel(
            ISnapshotFileNamer snapshotFileNamer,
            ISnapshotFileWriter snapshotFileWriter,
            IDispatcherService dispatcher,
            ITimelineService timelineService,
            IStreamTranscodeService streamTranscodeService,
            IBitmapLoader bitmapLoader,
            IPlaybackService playbackService,
            Func<Telvonex.Core.Threading.IProgress<double>> progressProvider,
            Func<FrameItemParameters, IFrameItemViewModel> frameItemProvider,
            ICommandManagerService commandManagerService,
            IDeviceParametersCache capabilitiesService,
            IRenderCapabilityService renderCapabilityService,
            IDewarpSnapshotHelper dewarpSnapshotHelper,
            ISnapshotResultService snapshotResultService,
            Action closeAction)
        {
            this.snapshotFileNamer = snapshotFileNamer;
            this.snapshotFileWriter = snapshotFileWriter;
            this.dispatcher = dispatcher;
            this.timelineService = timelineService;
            this.streamTranscodeService = streamTranscodeService;
            this.bitmapLoader = bitmapLoader;
            this.progressProvider = progressProvider;
            this.frameItemProvider = frameItemProvider;
            this.commandManagerService = commandManagerService;
            this.capabilitiesService = capabilitiesService;
            this.renderCapabilityService = renderCapabilityService;
            this.dewarpSnapshotHelper = dewarpSnapshotHelper;
            this.snapshotResultService = snapshotResultService;
            this.playbackService = playbackService;
            
            UpperThumbnails = new ObservableCollection<IFrameItemViewModel>();
            LowerThumbnails = new ObservableCollection<IFrameItemViewModel>();
            frameItemViewModels = new List<IFrameItemViewModel>();
            images = new List<byte[]>();

            // ++Position and --Position go through the Position setter, so each step rebuilds the
            // frame and thumbnails; the CanExecute checks keep the index inside the image list.
            NextFrameCommand = new RelayCommand(() => ++Position, CanStepToNextFrame);
            PreviousFrameCommand = new RelayCommand(() => --Position, CanStepToPreviousFrame);
            SaveSnapshotCommand = new RelayCommandAsync(SaveSnapshotAsync);
            RetryCommand = new RelayCommandAsync(StartImageTranscodingAsync);
            CloseCommand = new RelayCommand(closeAction);

            // Starts in the transcoding state, so the view shows progress before OnLoadedAsync has
            // run.
            IsTranscodingFrames = true;
            SetTimeFormat();
        }

        public ICommand NextFrameCommand { get; private set; }
        public ICommand PreviousFrameCommand { get; private set; }

        /// <summary>
        /// Call this in View to prevent multiple clicks
        /// </summary>
        public RelayCommandAsync SaveSnapshotCommand { get; private set; }
        public ICommand RetryCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        public ObservableCollection<IFrameItemViewModel> UpperThumbnails { get; private set; }
        public ObservableCollection<IFrameItemViewModel> LowerThumbnails { get; private set; }

        /// <summary>
        /// The position in the frame list
        /// </summary>
        public int Position
        {
            get { return Get<int>(); }
            set
            {
                // The value must lie between 0 and LastFramePosition, because it indexes both
                // frameItemViewModels and images directly.
                Set(value);
                // The large frame is decoded from the stored JPEG with height 0 instead of
                // ThumbnailDecodeHeight, and it gets timeFormat so its time can show milliseconds.
                var parameters = new FrameItemParameters(value, 
                    frameItemViewModels[value].FrameTime,
                    pos => Position = pos,
                    () => Position,
                    bitmapLoader.Load(images[value], true, 0),
                    timeFormat);
                FrameItem = frameItemProvider(parameters);
                UpdateThumbnails(value);
                // Refreshes derived properties such as LastFramePosition, and re-queries
                // CanStepToNextFrame and CanStepToPreviousFrame so the step buttons enable or
                // disable for the new position.
                NotifyAllPropertiesChanged();
                commandManagerService.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// The position of the last image in the list
        /// </summary>
        public int LastFramePosition { get { return images.Count - 1; } }

        public IFrameItemViewModel FrameItem
        {
            get { return Get<IFrameItemViewModel>(); }
            set { Set(value); }
        }

        public bool IsTranscodingFrames
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                // Setting either flag to true clears the other; setting one to false leaves the
                // other unchanged, so the two setters do not call each other in a loop.
                if (value) HasTranscodingError = false;
            }
        }

        public bool HasTranscodingError
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                if (value) IsTranscodingFrames = false;
            }
        }

        public double ProgressValue
        {
            // The stored value is rounded to a whole number and capped at 100 when read; for
            // example, 57.6 reads as 58 and 104.2 reads as 100.
            get { return Math.Min(100, Math.Round(Get<double>(), 0)); }
            set { Set(value); }
        }

        public ImageSource SnapshotPath
        {
            get { return Get<ImageSource>(); }
            set { Set(value); }
        }

        public bool IsDewarpEffectSupported
        {
            // Dewarping needs a known tilt orientation and renderer support. IsUsingDigitalPtz and
            // DisableDewarpKeyboardCapturing are the inverse of this, and the TiltOrientation
            // setter notifies all properties so that they refresh.
            get { return TiltOrientation != TiltOrientation.NotApplicable && renderCapabilityService.IsWPFDewarpSupported; }
        }

        public bool IsUsingDigitalPtz 
        {
            get { return !IsDewarpEffectSupported; }
        }

        public TiltOrientation TiltOrientation
        {
            get { return Get<TiltOrientation>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public DewarpData DewarpData
        {
            get { return Get<DewarpData>(); }
            set { Set(value); }
        }

        public bool DisableDewarpKeyboardCapturing  { get { return !IsDewarpEffectSupported; } }

        /// <summary>
        /// Both buffers are cleared before the camera check, so an unload and a later reload start
        /// empty. With no camera selected, the view stays in the transcoding state set by the
        /// constructor.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            images.Clear();
            frameItemViewModels.Clear();
            
            if (playbackService.SelectedCamera == null)
            {
                Log.Warn("No camera is selected");
                return;
            }

            // The tilt orientation is read before transcoding starts, so the dewarp-related
            // properties are settled before any frame is shown.
            await RetrieveTiltOrientationAsync();
            await StartImageTranscodingAsync();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Cancels only while transcoding is still running; after success or error the handler
            // has already been detached.
            if (!IsTranscodingFrames || progress == null) return;
            progress.NewProgress -= NewProgressValue;
            cancellationTokenSource.Cancel();
        }

        public void ShowSnapshotTakenIndication(string path)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(path);
            // To save significant application memory, set the CacheOption 
            // of the BitmapImage to OnLoad.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();

            // Call Freeze to make the BitmapImage unmodifiable and avoid the overhead
            // of generating per-instance sub-classes.
            bitmapImage.Freeze();

            SnapshotPath = bitmapImage;
        }

        /// <summary>
        /// Retrieves the TiltOrientation from the capabilities. If tilt orientation
        /// is missing in the capabilities, it is assumed that the camera does not have
        /// the 2to1view firmware, which means that no dewarping is supported.
        /// </summary>
        private async Task RetrieveTiltOrientationAsync()
        {
            // Either caught exception is only logged and leaves TiltOrientation unchanged, so
            // dewarping stays off unless an earlier value enabled it.
            var cameraId = playbackService.SelectedCamera.Id;
            try
            {
                CachedParameters capabilities = await capabilitiesService.GetParametersAsync(cameraId);
                TiltOrientation = ConvertTiltOrientation(capabilities.TiltOrientation);
            }
            catch (CameraRemovedException exception)
            {
                Log.Info("Camera {0} was removed when retrieving capabilities, {1}", cameraId, exception);
            }
            catch (VapixException exception)
            {
                Log.Info("Exception when retrieving capabilities for {0}, {1}", cameraId, exception);
            }
        }

        /// <summary>
        /// Passes through Ceiling, Wall and Desk, and maps every other value to NotApplicable,
        /// which turns off IsDewarpEffectSupported.
        /// </summary>
        private static TiltOrientation ConvertTiltOrientation(TiltOrientation tiltOrientation)
        {
            switch (tiltOrientation)
            {
                case TiltOrientation.Ceiling:
                    return TiltOrientation.Ceiling;
                case TiltOrientation.Wall:
                    return TiltOrientation.Wall;
                case TiltOrientation.Desk:
                    return TiltOrientation.Desk;
                default:
                    return TiltOrientation.NotApplicable;
            }
        }

        /// <summary>
        /// Starts the retrieval of mjpeg images from the camera
        /// </summary>
        private async Task StartImageTranscodingAsync()
        {
            Log.Info("ControlEvent - Started image transcoding");

            // Resets the status for a fresh or retried attempt. The handler is attached before the
            // clip check so that SetTranscodingError can detach it on that path too.
            IsTranscodingFrames = true;
            HasTranscodingError = false;
            ProgressValue = 0;
            cancellationTokenSource = new CancellationTokenSource();
            progress = progressProvider();
            progress.NewProgress += NewProgressValue;

            // Without a recording clip no time window can be computed; here the error state is set
            // on the calling thread rather than dispatched.
            if (timelineService.RecordingClip == null)
            {
                Log.Warn("RecordingClip is null");
                SetTranscodingError();
                return;
            }

            var timeTuple = GetDecodingStartAndEndTimes();

            try
            {
                // The images arrive in one list after the whole window has been transcoded, and
                // progress reports are sent to NewProgressValue along the way.
                var jpegFrames = await streamTranscodeService.GetImagesAsync(
                    playbackService.SelectedCamera,
                    timelineService.RecordingClip.RecordingId,
                    timeTuple.Item1,
                    timeTuple.Item2,
                    progress,
                    cancellationTokenSource.Token);
                
                // Only TranscodeStreamException is handled here; other exception types leave this
                // method.
                HandleGetImages(jpegFrames);
            }
            catch (TranscodeStreamException e)
            {
                HandleTranscodingError(e);
            }
        }

        private void HandleGetImages(IList<JpegFrame> mediaFrames)
        {
            // An empty result is handled the same way as a transcoder failure, because SetPosition
            // and the Position setter need at least one frame.
            if (!mediaFrames.Any())
            {
                HandleTranscodingError(new TranscodeStreamException("No frames from transcoder"));
                return;
            }

            // The observable collections and bound properties below are changed on the UI thread.
            dispatcher.DispatchOnUIThread(() =>
            {
                progress.NewProgress -= NewProgressValue;
                IsTranscodingFrames = false;
                var frameIndex = 0;
                foreach (var image in mediaFrames)
                {
                    // The raw JPEG bytes are kept for full-size decoding in the Position setter,
                    // while the item created here holds only a thumbnail decoded at
                    // ThumbnailDecodeHeight.
                    images.Add(image.GetImageData());
                    IFrameItemViewModel frameItemVM = CreateFrameItem(
                        frameIndex++,
                        bitmapLoader.Load(image.GetImageData(), false, ThumbnailDecodeHeight),
                        image.Timestamp);
                    frameItemViewModels.Add(frameItemVM);
                }
                // Must come before SetPosition, since setting Position calls UpdateThumbnails,
                // which needs navigationSteps.
                SetThumbnailNavigationSteps();
                SetPosition(timelineService.Position);
                NotifyAllPropertiesChanged();
                commandManagerService.InvalidateRequerySuggested();
            });
        }

        /// <summary>
        /// Picks the last frame at or before the given time, clamped to the first and last frames.
        /// For frames at 10.0, 10.5 and 11.0 s with time 10.7 s, the first later frame is at
        /// Position 2, so Position becomes 1. This relies on frame times being ascending and
        /// Position equal to the list index.
        /// </summary>
        private void SetPosition(DateTime time)
        {
            if (frameItemViewModels.First().FrameTime >= time)
            {
                Position = 0;
            }
            else if (frameItemViewModels.Last().FrameTime <= time)
            {
                Position = frameItemViewModels.Last().Position;
            }
            else
            {
                Position = frameItemViewModels.First(frameItem => frameItem.FrameTime > time).Position - 1;
            }
        }

        private void HandleTranscodingError(TranscodeStreamException exception)
        {
            Log.Warn("Image transcoding failed: {0}", exception.Message);
            // Dispatched because the transcoding call may finish off the UI thread.
            dispatcher.DispatchOnUIThread(SetTranscodingError);
        }

        private void SetTranscodingError()
        {
            progress.NewProgress -= NewProgressValue;
            // Fills the progress bar; setting HasTranscodingError also clears IsTranscodingFrames.
            ProgressValue = 100;
            HasTranscodingError = true;
        }

        private void SetThumbnailNavigationSteps()
        {
            // Estimates frames per second as the frame count divided by the full 8-second window,
            // even when the window was clipped. For example, 80 frames gives 10, so steps of 1, 2,
            // 3 and 5 are used; 240 frames gives 30, so steps of 1, 5, 15 and 30 are used.
            var decodingInterval = images.Count / (clipInterval.TotalSeconds * 2);
            navigationSteps = decodingInterval < SmallStepFpsLimit
                ? new List<int> { 1, 2, 3, 5 }
                : new List<int> { 1, 5, 15, 30 };
        }

        private void NewProgressValue(object sender, Telvonex.Core.Threading.EventArgs<double> e)
        {
            // The reported fraction from 0 to 1 is scaled to a percentage and applied on the UI
            // thread.
            dispatcher.DispatchOnUIThread(() => ProgressValue = e.Data * 100);
        }

        /// <summary>
        /// Centres an 8-second window on the timeline position and shifts it to stay inside the
        /// clip. For a clip from 0 to 30 s: at position 2 s the start clamps to 0 and the stop
        /// moves out to 8 s; at position 28 s the stop clamps to 30 and the start moves back to 22
        /// s. A clip shorter than 8 s is clamped at both ends.
        /// </summary>
        private Tuple<DateTime, DateTime> GetDecodingStartAndEndTimes()
        {
            var clipLeftTime = clipInterval;
            var clipRightTime = clipInterval;
            var reachedBeginning = false;

            var startTime = timelineService.Position.Subtract(clipLeftTime);
            if (startTime < timelineService.RecordingClip.ClipStartTime)
            {
                // Time cut off at the start is added to the right side, so the window keeps its
                // length.
                clipRightTime += (timelineService.RecordingClip.ClipStartTime - startTime);
                
                startTime = timelineService.RecordingClip.ClipStartTime;
                reachedBeginning = true;
            }

            var stopTime = timelineService.Position.Add(clipRightTime);
            if (stopTime > timelineService.RecordingClip.ClipStopTime)
            {
                if (!reachedBeginning)
                {
                    // Time cut off at the end is moved to the left side, but only if the start was
                    // not already clamped; it is then clamped again to the clip start.
                    startTime -= (stopTime - timelineService.RecordingClip.ClipStopTime);

                    if (startTime < timelineService.RecordingClip.ClipStartTime)
                    {
                        startTime = timelineService.RecordingClip.ClipStartTime;
                    }
                }

                stopTime = timelineService.RecordingClip.ClipStopTime;
            }

            return Tuple.Create(startTime, stopTime);
        }

        private IFrameItemViewModel CreateFrameItem(int position, BitmapSource image, DateTime frameTime)
        {
            // Thumbnail items get a null time format, unlike the large frame built in the Position
            // setter.
            var parameters = new FrameItemParameters(position, frameTime, pos => Position = pos, () => Position, image, null);
            return frameItemProvider(parameters);
        }

        /// <summary>
        /// Fills the upper strip with earlier frames, the farthest at the top, and the lower strip
        /// with later frames, the nearest at the top. With steps 1, 2, 3 and 5 at position 10, the
        /// upper strip holds 5, 8, 9 and the lower strip holds 11, 12, 13, 15.
        /// </summary>
        private void UpdateThumbnails(int position)
        {
            UpperThumbnails.Clear();
            LowerThumbnails.Clear();
            foreach (var stepSize in navigationSteps)
            {
                if (position - stepSize >= 0)
                {
                    UpperThumbnails.Insert(0, frameItemViewModels[position - stepSize]);
                }
                else
                {
                    // Out-of-range steps get a placeholder with no image and the current position,
                    // so each strip always has one entry per step size.
                    var parameters = new FrameItemParameters(position, DateTime.Now, pos => Position = pos, () => Position, null, null);
                    UpperThumbnails.Insert(0, frameItemProvider(parameters));
                }

                if (position + stepSize < images.Count)
                {
                    LowerThumbnails.Add(frameItemViewModels[position + stepSize]);
                }
                else
                {
                    var parameters = new FrameItemParameters(position, DateTime.Now, pos => Position = pos, () => Position, null, null);
                    LowerThumbnails.Add(frameItemProvider(parameters));
                }
            }
        }

        private bool CanStepToNextFrame()
        {
            // With no frames this is 0 < -1, so stepping is disabled until frames load.
            return Position < images.Count - 1;
        }

        private bool CanStepToPreviousFrame()
        {
            return Position > 0;
        }

        private void SetTimeFormat()
        {
            // Splits the culture's long time pattern at "ss" and inserts "ss.fff" for
            // milliseconds. For example, "HH:mm:ss" becomes "HH:mm:ss.fff"; a pattern without "ss"
            // is used unchanged.
            var longTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            var longTimepatternParts = longTimePattern.Split(new []{"ss"}, StringSplitOptions.None);
            timeFormat = longTimepatternParts.Length > 1
                ? longTimepatternParts[0] + "ss.fff" + longTimepatternParts[1]
                : longTimePattern;
        }

        /// <summary>
        /// Takes a snapshot of the current frame and saves it
        /// </summary>
        private async Task SaveSnapshotAsync()
        {
            Log.Info("ControlEvent - Take snapshot");

            // The image is the full-size bitmap of the current FrameItem, not a thumbnail.
            var camera = playbackService.SelectedCamera.Name;
            BitmapSource image = FrameItem.Frame;

            if (DewarpData != null)
            {
                // Zoom is pi divided by the field of view, so a field of view of pi/2 gives 2.00
                // in the file name, next to pan and tilt with two decimals each.
                var zoom = Math.PI / DewarpData.FieldOfView;
                camera = string.Format("{0}_pan({1:0.00})_tilt({2:0.00})_zoom({3:0.00})",
                                       camera, DewarpData.Pan, DewarpData.Tilt, zoom);

                image = await dewarpSnapshotHelper.CreateDewarpedSnapshotAsync(DewarpData, image);
            }

            // The frame time is converted to local time before it goes into the proposed file
            // name.
            var proposedSnapshotPath = snapshotFileNamer.CreateSnapshotFilePath(camera,
                                                                                FrameItem.FrameTime.ToLocalTime());
            var isAutoSave = await snapshotFileWriter.SaveSnapshotAsync(image, proposedSnapshotPath);

            // The auto-save result returned by the writer selects how the saved path is presented.
            var presenter = snapshotResultService.GetPresenter(this, isAutoSave);
            presenter.ShowResult(proposedSnapshotPath);
        }
    }
}
