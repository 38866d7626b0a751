/*
 * Drives a single camera's live-view tile: it tracks resolution, tilt orientation and PTZ
 * capability, exposes mechanical PTZ commands and arrow, plus and minus keyboard shortcuts, and
 * shows snapshot feedback. The mechanical PTZ command object is built once from the camera in the
 * constructor. Capability updates from the base class flow through NotifyCapabilitiesUpdated into
 * TiltOrientation, the zoom flag and IsUsingMechanicalPtz, which in turn push enable flags into
 * that command object. Several setters call NotifyAllPropertiesChanged because getters such as
 * stretching, dewarp, digital PTZ and hardware decoding are derived from other state. Keyboard
 * listeners are registered in OnLoaded and removed in OnUnloaded under the same condition.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telvonex.Dewarp;
using Telvonex.Vapix.Ptz;
using CameraCompanion.Components.KeyboardManagement;
using CameraCompanion.Components.LiveView.Ptz;
using CameraCompanion.Components.Media;
using CameraCompanion.Components.Snapshot;
using CameraCompanion.Components.Snapshot.Result;
using Core.Components.Settings;
using Services.Components.CameraCapabilities;
using Services.Components.Playback;
using Services.Components.StreamingSessions;
using Services.Components.StreamProfiles;
using TiltOrientation = Telvonex.Dewarp.TiltOrientation;

namespace CameraCompanion.Components.LiveView
{
    public class MainCameraControlViewModel : CameraControlViewModelBase, IMainCameraControlViewModel, ISnapshotSubscriber
    {
        /// <summary>
        /// The gestures are static, so the identical instances used to register listeners in
        /// OnLoaded are passed again to unregister them in OnUnloaded.
        /// </summary>
        private static readonly KeyGesture UpKey = new KeyGesture(Key.Up);
        private static readonly KeyGesture DownKey = new KeyGesture(Key.Down);
        private static readonly KeyGesture LeftKey = new KeyGesture(Key.Left);
        private static readonly KeyGesture RightKey = new KeyGesture(Key.Right);
        private static readonly KeyGesture AddKey = new KeyGesture(Key.Add);
        private static readonly KeyGesture OemPlusKey = new KeyGesture(Key.OemPlus);
        private static readonly KeyGesture SubtractKey = new KeyGesture(Key.Subtract);
        private static readonly KeyGesture OemMinusKey = new KeyGesture(Key.OemMinus);
        private const int ZoomStep = 1000; // ZoomCommand CommandParameter is in steps of 1000

        private readonly IGlobalKeyboardService keyboardService;
        private readonly ISnapshotResultService snapshotResultService;
        private readonly IResolutionFormatLookup resolutionFormat;
        private readonly IHardwareDecodingSetting hardwareDecodingSetting;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;
        private readonly IMechanicalPtzCommands mechanicalPtzCommands;
        /// <summary>
        /// Copied from the parameters once. Together with IsInSplit, which is also only assigned in
        /// the constructor, it decides whether keyboard shortcuts are registered, so load and
        /// unload always take the same branch.
        /// </summary>
        private readonly bool isInSequence;
        /// <summary>
        /// Last reported zoom capability. It stays false until the first capabilities update, so
        /// the constructor's IsUsingMechanicalPtz assignment leaves zoom disabled on the commands.
        /// </summary>
        private bool hasZoomSupport;

        public MainCameraControlViewModel(CameraControlViewModelParameters parameters,
                                          IStreamingSessionService streamingSessionService,
                                          ICapabilitiesService capabilitiesService,
                                          ICameraStatusControlViewModel cameraStatusControlViewModel,
                                          IUrlBuilder urlBuilder,
                                          IStreamProfileSettingsService streamProfileSettingsService,
                                          Func<Services.Components.Cameras.Camera, IMechanicalPtzCommands> mechanicalPtzCommandsProvider,
                                          IReconnectionTimer reconnectionTimer,
                                          IGlobalKeyboardService globalKeyboardService,
                                          ISnapshotResultService snapshotResultService,
                                          IResolutionFormatLookup resolutionFormat,
                                          IHardwareDecodingSetting hardwareDecodingSetting,
                                          IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting)
            : base(parameters, streamingSessionService, capabilitiesService, cameraStatusControlViewModel, urlBuilder, streamProfileSettingsService, reconnectionTimer)
        {
            keyboardService = globalKeyboardService;
            this.snapshotResultService = snapshotResultService;
            this.resolutionFormat = resolutionFormat;
            this.hardwareDecodingSetting = hardwareDecodingSetting;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            // The command object is created from the base class's Camera, which must therefore
            // already be set by the base constructor.
            mechanicalPtzCommands = mechanicalPtzCommandsProvider(Camera);

            PtzCenterOnPointCommand = mechanicalPtzCommands.CenterOnPointCommand;
            PtzZoomCommand = mechanicalPtzCommands.ZoomCommand;
            PtzPanTiltCommand = mechanicalPtzCommands.PanTiltCommand;

            HasPtzSupport = parameters.HasPtzSupport;
            IsInSplit = parameters.IsInSplit;
            IsInFullScreen = parameters.IsInFullScreen;
            isInSequence = parameters.IsInSequence;

            // Assigned last so the setter sees HasPtzSupport from the parameters when it copies
            // the support flags into the command object.
            IsUsingMechanicalPtz = HasPtzSupport;
        }


        public bool IsInSplit { get; private set; }

        public bool IsInFullScreen { get; private set; }

        public bool IsStretchingVideo
        {
            // Returns false whenever the tilt orientation is not Default, without altering the
            // stored value, so the stored choice takes effect again once the orientation returns
            // to Default.
            get { return !IsOverviewView() && Get<bool>(); }
            set { Set(value); }
        }

        public Size Resolution
        {
            get { return Get<Size>(); }
            set
            {
                // Corridor or panorama formats force stretching off before the size is stored; a
                // resolution the lookup classifies as panorama clears IsStretchingVideo even if it
                // was true.
                if (resolutionFormat.IsCorridorOrPanorama(value))
                {
                    IsStretchingVideo = false;
                }

                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsDewarpEffectSupported
        {
            // Any orientation other than Default counts as dewarp-capable; IsOverviewView applies
            // the same test.
            get { return TiltOrientation != TiltOrientation.Default; }
        }

        public bool DisableDewarpKeyboardCapturing
        {
            // Dewarp keyboard capture is turned off in split layouts and whenever dewarp is
            // unsupported.
            get { return IsInSplit || !IsDewarpEffectSupported; }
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

        public bool HasPtzSupport
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ImageSource SnapshotPath
        {
            get { return Get<ImageSource>(); }
            set { Set(value); }
        }

        public ICommand PtzCenterOnPointCommand { get; private set; }

        public ICommand PtzZoomCommand { get; private set; }

        public ICommand PtzPanTiltCommand { get; private set; }

        public bool IsUsingMechanicalPtz
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                // When mechanical PTZ is chosen, the command object receives the last known PTZ
                // and zoom support. When it is not, both flags are forced false so the commands
                // report no support at all.
                if (value)
                {
                    mechanicalPtzCommands.HasPtzSupport = HasPtzSupport;
                    mechanicalPtzCommands.HasZoomSupport = hasZoomSupport;
                }
                else
                {
                    mechanicalPtzCommands.HasPtzSupport = false;
                    mechanicalPtzCommands.HasZoomSupport = false;
                }

                // Refreshes derived getters such as IsUsingDigitalPtz, which has no setter of its
                // own.
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsUsingDigitalPtz
        {
            // Digital PTZ is offered only as a fallback, when neither mechanical PTZ nor a dewarp
            // view is active.
            get { return !IsUsingMechanicalPtz && !IsDewarpEffectSupported; }
        }

        public string SaveSnapshotToPath
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool IsHardwareDecodingEnabled
        {
            // Hardware decoding requires all three conditions: not in a split layout, the
            // higher-quality preference on, and the hardware decoding setting enabled.
            get { return !IsInSplit && preferHigherQualityVideoSetting.Value && hardwareDecodingSetting.Value.IsEnabled; }
        }

        public uint AdapterId
        {
            get
            {
                if (!IsHardwareDecodingEnabled)
                {
                    // Adapter 0 is reported whenever hardware decoding is off, regardless of the
                    // configured adapter.
                    return 0;
                }

                return hardwareDecodingSetting.Value.AdapterId;
            }
        }

        protected override bool IsAllowedToStart
        {
            get { return true; }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Shortcuts are registered only for a tile that is neither in a split layout nor in a
            // sequence. Plus and minus are bound on both the numeric keypad and the main keyboard,
            // and each listener is owned by this instance so OnUnloaded can remove it by gesture
            // and owner.
            if (!IsInSplit && !isInSequence)
            {
                keyboardService.RegisterKeyListener(AddKey, ZoomInKeyPressed, this);
                keyboardService.RegisterKeyListener(OemPlusKey, ZoomInKeyPressed, this);
                keyboardService.RegisterKeyListener(SubtractKey, ZoomOutKeyPressed, this);
                keyboardService.RegisterKeyListener(OemMinusKey, ZoomOutKeyPressed, this);
                keyboardService.RegisterKeyListener(UpKey, () => DirectionKeyPressed(PtzDirection.Up), this);
                keyboardService.RegisterKeyListener(DownKey, () => DirectionKeyPressed(PtzDirection.Down), this);
                keyboardService.RegisterKeyListener(LeftKey, () => DirectionKeyPressed(PtzDirection.Left), this);
                keyboardService.RegisterKeyListener(RightKey, () => DirectionKeyPressed(PtzDirection.Right), this);
            }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            // Mirrors the registration condition in OnLoaded so that each listener added there is
            // removed here.
            if (!IsInSplit && !isInSequence)
            {
                keyboardService.UnregisterKeyListener(AddKey, this);
                keyboardService.UnregisterKeyListener(OemPlusKey, this);
                keyboardService.UnregisterKeyListener(SubtractKey, this);
                keyboardService.UnregisterKeyListener(OemMinusKey, this);
                keyboardService.UnregisterKeyListener(UpKey, this);
                keyboardService.UnregisterKeyListener(DownKey, this);
                keyboardService.UnregisterKeyListener(LeftKey, this);
                keyboardService.UnregisterKeyListener(RightKey, this);
            }

            // Drops the snapshot preview image when the view unloads.
            SnapshotPath = null;
        }

        public void ShowSnapshotTakenIndication(string path)
        {
            var snapshotImage = new BitmapImage();
            snapshotImage.BeginInit();
            // The Uri constructor rejects relative strings, so the path must be absolute.
            snapshotImage.UriSource = new Uri(path);
            // OnLoad reads the whole image during EndInit, so the file is not held open
            // afterwards. Freeze then makes the bitmap immutable, so it can be used from other
            // threads.
            snapshotImage.CacheOption = BitmapCacheOption.OnLoad;
            snapshotImage.EndInit();
            snapshotImage.Freeze();

            SnapshotPath = snapshotImage;
        }

        public void TakeSnapshot(string path)
        {
            // Only stores the requested target path; nothing is captured in this method.
            SaveSnapshotToPath = path;
        }

        public void SnapshotCompleted(string path)
        {
            // Asks the result service for a presenter for this view model, passing true, and shows
            // the saved file path through it.
            ISnapshotResultPresenter presenter = snapshotResultService.GetPresenter(this, true);
            presenter.ShowResult(path);
        }

        protected override void NotifyCapabilitiesUpdated(Capabilities capabilities)
        {
            // The orientation is set first, and its setter notifies all properties so the
            // stretching and dewarp getters refresh. hasZoomSupport must be stored before
            // IsUsingMechanicalPtz is assigned, because that setter copies it into the command
            // object.
            TiltOrientation = ConvertTiltOrientation(capabilities.TiltOrientation);
            hasZoomSupport = capabilities.HasZoomSupport;

            HasPtzSupport = capabilities.HasPtzSupport;
            IsUsingMechanicalPtz = HasPtzSupport;

            // The command object then receives the raw capability flags and the camera's video
            // source index directly, independent of the setter above.
            mechanicalPtzCommands.HasPtzSupport = capabilities.HasPtzSupport;
            mechanicalPtzCommands.HasZoomSupport = capabilities.HasZoomSupport;
            mechanicalPtzCommands.VideoSourceIndex = Camera.VideoSourceIndex;
        }

        private static TiltOrientation ConvertTiltOrientation(Services.Components.CameraCapabilities.TiltOrientation tiltOrientation)
        {
            // Maps the capability service's orientation to the dewarp orientation. Any value other
            // than the three listed becomes Default, which turns off dewarp support and lets
            // stretching apply.
            switch (tiltOrientation)
            {
                case Services.Components.CameraCapabilities.TiltOrientation.AllDirections:
                    return TiltOrientation.AllDirections;

                case Services.Components.CameraCapabilities.TiltOrientation.UpDown:
                    return TiltOrientation.UpDown;

                case Services.Components.CameraCapabilities.TiltOrientation.LeftRight:
                    return TiltOrientation.LeftRight;

                default:
                    return TiltOrientation.Default;
            }
        }

        private bool ZoomInKeyPressed()
        {
            // Each key handler acts only in mechanical PTZ mode and returns true only when a
            // command was sent, otherwise false.
            if (IsUsingMechanicalPtz)
            {
                if (View != null)
                {
                    // Gives the view element both logical and keyboard focus before sending a zoom
                    // step of +ZoomStep.
                    var uiElement = (UIElement)View.Element;
                    uiElement.Focus();
                    Keyboard.Focus(uiElement);
                }
                mechanicalPtzCommands.ZoomCommand.Execute(ZoomStep);
                return true;
            }
            return false;
        }

        private bool ZoomOutKeyPressed()
        {
            if (IsUsingMechanicalPtz)
            {
                var uiElement = (UIElement)View.Element;
                uiElement.Focus();
                // Zoom out sends the negative step, so each key press sends -1000.
                mechanicalPtzCommands.ZoomCommand.Execute(-ZoomStep);
                return true;
            }
            return false;
        }

        private bool DirectionKeyPressed(PtzDirection direction)
        {
            if (IsUsingMechanicalPtz)
            {
                var uiElement = (UIElement)View.Element;
                uiElement.Focus();
                // Sends the pressed arrow as a PtzDirection; for example, the Up arrow sends
                // PtzDirection.Up.
                mechanicalPtzCommands.PanTiltCommand.Execute(direction);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same test as IsDewarpEffectSupported and is read only by the IsStretchingVideo
        /// getter.
        /// </summary>
        private bool IsOverviewView()
        {
            return TiltOrientation != TiltOrientation.Default;
        }
    }
}
