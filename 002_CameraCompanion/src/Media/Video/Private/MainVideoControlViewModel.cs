/*
 * Extends the base video control, which does the streaming, with what the large video adds. The
 * resolution setter turns stretching off for corridor and panorama formats. Capability updates
 * from the parameters cache refresh PTZ support, tilt orientation and the PTZ commands object.
 * Keyboard PTZ comes in a pair: OnLoaded registers eight key listeners with this view model as
 * owner, and OnUnloaded removes them under the same condition. TakeSnapshot sets
 * SaveSnapshotToPath, and SnapshotCompleted and ShowSnapshotTakenIndication handle the written
 * file.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.KeyboardManagement;
using Telvonex.Dewarp;
using Telvonex.Vapix.Ptz;
using CameraCompanion.Cameras;
using CameraCompanion.Components.LiveView.Ptz;
using CameraCompanion.Components.Snapshot;
using CameraCompanion.Components.Snapshot.Result;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.LiveView.Private;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Media.Video.Private
{
    /// <summary>
    /// The large video of the live view and of the full screen cells (the newer counterpart of the older
    /// MainCameraControlViewModel, on the newer video control): it streams whenever asked, is not stretched when its
    /// format is a corridor or a panorama, moves the camera's PTZ head from the video and, in the live view (not in a split
    /// or sequence), from the arrow and plus/minus keys, streams the quality the quality regulation allows (low for a
    /// camera reached through remote access without peer-to-peer), and saves a snapshot of what it shows to the path it is given (the
    /// view renders it to the file and tells this view model when it is written).
    /// </summary>
    internal class MainVideoControlViewModel : VideoControlViewModelBase, IMainVideoControlViewModel, ISnapshotSubscriber, ISnapshotVisualizerViewModel
    {
        private const int ZoomStep = 1000; // ZoomCommand CommandParameter is in steps of 1000
        private static readonly KeyGesture UpKey = new KeyGesture(Key.Up);
        private static readonly KeyGesture DownKey = new KeyGesture(Key.Down);
        private static readonly KeyGesture LeftKey = new KeyGesture(Key.Left);
        private static readonly KeyGesture RightKey = new KeyGesture(Key.Right);
        /// <summary>
        /// Add and Subtract are the numeric keypad keys and OemPlus and OemMinus the main
        /// keyboard's, so both sets of plus and minus keys zoom.
        /// </summary>
        private static readonly KeyGesture AddKey = new KeyGesture(Key.Add);
        private static readonly KeyGesture OemPlusKey = new KeyGesture(Key.OemPlus);
        private static readonly KeyGesture SubtractKey = new KeyGesture(Key.Subtract);
        private static readonly KeyGesture OemMinusKey = new KeyGesture(Key.OemMinus);

        private readonly IResolutionFormatLookup resolutionFormat;
        private readonly ISnapshotResultService snapshotResultService;
        private readonly IGlobalKeyboardService keyboardService;
        private readonly IMechanicalPtzCommands mechanicalPtzCommands;
        private readonly IStreamProfileQualityRegulationService qualityRegulationService;
        /// <summary>
        /// Fixed at construction. Together with IsInSplit it decides whether key listeners are
        /// registered, and since neither changes later, OnUnloaded removes the same listeners
        /// OnLoaded added.
        /// </summary>
        private readonly bool isInSequence;

        public MainVideoControlViewModel(VideoControlViewModelParameters parameters,
            IStreamingSessionService streamingSessionService,
            IDeviceParametersCache parametersCache,
            ICameraStatusControlViewModel cameraStatusControlViewModel,
            IUrlBuilder urlBuilder,
            IStreamProfileSettingsService streamProfileSettingsService,
            IReconnectionTimer reconnectionTimer,
            IResolutionFormatLookup resolutionFormat,
            ISnapshotResultService snapshotResultService,
            IGlobalKeyboardService globalKeyboardService,
            Func<Camera, IMechanicalPtzCommands> mechanicalPtzCommandsProvider,
            IStreamProfileQualityRegulationService qualityRegulationService)
            : base(parameters, streamingSessionService, parametersCache, cameraStatusControlViewModel, urlBuilder, streamProfileSettingsService, reconnectionTimer)
        {
            this.resolutionFormat = resolutionFormat;
            this.snapshotResultService = snapshotResultService;
            keyboardService = globalKeyboardService;
            this.qualityRegulationService = qualityRegulationService;
            // Camera comes from the base class, whose constructor has already run; the PTZ
            // commands object is made for that camera once and kept.
            mechanicalPtzCommands = mechanicalPtzCommandsProvider(Camera);

            // The view binds to these commands, taken from the PTZ commands object, and the key
            // handlers execute the same ones.
            PtzCenterOnPointCommand = mechanicalPtzCommands.CenterOnPointCommand;
            PtzZoomCommand = mechanicalPtzCommands.ZoomCommand;
            PtzPanTiltCommand = mechanicalPtzCommands.PanTiltCommand;

            // Initial PTZ support comes from the construction parameters;
            // NotifyCapabilitiesUpdated replaces it with cached values when called.
            HasPtzSupport = parameters.HasPtzSupport;
            mechanicalPtzCommands.HasPtzSupport = parameters.HasPtzSupport;
            IsInSplit = parameters.IsInSplit;
            IsInFullScreen = parameters.IsInFullScreen;
            isInSequence = parameters.IsInSequence;
        }

        public bool IsInSplit { get; private set; }

        public bool IsInFullScreen { get; private set; }

        public bool IsStretchingVideo
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public Size Resolution
        {
            get { return Get<Size>(); }
            set
            {
                // This setter only ever turns stretching off. For example, 1080 wide by 1920 high
                // is higher than wide and clears IsStretchingVideo, while 1920 by 1080 leaves it
                // as it was.
                if (resolutionFormat.IsCorridorOrPanorama(value))
                {
                    IsStretchingVideo = false;
                }

                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public bool HasPtzSupport
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the tilt orientation of a fisheye camera, from the parameters cache (not applicable otherwise).
        /// </summary>
        public TiltOrientation TiltOrientation
        {
            get { return Get<TiltOrientation>(); }
            set
            {
                Set(value);
                // IsDewarpEffectSupported is computed from TiltOrientation, so its change is
                // announced here too.
                OnPropertiesChanged(() => IsDewarpEffectSupported);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the video is dewarped: a fisheye camera's, which has a tilt orientation.
        /// </summary>
        public bool IsDewarpEffectSupported
        {
            get { return TiltOrientation != TiltOrientation.NotApplicable; }
        }

        public ICommand PtzCenterOnPointCommand { get; private set; }

        public ICommand PtzZoomCommand { get; private set; }

        public ICommand PtzPanTiltCommand { get; private set; }

        public string SaveSnapshotToPath
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ImageSource SnapshotPath
        {
            get { return Get<ImageSource>(); }
            set { Set(value); }
        }

        protected override bool IsAllowedToStart
        {
            get { return true; }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Only a video outside split and sequence takes keys, so split cells and sequence
            // items do not react to them.
            if (!IsInSplit && !isInSequence)
            {
                // Each listener is keyed by its gesture and owned by this instance. Add and
                // OemPlus zoom in by 1000 steps; Subtract and OemMinus zoom out by 1000.
                keyboardService.RegisterKeyListener(AddKey, () => ZoomKeyPressed(ZoomStep), this);
                keyboardService.RegisterKeyListener(OemPlusKey, () => ZoomKeyPressed(ZoomStep), this);
                keyboardService.RegisterKeyListener(SubtractKey, () => ZoomKeyPressed(-ZoomStep), this);
                keyboardService.RegisterKeyListener(OemMinusKey, () => ZoomKeyPressed(-ZoomStep), this);
                keyboardService.RegisterKeyListener(UpKey, () => DirectionKeyPressed(PtzDirection.Up), this);
                keyboardService.RegisterKeyListener(DownKey, () => DirectionKeyPressed(PtzDirection.Down), this);
                keyboardService.RegisterKeyListener(LeftKey, () => DirectionKeyPressed(PtzDirection.Left), this);
                keyboardService.RegisterKeyListener(RightKey, () => DirectionKeyPressed(PtzDirection.Right), this);
            }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            if (!IsInSplit && !isInSequence)
            {
                // Removal uses the same gestures and owner as registration in OnLoaded.
                keyboardService.UnregisterKeyListener(AddKey, this);
                keyboardService.UnregisterKeyListener(OemPlusKey, this);
                keyboardService.UnregisterKeyListener(SubtractKey, this);
                keyboardService.UnregisterKeyListener(OemMinusKey, this);
                keyboardService.UnregisterKeyListener(UpKey, this);
                keyboardService.UnregisterKeyListener(DownKey, this);
                keyboardService.UnregisterKeyListener(LeftKey, this);
                keyboardService.UnregisterKeyListener(RightKey, this);
            }

            // Clearing the image drops the snapshot indication when the video is unloaded.
            SnapshotPath = null;
        }

        public void TakeSnapshot(string path)
        {
            // Stores the path in a notifying property; this method writes no file.
            SaveSnapshotToPath = path;
        }

        public void SnapshotCompleted(string path)
        {
            // Asks the result service for a presenter for this view model and shows the saved path
            // with it.
            ISnapshotResultPresenter presenter = snapshotResultService.GetPresenter(this, true);
            presenter.ShowResult(path);
        }

        protected override void NotifyCapabilitiesUpdated(CachedParameters cachedParameters)
        {
            // Cached parameters replace the construction-time PTZ flag, and setting the tilt
            // orientation also refreshes IsDewarpEffectSupported.
            HasPtzSupport = cachedParameters.HasPtzSupport;
            TiltOrientation = cachedParameters.TiltOrientation;

            // The PTZ commands object keeps its own support flags and video source index, so each
            // update pushes them to it.
            mechanicalPtzCommands.HasPtzSupport = cachedParameters.HasPtzSupport;
            mechanicalPtzCommands.HasZoomSupport = cachedParameters.HasZoomSupport;
            mechanicalPtzCommands.VideoSourceIndex = Camera.VideoSourceIndex;
        }

        public void ShowSnapshotTakenIndication(string path)
        {
            var snapshotImage = new BitmapImage();
            snapshotImage.BeginInit();
            // new Uri(path) needs an absolute path; a relative one throws UriFormatException.
            snapshotImage.UriSource = new Uri(path);
            // OnLoad reads the whole file during EndInit, so the image does not keep the file
            // open.
            snapshotImage.CacheOption = BitmapCacheOption.OnLoad;
            snapshotImage.EndInit();
            // Freezing makes the bitmap read-only, so it can be used from any thread.
            snapshotImage.Freeze();

            SnapshotPath = snapshotImage;
        }

        /// <summary>
        /// Returns true only when the zoom was sent; with no PTZ support, or a command that refuses
        /// the step count, it returns false and does nothing.
        /// </summary>
        private bool ZoomKeyPressed(int steps)
        {
            if (!HasPtzSupport || !PtzZoomCommand.CanExecute(steps))
            {
                return false;
            }

            PtzZoomCommand.Execute(steps);
            return true;
        }

        /// <summary>
        /// Follows the same rule as ZoomKeyPressed, with a direction such as PtzDirection.Up in
        /// place of a step count.
        /// </summary>
        private bool DirectionKeyPressed(PtzDirection direction)
        {
            if (!HasPtzSupport || !PtzPanTiltCommand.CanExecute(direction))
            {
                return false;
            }

            PtzPanTiltCommand.Execute(direction);
            return true;
        }

        protected override string GetCameraStreamProfileName(StreamProfileQuality quality, int videoSourceIndex, CachedParameters cachedParameters)
        {
            // The requested quality first passes through the regulation service for this camera,
            // and the base picks the profile name for whatever quality it allows.
            return base.GetCameraStreamProfileName(qualityRegulationService.GetAllowedStreamProfileQuality(Camera, quality), videoSourceIndex, cachedParameters);
        }
    }
}
