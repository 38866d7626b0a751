/*
 * Runs the live view. It builds a video control view model for the selected camera, exposes
 * commands and state for snapshots, split view and layout, and keeps the joystick, PTZ preset and
 * light controls on the same camera. CreateViewModelForSelectedCamera is the central step: it runs
 * on selection changes, quality changes, load, the F11 split view and render tier changes.
 * OnLoaded and OnUnloaded pair up the F11 listener, the power and render tier handlers, and
 * joystick sending. Joystick buttons 4 and 5 step through the cameras, and streaming is stopped
 * and restarted around full screen and rendering changes.
 */
namespace CameraCompanion.LiveView.Private
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using LantaRia;
    using CameraCompanion.ApplicationStartup.AutoStart;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.Snapshot;
    using CameraCompanion.Components.Snapshot;
    using CameraCompanion.LiveView.FullScreen;
    using CameraCompanion.LiveView.FullScreen.Split;
    using CameraCompanion.LiveView.Joystick;
    using CameraCompanion.LiveView.Light;
    using CameraCompanion.LiveView.MechanicalPtz;
    using CameraCompanion.LiveView.Thumbnails;
    using CameraCompanion.LogIn;
    using CameraCompanion.Media.Audio;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Recordings.Playback;
    using global::Common.Help;
    using global::Common.KeyboardManagement;
    using global::Common.Settings;

    [SingleInstance]
    internal class LiveViewControlViewModel : ViewModelBase, ILiveViewControlViewModel
    {
        /// <summary>
        /// These match the first two indexes CameraJoystickService forwards, because 0 to 3 are
        /// used for presets there.
        /// </summary>
        private const int PreviousCameraButtonIndex = 4;
        private const int NextCameraButtonIndex = 5;
        private readonly ICameraSelectionControlHeightLiveViewSetting selectionControlHeightSetting;

        private readonly ICommand takeSnapshotCommand;

        private readonly ICommand splitViewCommand;

        private readonly ICommand saveSelectionControlHeightCommand;

        private readonly ICommandManagerObserver commandManagerObserver;

        private readonly ILightControlViewModel lightControlViewModel;

        private readonly ISplitViewWindowViewModel splitViewWindowViewModel;

        private readonly ISelectedLiveCameraService selectedLiveCameraService;

        private readonly ILiveCamerasService liveCamerasService;

        private readonly IPtzPresetsControlViewModel ptzPresetsControlViewModel;

        private readonly ISnapshotFileNamer snapshotFileNamer;

        private readonly IViewService viewService;

        private readonly IStartInFullScreenSetting autoStartFullScreenSetting;

        private readonly ILiveViewVolumeIndicatorViewModel volumeIndicatorControlViewModel;

        private readonly PropertyObserver<IVolumeIndicatorControlViewModel> volumePropertyObserver;

        private readonly ILogOutService logOutService;

        private readonly ICameraJoystickService cameraJoystickService;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;

        private readonly IGlobalKeyboardService globalKeyboardService;

        /// <summary>
        /// Registered with the global keyboard service on load to open split view, and removed
        /// again on unload.
        /// </summary>
        private readonly KeyGesture fullScreenKey = new KeyGesture(Key.F11);

        private readonly Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlViewModelProvider;

        /// <summary>
        /// Replaced each time a video view model is created, so only the current one's state
        /// changes are observed.
        /// </summary>
        private PropertyObserver<IMainVideoControlViewModel> propertyObserver;

        /// <summary>
        /// Set after the first OnLoaded, so auto start in full screen can happen at most once for
        /// this instance.
        /// </summary>
        private bool isInitalLoaded;

        /// <summary>
        /// True only while the full screen dialog call runs; joystick camera stepping is ignored
        /// during that time.
        /// </summary>
        private bool isFullScreenModeShowing;

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Old code revise when possible.")]
        public LiveViewControlViewModel(
            ISelectedLiveCameraService selectedLiveCameraService,
            ILiveCamerasService liveCamerasService,
            IPtzPresetsControlViewModel ptzPresetsControlViewModel,
            IViewService viewService,
            ISnapshotFileNamer snapshotFileNamer,
            ICommandManagerObserver commandManagerObserver,
            ICameraSelectionControlHeightLiveViewSetting selectionControlHeight,
            Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider,
            ISplitViewWindowViewModel splitViewWindowViewModel,
            IStartInFullScreenSetting autoStartFullScreenSetting,
            ILiveViewVolumeIndicatorViewModel volumeIndicatorControlViewModel,
            ILightControlViewModel lightControlViewModel,
            ILogOutService logOutService,
            ICameraJoystickService cameraJoystickService,
            IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting,
            IGlobalKeyboardService globalKeyboardService)
        {
            this.selectedLiveCameraService = selectedLiveCameraService;
            this.liveCamerasService = liveCamerasService;
            this.ptzPresetsControlViewModel = ptzPresetsControlViewModel;
            this.viewService = viewService;
            this.snapshotFileNamer = snapshotFileNamer;
            this.commandManagerObserver = commandManagerObserver;
            this.selectionControlHeightSetting = selectionControlHeight;
            this.splitViewWindowViewModel = splitViewWindowViewModel;
            this.autoStartFullScreenSetting = autoStartFullScreenSetting;
            this.volumeIndicatorControlViewModel = volumeIndicatorControlViewModel;
            this.lightControlViewModel = lightControlViewModel;
            this.logOutService = logOutService;
            this.cameraJoystickService = cameraJoystickService;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            this.globalKeyboardService = globalKeyboardService;

            this.videoControlViewModelProvider = videoControlProvider;

            // Every selection change rebuilds the video view model, and the rebuild also moves the
            // joystick and light control to the new camera.
            selectedLiveCameraService.CameraSelectionChanged += (o, s) =>
            {
                this.CreateViewModelForSelectedCamera(selectedLiveCameraService.SelectedCamera);
            };

            this.takeSnapshotCommand = new RelayCommand(this.TakeSnaphot);
            // The split view command is enabled only when at least one live camera exists.
            this.splitViewCommand = new RelayCommand(this.ShowSplitView, this.CanShowSplitView);
            this.saveSelectionControlHeightCommand = new RelayCommand(this.SaveCameraSelectionControlHeight);

            // Reads the field assigned above, so this line must stay after that assignment; volume
            // changes are then copied onto the current video view model.
            this.volumePropertyObserver = new PropertyObserver<IVolumeIndicatorControlViewModel>(this.VolumeIndicatorControlViewModel);
            this.volumePropertyObserver.RegisterHandler(viewModel => viewModel.Volume, this.UpdateVolume);
            this.LoadCameraSelectionControlHeight();
            // Raises change notifications for all properties whenever the command manager observer
            // fires, so computed values such as CanTakeSnapshot are read again.
            this.commandManagerObserver.RegisterHandler(this.NotifyAllPropertiesChanged);
            this.cameraJoystickService.JoystickButtonDown += this.OnJoystickButtonDown;
        }

        /// <summary>
        /// The setting stores a plain number, and LoadCameraSelectionControlHeight restores it with
        /// the GridLength(double) constructor, which gives a pixel height.
        /// </summary>
        public GridLength CameraSelectionControlHeight { get => this.Get<GridLength>(); set => this.Set<GridLength>(value); }

        public ICommand SaveSelectionControlHeightCommand => this.saveSelectionControlHeightCommand;

        public HelpId HelpId => HelpId.Overview;

        public IMainVideoControlViewModel VideoControlViewModel
        {
            get => this.Get<IMainVideoControlViewModel>();
            private set => this.Set<IMainVideoControlViewModel>(value);
        }

        public ILiveViewVolumeIndicatorViewModel VolumeIndicatorControlViewModel => this.volumeIndicatorControlViewModel;

        public ICommand TakeSnapshotCommand => this.takeSnapshotCommand;

        public ICommand SplitViewCommand => this.splitViewCommand;

        public IPtzPresetsControlViewModel PtzPresetsControlViewModel => this.ptzPresetsControlViewModel;

        public ILightControlViewModel LightControlViewModel => this.lightControlViewModel;

        /// <summary>
        /// Returns an empty string when no camera is selected.
        /// </summary>
        public string CurrentName => this.selectedLiveCameraService.SelectedCamera == null ? string.Empty : this.selectedLiveCameraService.SelectedCamera.Name;

        /// <summary>
        /// The getter reads the persisted setting, so the early return compares the new value with
        /// what is stored, not with the base class value.
        /// </summary>
        public bool IsHighQualitySelected
        {
            get => this.preferHigherQualityVideoSetting.Value;
            set
            {
                if (this.IsHighQualitySelected == value)
                {
                    return;
                }

                this.Set(value);
                this.preferHigherQualityVideoSetting.Value = value;
                // Rebuilding is what applies the new choice: High stream quality when true, Low
                // when false.
                this.CreateViewModelForSelectedCamera(this.selectedLiveCameraService.SelectedCamera);
            }
        }

        public string QualityToggleText => Properties.Resources.ContextMenu_QualityToggle;

        public bool CanStretch => this.VideoControlViewModel != null && this.liveCamerasService.Cameras.Any();

        /// <summary>
        /// A snapshot needs a video view model, at least one camera and a stream in the Playing
        /// state; the property observer re-evaluates this when ActualState changes.
        /// </summary>
        public bool CanTakeSnapshot => this.VideoControlViewModel != null
                                        && this.liveCamerasService.Cameras.Any()
                                        && this.VideoControlViewModel.ActualState == ActualState.Playing;

        /// <summary>
        /// Collapsed when there is no video view model or its stream has no audio.
        /// </summary>
        public Visibility AudioControlVisibility
        {
            get
            {
                if (this.VideoControlViewModel == null)
                {
                    return Visibility.Collapsed;
                }

                if (!this.VideoControlViewModel.HasAudio)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // F11 opens split view from anywhere, and ShowSplitView stops and restarts streaming
            // around the full screen window.
            this.globalKeyboardService.RegisterKeyListener(this.fullScreenKey, () =>
                                                                                {
                                                                                    this.ShowSplitView();
                                                                                    return true;
                                                                                });

            // These static events keep a reference to this instance until OnUnloaded removes the
            // handlers.
            Microsoft.Win32.SystemEvents.PowerModeChanged += this.PowerModeChanged;
            RenderCapability.TierChanged += this.RenderCapabilityTierChanged;

            // Full screen starts automatically only on the first load and only if the user has
            // never logged out, so coming back after a logout shows the normal view.
            if ((this.autoStartFullScreenSetting.Value) && !this.isInitalLoaded && !this.logOutService.HasLoggedOutAtLeastOnce)
            {
                this.ShowFullScreenWindow();
            }

            this.isInitalLoaded = true;

            // Points the joystick, PTZ presets and light control at the current selection before
            // the video view model is built.
            this.cameraJoystickService.SetCamera(this.selectedLiveCameraService.SelectedCamera);
            this.ptzPresetsControlViewModel.UpdatePtzCapabilities(this.selectedLiveCameraService.SelectedCamera);
            this.LightControlViewModel.UpdateCameraAsync(this.selectedLiveCameraService.SelectedCamera).FailOnFaulted();

            this.IsHighQualitySelected = this.preferHigherQualityVideoSetting.Value;
            this.CreateViewModelForSelectedCamera(this.selectedLiveCameraService.SelectedCamera);
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            this.globalKeyboardService.UnregisterKeyListener(this.fullScreenKey);
            // Cancels joystick sending, so joystick moves no longer reach a camera while this view
            // is unloaded.
            this.cameraJoystickService.DeactivateJoystickSetCamera();
            Microsoft.Win32.SystemEvents.PowerModeChanged -= this.PowerModeChanged;
            RenderCapability.TierChanged -= this.RenderCapabilityTierChanged;
        }

        private void OnJoystickButtonDown(object sender, JoystickButtonDownEventArgs joystickButtonDownEventArgs)
        {
            // Stepping needs at least two cameras and is blocked while full screen is showing.
            if (!this.CanExecuteStepping())
            {
                return;
            }

            if (joystickButtonDownEventArgs.ButtonIndex == PreviousCameraButtonIndex)
            {
                this.selectedLiveCameraService.SelectPreviousCamera();
            }
            else if (joystickButtonDownEventArgs.ButtonIndex == NextCameraButtonIndex)
            {
                this.selectedLiveCameraService.SelectNextCamera();
            }
        }

        private void SaveCameraSelectionControlHeight()
        {
            // Only the numeric value of the GridLength is saved, not its unit type.
            this.selectionControlHeightSetting.Value = this.CameraSelectionControlHeight.Value;
        }

        private void LoadCameraSelectionControlHeight()
        {
            this.CameraSelectionControlHeight = new GridLength(this.selectionControlHeightSetting.Value);
        }

        /// <summary>
        /// A null camera clears the video view model and returns without changing the joystick, PTZ
        /// or light state.
        /// </summary>
        private void CreateViewModelForSelectedCamera(Camera camera)
        {
            if (camera == null)
            {
                this.VideoControlViewModel = null;
                return;
            }

            // Must run before the parameters are built, because HasPtzSupport is read from the
            // presets view model it updates.
            this.ptzPresetsControlViewModel.UpdatePtzCapabilities(camera);
            StreamProfileQuality streamQuality = this.IsHighQualitySelected ? StreamProfileQuality.High : StreamProfileQuality.Low;
            var parameters = new VideoControlViewModelParameters(camera, streamQuality, this.ptzPresetsControlViewModel.HasPtzSupport, isFullScreen: false, isPlayback: false, isAudioSupportedOverride: false);
            this.VideoControlViewModel = this.videoControlViewModelProvider(parameters);
            this.VideoControlViewModel.IsStretchingVideo = false;
            // Copies the current indicator volume, so a new view model starts at the level the
            // user already set.
            this.VideoControlViewModel.Volume = this.VolumeIndicatorControlViewModel.Volume;
            this.VideoControlViewModel.QualityMode = H264QualityMode.Smooth;

            // The old observer is dropped; the new one raises all property changes again when the
            // playback state or audio presence changes, which refreshes CanTakeSnapshot and
            // AudioControlVisibility.
            this.propertyObserver = new PropertyObserver<IMainVideoControlViewModel>(this.VideoControlViewModel);
            this.propertyObserver.RegisterHandler(viewModel => viewModel.ActualState, this.NotifyStateChanged);
            this.propertyObserver.RegisterHandler(viewModel => viewModel.HasAudio, this.NotifyStateChanged);
            this.NotifyAllPropertiesChanged();

            // SetCamera cancels the previous camera's joystick senders before starting new ones
            // for this camera.
            this.cameraJoystickService.SetCamera(this.selectedLiveCameraService.SelectedCamera);
            this.LightControlViewModel.UpdateCameraAsync(this.selectedLiveCameraService.SelectedCamera).FailOnFaulted();
        }

        private void TakeSnaphot()
        {
            Log.Info("ControlEvent - Take snapshot");
            if (this.VideoControlViewModel != null)
            {
                // The file name comes from the selected camera's name, passed to the snapshot
                // namer.
                string snapshotFilePath = this.snapshotFileNamer.CreateSnapshotFilePath(this.selectedLiveCameraService.SelectedCamera.Name);
                this.VideoControlViewModel.TakeSnapshot(snapshotFilePath);
            }
        }

        private void ShowSplitView()
        {
            Log.Info("ControlEvent - Show split view");
            // ReuseControl is set on the outgoing view model before streaming stops; after the
            // full screen call returns, a new view model is built and the flag is cleared on that
            // new one.
            if (this.VideoControlViewModel != null)
            {
                this.VideoControlViewModel.ReuseControl = true;
            }

            this.StopStreaming();

            this.ShowFullScreenWindow();

            this.CreateViewModelForSelectedCamera(this.selectedLiveCameraService.SelectedCamera);

            this.StartStreaming();

            if (this.VideoControlViewModel != null)
            {
                this.VideoControlViewModel.ReuseControl = false;
            }
        }

        /// <summary>
        /// Joystick sending is cancelled for the length of the dialog call; afterwards the light
        /// control and the joystick are pointed at whichever camera is selected then.
        /// </summary>
        private void ShowFullScreenWindow()
        {
            this.cameraJoystickService.DeactivateJoystickSetCamera();

            this.isFullScreenModeShowing = true;
            this.viewService.ShowDialog<FullScreenWindow>(this, this.splitViewWindowViewModel);
            this.LightControlViewModel.UpdateCameraAsync(this.selectedLiveCameraService.SelectedCamera).FailOnFaulted();

            this.cameraJoystickService.SetCamera(this.selectedLiveCameraService.SelectedCamera);
            this.isFullScreenModeShowing = false;
        }

        private bool CanShowSplitView()
        {
            return this.liveCamerasService.Cameras.Count > 0;
        }

        private bool CanExecuteStepping()
        {
            return !this.isFullScreenModeShowing && this.liveCamerasService.Cameras.Count > 1;
        }

        /// <summary>
        /// Both streaming helpers do nothing when no video view model exists, so the live cameras
        /// service is started or stopped only together with one.
        /// </summary>
        private void StartStreaming()
        {
            if (this.VideoControlViewModel != null)
            {
                this.VideoControlViewModel.IsStreamingEnabled = true;
                this.liveCamerasService.StartStreaming();
            }
        }

        private void StopStreaming()
        {
            if (this.VideoControlViewModel != null)
            {
                this.VideoControlViewModel.IsStreamingEnabled = false;
                this.liveCamerasService.StopStreaming();
            }
        }

        private void PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs eventArgs)
        {
            // On resume, streaming restarts only when the split view window is not loaded; on
            // suspend, the current video control is marked for reuse.
            if (eventArgs.Mode == Microsoft.Win32.PowerModes.Resume && this.splitViewWindowViewModel.IsLoaded == false)
            {
                this.StartStreaming();
            }
            else if (eventArgs.Mode == Microsoft.Win32.PowerModes.Suspend && this.VideoControlViewModel != null)
            {
                this.VideoControlViewModel.ReuseControl = true;
            }
        }

        private void NotifyStateChanged(IMainVideoControlViewModel videoControlViewModel)
        {
            this.NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Called by volumePropertyObserver; it does nothing while there is no video view model,
        /// and a later rebuild copies the volume anyway.
        /// </summary>
        private void UpdateVolume(IVolumeIndicatorControlViewModel viewModel)
        {
            if (this.VideoControlViewModel != null)
            {
                this.VideoControlViewModel.Volume = this.VolumeIndicatorControlViewModel.Volume;
            }
        }

        /// <summary>
        /// A rendering tier change rebuilds the video view model between a stop and a start of
        /// streaming.
        /// </summary>
        private void RenderCapabilityTierChanged(object sender, EventArgs e)
        {
            Log.Info("Render capability tier changed. Restarting streams.");

            this.StopStreaming();
            this.CreateViewModelForSelectedCamera(this.selectedLiveCameraService.SelectedCamera);
            this.StartStreaming();
        }
    }
}
