/*
 * Backs one cell of the full-screen split view. It lists each camera from the camera service, plus
 * an empty placeholder, as selectable entries and builds a video control view model for the
 * selected one. The constructor picks the initial camera or falls back to the placeholder. Later
 * selection changes raised by the collection go through HandleCameraSelected into
 * CreateVideoControlViewModelAsync, which replaces the video view model and refreshes PTZ,
 * joystick, volume and light state. OnLoadedAsync must run before the first video view model
 * exists, and mouse moves and context-menu changes drive the shared cursor handler's hide timer.
 */
namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Cameras;
    using CameraCompanion.LiveView.FullScreen.Private;
    using CameraCompanion.LiveView.Light;
    using CameraCompanion.LiveView.MechanicalPtz;
    using CameraCompanion.LiveView.Private;
    using CameraCompanion.Media.Audio;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.Video;

    internal class SplitItemControlViewModel : ViewModelBase, ISplitItemControlViewModel
    {
        private readonly ICommand mouseMoveCommand;
        private readonly ICameraService cameraService;
        private readonly IMouseCursorHandler mouseCursorHandler;
        private readonly StreamProfileQuality quality;
        private readonly SelectableCollection<ISelectableCameraViewModel> selectableCameras;
        private readonly IPtzPresetsControlViewModel ptzPresetsControlViewModel;
        private readonly ILightControlViewModel lightControlViewModel;
        private readonly Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider;
        private readonly Joystick.ICameraJoystickService cameraJoystickService;
        private readonly IFullScreenSettingsService fullScreenSettingsService;
        private readonly ILiveViewVolumeIndicatorViewModel volumeIndicatorViewModel;
        private readonly IVideoStretchSetting videoStretchSetting;
        private readonly IResolutionFormatLookup resolutionFormat;
        /// <summary>
        /// Position from the previous mouse-move event, relative to View.Element; the cursor is
        /// shown again only when a new event reports a different point.
        /// </summary>
        private Point lastMousePosition;

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Fix when appropriate")]
        public SplitItemControlViewModel(SplitItemParameters parameters,
            ICameraService cameraService,
            IMouseCursorHandler mouseCursorHandler,
            Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider,
            Func<Cameras.Camera, ISelectableCameraViewModel> selectableCameraProvider,
            IPtzPresetsControlViewModel ptzPresetsControlViewModel,
            ILightControlViewModel lightControlViewModel,
            Joystick.ICameraJoystickService cameraJoystickService,
            IFullScreenSettingsService fullScreenSettingsService,
            ILiveViewVolumeIndicatorViewModel volumeIndicatorViewModel,
            IVideoStretchSetting videoStretchSetting,
            IResolutionFormatLookup resolutionFormat)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            this.cameraService = cameraService;
            this.mouseCursorHandler = mouseCursorHandler;
            this.videoControlProvider = videoControlProvider;
            this.ptzPresetsControlViewModel = ptzPresetsControlViewModel;
            this.lightControlViewModel = lightControlViewModel;
            this.cameraJoystickService = cameraJoystickService;
            this.fullScreenSettingsService = fullScreenSettingsService;
            this.volumeIndicatorViewModel = volumeIndicatorViewModel;
            this.videoStretchSetting = videoStretchSetting;
            this.resolutionFormat = resolutionFormat;

            quality = parameters.Quality;
            FullScreenWindowCommands = parameters.Commands;

            // The command argument is cast with 'as', so anything other than MouseEventArgs
            // becomes null and ShowMouseCursor ignores it.
            mouseMoveCommand = new RelayCommand(p =>
            {
                ShowMouseCursor(p as MouseEventArgs);
            });

            var cameraModels = new List<ISelectableCameraViewModel>();

            foreach (var camera in cameraService.Cameras)
            {
                var isSelected = false;

                // With no initial camera nothing is flagged here, and the placeholder added below
                // takes the selection.
                if (parameters.InitialCamera != null)
                {
                    isSelected = parameters.InitialCamera.Equals(camera);
                }

                var cameraModel = selectableCameraProvider(camera);
                cameraModel.IsSelected = isSelected;
                cameraModels.Add(cameraModel);

                // If several cameras equal the initial camera, each keeps IsSelected true and the
                // last one becomes SelectedCamera.
                if (isSelected)
                {
                    SelectedCamera = cameraModel;
                }
            }

            // The EmptyCamera entry is always appended last, so the list holds one more entry than
            // CameraCount; selecting it clears the cell's video.
            var emptyCameraModel = selectableCameraProvider(new EmptyCamera());
            cameraModels.Add(emptyCameraModel);

            if (SelectedCamera == null)
            {
                SelectedCamera = emptyCameraModel;
                emptyCameraModel.IsSelected = true;
            }

            // The handler is attached only after the initial IsSelected flags are set, so those
            // assignments cannot reach HandleCameraSelected and start a video rebuild.
            selectableCameras = new SelectableCollection<ISelectableCameraViewModel>(cameraModels);
            selectableCameras.SelectionChanged += HandleCameraSelected;
        }

        /// <summary>
        /// SelectedCamera is set in the constructor, either to a matching camera or to the
        /// placeholder, so this does not dereference null after construction.
        /// </summary>
        public Camera Camera => SelectedCamera.Camera;

        public ICommand MouseMoveCommand => mouseMoveCommand;

        public IMainVideoControlViewModel VideoControlViewModel
        {
            get => Get<IMainVideoControlViewModel>(nameof(VideoControlViewModel));
            private set => Set(value, nameof(VideoControlViewModel));
        }

        public IEnumerable<ISelectableCameraViewModel> SelectableCameras => selectableCameras;

        public bool IsFullScreenContextMenuOpen
        {
            get => Get<bool>();
            set
            {
                // Each assignment toggles the hide-cursor timer: a running timer is stopped,
                // otherwise it is started.
                UpdateMouseCursorState();

                if (value)
                {
                    // The light refresh is not awaited; its task is handed to FailOnFaulted.
                    LightControlViewModel.UpdateCameraAsync(Camera).FailOnFaulted();

                    // Opening the menu on a real camera stores a 1x1 split holding just that
                    // camera as the saved full-screen layout.
                    if (Camera is EmptyCamera == false)
                    {
                        fullScreenSettingsService.SaveSplitConfiguration(
                            new List<Camera> { Camera },
                            rows: 1,
                            columns: 1);
                    }
                }
            }
        }

        public ISelectableCameraViewModel SelectedCamera
        {
            get => Get<ISelectableCameraViewModel>();
            private set => Set(value);
        }

        public FullScreenWindowCommands FullScreenWindowCommands { get; private set; }

        public bool IsStretchingVideo
        {
            get => Get<bool>();
            set
            {
                if (VideoControlViewModel != null)
                {
                    // Corridor or panorama resolutions are never stretched: with value true and a
                    // panorama resolution the video gets false, while the requested value is still
                    // stored below.
                    VideoControlViewModel.IsStretchingVideo = !resolutionFormat.IsCorridorOrPanorama(VideoControlViewModel.Resolution) && value;
                }

                Set(value);
            }
        }

        public Visibility HighQualityOptionVisibility
        {
            get
            {
                // Only the 1x1 and 2x2 layouts offer the high-quality option.
                if (FullScreenWindowCommands.IsSingleCameraChecked || FullScreenWindowCommands.IsTwoByTwoChecked)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public IPtzPresetsControlViewModel PtzPresetsControlViewModel => ptzPresetsControlViewModel;

        public ILightControlViewModel LightControlViewModel => lightControlViewModel;

        /// <summary>
        /// Counts only service cameras, not the placeholder entry in SelectableCameras.
        /// </summary>
        public int CameraCount => cameraService.Cameras.Count;

        public string QualityToggleText => Properties.Resources.ContextMenu_QualityToggle;

        public override async Task OnLoadedAsync()
        {
            if (SelectedCamera != null)
            {
                // For the placeholder this only clears VideoControlViewModel.
                await CreateVideoControlViewModelAsync(SelectedCamera.Camera);
            }

            // Reapplied through the property after creation because
            // CreateVideoControlViewModelAsync sets the raw setting without the corridor/panorama
            // rule.
            IsStretchingVideo = videoStretchSetting.Value;
        }

        public void StartStreaming()
        {
            // Null while the placeholder is selected or before OnLoadedAsync has run.
            if (VideoControlViewModel != null)
            {
                VideoControlViewModel.IsStreamingEnabled = true;
            }
        }

        private void ShowMouseCursor(MouseEventArgs mouseEventArgs)
        {
            if (mouseEventArgs == null)
            {
                return;
            }

            Point position = mouseEventArgs.GetPosition(View.Element);

            if (lastMousePosition != position)
            {
                mouseCursorHandler.ShowMouseCursor();
            }

            lastMousePosition = position;
        }

        private void UpdateMouseCursorState()
        {
            if (mouseCursorHandler.IsTimerActive())
            {
                mouseCursorHandler.StopHideCursorTimer();
                return;
            }

            mouseCursorHandler.StartHideCursorTimer();
        }

        private void HandleCameraSelected(object sender, EventArgs eventArgs)
        {
            // The newly chosen entry is the flagged one that is not the current SelectedCamera;
            // First throws if no such entry exists, so the event must only arrive after a
            // different entry became selected.
            var selected = ((SelectableCollection<ISelectableCameraViewModel>)sender).First(camera => camera.IsSelected && camera != SelectedCamera);

            // Clearing the other flags leaves only the chosen entry selected before SelectedCamera
            // switches.
            UnselectAllOtherCameras(selected);

            SelectedCamera = selected;

            // Not awaited, since event handlers return void; the task goes to FailOnFaulted.
            CreateVideoControlViewModelAsync(selected.Camera).FailOnFaulted();
        }

        private async Task CreateVideoControlViewModelAsync(Camera camera)
        {
            // Cleared first so the view drops the old video even when the new camera is the
            // placeholder, which returns right after.
            VideoControlViewModel = null;

            if (camera is EmptyCamera)
            {
                return;
            }

            // PTZ capabilities must be updated before HasPtzSupport is read for the parameters
            // below.
            ptzPresetsControlViewModel.UpdatePtzCapabilities(camera);

            // Only the single-camera layout plays audio and gets joystick control; every cell of a
            // larger grid is muted.
            var shouldMute = FullScreenWindowCommands.IsSingleCameraChecked == false;

            if (FullScreenWindowCommands.IsSingleCameraChecked)
            {
                cameraJoystickService.SetCamera(camera);
            }

            var videoControlParameters = new VideoControlViewModelParameters(
                camera,
                quality,
                ptzPresetsControlViewModel.HasPtzSupport,
                shouldMute,
                true,
                false);

            VideoControlViewModel = videoControlProvider(videoControlParameters);
            VideoControlViewModel.IsStretchingVideo = videoStretchSetting.Value;
            // Volume is 0 when the layout mutes or the shared indicator is muted, otherwise the
            // indicator's volume is copied.
            if (shouldMute || volumeIndicatorViewModel.IsMuted)
            {
                VideoControlViewModel.Volume = 0;
            }
            else
            {
                VideoControlViewModel.Volume = volumeIndicatorViewModel.Volume;
            }

            // Camera reads SelectedCamera, which both callers set before this runs, so it matches
            // the camera argument.
            await lightControlViewModel.UpdateCameraAsync(Camera);
        }

        private void UnselectAllOtherCameras(ISelectableCameraViewModel selectableCamera)
        {
            foreach (var item in selectableCameras)
            {
                if (item != selectableCamera)
                {
                    item.IsSelected = false;
                }
            }
        }
    }
}
