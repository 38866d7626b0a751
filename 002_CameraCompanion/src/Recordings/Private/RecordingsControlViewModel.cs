/*
 * Ties the recordings screen together by holding its child view models and keeping them in step.
 * Camera additions, reorders, removals and updates go to both the camera selection and the
 * timeline. Property observers on the main playback control (HasAudio) and the playback toolbar
 * (IsPlaying, SpeedRatio) call NotifyAllPropertiesChanged so the computed visibility properties
 * are read again. They also push the volume to the video control, which is muted whenever the
 * speed ratio differs from the default. The camera selection height is loaded from a setting
 * during construction and written back through a command, and timeline zoom and aggregation are
 * reset on log out.
 */
namespace CameraCompanion.Recordings.Private {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using ApplicationWindow.Workspace;
    using Cameras;
    using global::Common.Help;
    using Export;
    using Investigation;
    using FrameByFrameDialog = CameraCompanion.Components.Recordings.FrameByFrame.FrameByFrameDialog;
    using LogIn;
    using Media.Audio;
    using Thumbnails;
    using Timeline;
    using ToolBar;

    [SingleInstance]
    internal class RecordingsControlViewModel : ViewModelBase, IRecordingsControlViewModel {
        private readonly PropertyObserver<IMainPlaybackControlViewModel> propertyObserver;
        private readonly IPlaybackPositionViewModel playbackPositionViewModel;
        private readonly IExportViewModel exportViewModel;
        private readonly ICameraSelectionControlHeightRecordingsSetting selectionControlHeightSetting;
        private readonly IViewService viewService;
        private readonly IFrameByFrameDialogViewModel frameByFrameDialogViewModel;
        private readonly IRecordingsVolumeIndicatorViewModel volumeIndicatorControlViewModel;
        private readonly PropertyObserver<IVolumeIndicatorControlViewModel> volumePropertyObserver;
        /// <summary>
        /// Two observers watch the same toolbar: this one refreshes the visibility properties on
        /// IsPlaying or SpeedRatio changes, while the next one only adjusts the volume on
        /// SpeedRatio changes.
        /// </summary>
        private readonly PropertyObserver<IPlaybackToolBarViewModel> playbackStatePropertiesObserver;
        private readonly PropertyObserver<IPlaybackToolBarViewModel> speedRatioPropertyObserver;

        /// <summary>
        /// The observers are created after the fields and properties are assigned because each one
        /// is built from a property read here, such as PlaybackControlViewModel or
        /// VolumeIndicatorControlViewModel, which would still be null before the assignments above.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Existing code when enabling rule, fix when appropriate.")]
        public RecordingsControlViewModel(IDatePickerControlViewModel datePickerControlViewModel, IMainPlaybackControlViewModel playbackControlViewModel, ICameraSelectionControlViewModel cameraSelectionControlViewModel, ITimelineControlViewModel timelineControlViewModel, IPlaybackToolBarViewModel playbackToolBarViewModel, IPlaybackPositionViewModel playbackPositionViewModel, IExportViewModel exportViewModel, ICameraSelectionControlHeightRecordingsSetting selectionControlHeightSetting, IViewService viewService, IFrameByFrameDialogViewModel frameByFrameDialogViewModel, IRecordingsVolumeIndicatorViewModel volumeIndicatorControlViewModel, ILogOutService logOutService) {
            this.DatePickerControlViewModel = datePickerControlViewModel;
            this.PlaybackControlViewModel = playbackControlViewModel;
            this.CameraSelectionControlViewModel = cameraSelectionControlViewModel;
            this.TimelineControlViewModel = timelineControlViewModel;
            this.PlaybackToolBarViewModel = playbackToolBarViewModel;
            this.playbackPositionViewModel = playbackPositionViewModel;
            this.exportViewModel = exportViewModel;
            this.selectionControlHeightSetting = selectionControlHeightSetting;
            this.viewService = viewService;
            this.frameByFrameDialogViewModel = frameByFrameDialogViewModel;
            this.volumeIndicatorControlViewModel = volumeIndicatorControlViewModel;

            // The frame-step command is enabled only while the playback control reports it can
            // take a snapshot.
            this.ShowFrameStepCommand = new RelayCommand(this.OpenFrameByFrameDialog, this.CanOpenFrameByFrameDialog);
            this.SaveSelectionControlHeightCommand = new RelayCommand(this.SaveCameraSelectionControlHeight);

            this.propertyObserver = new PropertyObserver<IMainPlaybackControlViewModel>(this.PlaybackControlViewModel);
            // A HasAudio change refreshes every property, so AudioControlVisibility is read again
            // and, when audio exists, pushes the current volume to the video control.
            this.propertyObserver.RegisterHandler(viewModel => viewModel.HasAudio, vm => this.NotifyAllPropertiesChanged());

            // Runs after the commands exist so that SaveSelectionControlHeightCommand can later
            // write back the height set here.
            this.LoadCameraSelectionControlHeight();

            this.volumePropertyObserver = new PropertyObserver<IVolumeIndicatorControlViewModel>(this.VolumeIndicatorControlViewModel);
            // Any volume change on the indicator goes to the video control through UpdateVolume,
            // which still mutes at non-default speeds.
            this.volumePropertyObserver.RegisterHandler(viewModel => viewModel.Volume, this.UpdateVolume);

            this.speedRatioPropertyObserver = new PropertyObserver<IPlaybackToolBarViewModel>(this.PlaybackToolBarViewModel);
            // Switching the speed away from the default mutes playback, and switching back
            // restores the indicator's volume.
            this.speedRatioPropertyObserver.RegisterHandler(viewModel => viewModel.SpeedRatio, this.TogglePlaybackVolume);

            this.playbackStatePropertiesObserver = new PropertyObserver<IPlaybackToolBarViewModel>(this.PlaybackToolBarViewModel);
            this.playbackStatePropertiesObserver.RegisterHandler(viewModel => viewModel.IsPlaying, this.ChangePlaybackState);
            this.playbackStatePropertiesObserver.RegisterHandler(viewModel => viewModel.SpeedRatio, this.ChangePlaybackState);

            logOutService.LoggingOut += this.OnLoggingOut;
        }

        /// <summary>
        /// Pixel height of the camera selection pane, loaded from the setting when the view model
        /// is constructed.
        /// </summary>
        public GridLength CameraSelectionControlHeight {
            get { return this.Get<GridLength>(); }
            set { this.Set(value); }
        }

        public ICommand SaveSelectionControlHeightCommand { get; private set; }
        public ICommand ShowFrameStepCommand { get; private set; }

        public IRecordingsVolumeIndicatorViewModel VolumeIndicatorControlViewModel {
            get { return this.volumeIndicatorControlViewModel; }
        }

        /// <summary>
        /// Reading this getter has a side effect: when audio exists, it pushes the volume to the
        /// video control. For example, at speed 2 with default 1 and indicator volume 0.8, it sets
        /// 0 and returns Visible.
        /// </summary>
        public Visibility AudioControlVisibility {
            get {
                if (this.PlaybackControlViewModel.HasAudio) {
                    this.UpdateVolume(this.VolumeIndicatorControlViewModel);
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public HelpId HelpId {
            get { return HelpId.Recordings; }
        }

        public IDatePickerControlViewModel DatePickerControlViewModel { get; private set; }
        public IMainPlaybackControlViewModel PlaybackControlViewModel { get; private set; }
        public ICameraSelectionControlViewModel CameraSelectionControlViewModel { get; private set; }
        public ITimelineControlViewModel TimelineControlViewModel { get; private set; }
        public IPlaybackToolBarViewModel PlaybackToolBarViewModel { get; private set; }

        public IPlaybackPositionViewModel PlaybackPositionViewModel {
            get { return this.playbackPositionViewModel; }
        }

        public IExportViewModel ExportViewModel {
            get { return this.exportViewModel; }
        }

        public string SelectedCameraName {
            get { return this.CameraSelectionControlViewModel.SelectedCameraName; }
        }

        /// <summary>
        /// Visible only while playing faster than the default. With default 1, a speed of 2 shows
        /// it, while 0.5 or 1 hides it.
        /// </summary>
        public Visibility FastForwardVisibility {
            get {
                if (!this.PlaybackToolBarViewModel.IsPlaying ||
                    this.PlaybackToolBarViewModel.SpeedRatio <= this.PlaybackToolBarViewModel.DefaultSpeedRatio) {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Mirrors FastForwardVisibility: visible only while playing slower than the default.
        /// </summary>
        public Visibility SlowMotionVisibility {
            get {
                if (!this.PlaybackToolBarViewModel.IsPlaying ||
                    this.PlaybackToolBarViewModel.SpeedRatio >= this.PlaybackToolBarViewModel.DefaultSpeedRatio) {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible only while playing at exactly the default speed, so while playing exactly one of
        /// Play, FastForward and SlowMotion is visible.
        /// </summary>
        public Visibility PlayVisibility {
            get {
                if (!this.PlaybackToolBarViewModel.IsPlaying ||
                    this.PlaybackToolBarViewModel.SpeedRatio != this.PlaybackToolBarViewModel.DefaultSpeedRatio) {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Shown whenever playback is stopped and hidden while playing, so it never overlaps the
        /// three playing indicators.
        /// </summary>
        public Visibility PauseVisibility {
            get {
                if (!this.PlaybackToolBarViewModel.IsPlaying) {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The null check runs before either child is touched, so a null argument changes neither
        /// the selection nor the timeline.
        /// </summary>
        public void AddCameras(IEnumerable<Camera> cameras) {
            Parameter.RequiresNotNull(cameras, "cameras");

            this.CameraSelectionControlViewModel.AddCameras(cameras);
            this.TimelineControlViewModel.AddCameras(cameras);
        }

        public void ReorderCameras(IEnumerable<Camera> cameras) {
            Parameter.RequiresNotNull(cameras, "cameras");
            Log.Info("Reorder cameras.");

            this.CameraSelectionControlViewModel.ReorderCameras(cameras);
            this.TimelineControlViewModel.ReorderCameras(cameras);
        }

        public void RemoveCameras(IEnumerable<Camera> cameras) {
            Parameter.RequiresNotNull(cameras, "cameras");

            this.CameraSelectionControlViewModel.RemoveCameras(cameras);
            this.TimelineControlViewModel.RemoveCameras(cameras);
        }

        /// <summary>
        /// Takes a list rather than a sequence, unlike the other camera methods, and forwards it to
        /// both children in the same order.
        /// </summary>
        public void UpdateCameras(IList<Camera> cameras) {
            Parameter.RequiresNotNull(cameras, "cameras");

            this.CameraSelectionControlViewModel.UpdateCameras(cameras);
            this.TimelineControlViewModel.UpdateCameras(cameras);
        }

        /// <summary>
        /// Each load forces export mode off when it can't be entered. When it can be entered, the
        /// current setting is left unchanged.
        /// </summary>
        public override void OnLoaded() {
            base.OnLoaded();
            if (!this.ExportViewModel.CanEnterExportMode) {
                this.ExportViewModel.IsExportModeEnabled = false;
            }
        }

        /// <summary>
        /// Stores only the numeric part of the GridLength. Loading rebuilds it as a pixel length,
        /// so a height of 240 round-trips as 240 pixels.
        /// </summary>
        private void SaveCameraSelectionControlHeight() {
            this.selectionControlHeightSetting.Value = this.CameraSelectionControlHeight.Value;
        }

        private void LoadCameraSelectionControlHeight() {
            this.CameraSelectionControlHeight = new GridLength(this.selectionControlHeightSetting.Value);
        }

        /// <summary>
        /// PlayPauseCommand toggles, so it is executed only when playing, which pauses before the
        /// dialog opens. Executing it while paused would start playback.
        /// </summary>
        private void OpenFrameByFrameDialog() {
            if (this.PlaybackToolBarViewModel.IsPlaying) {
                this.PlaybackToolBarViewModel.PlayPauseCommand.Execute(null);
            }

            // The dialog view model receives the current dewarp data before it is shown, so it
            // starts from the same view as the main playback.
            this.frameByFrameDialogViewModel.SetInitialDewarpData(this.PlaybackControlViewModel.DewarpData);
            this.viewService.ShowDialog<FrameByFrameDialog>(this, this.frameByFrameDialogViewModel);
        }

        private bool CanOpenFrameByFrameDialog() {
            return this.PlaybackControlViewModel.CanTakeSnapshot();
        }

        /// <summary>
        /// Does nothing until a video control exists. Otherwise the volume is 0 at any non-default
        /// speed and the indicator's volume at the default speed.
        /// </summary>
        private void UpdateVolume(IVolumeIndicatorControlViewModel viewModel) {
            if (this.PlaybackControlViewModel.PlaybackVideoControlViewModel != null) {
                this.PlaybackControlViewModel.PlaybackVideoControlViewModel.Volume = this.PlaybackToolBarViewModel.SpeedRatio != this.PlaybackToolBarViewModel.DefaultSpeedRatio ? 0 : viewModel.Volume;
            }
        }

        /// <summary>
        /// Applies the same mute rule as UpdateVolume but is driven by speed changes, reading the
        /// volume from the indicator field.
        /// </summary>
        private void TogglePlaybackVolume(IPlaybackToolBarViewModel viewModel) {
            if (this.PlaybackControlViewModel.PlaybackVideoControlViewModel == null) {
                return;
            }

            if (viewModel.SpeedRatio != viewModel.DefaultSpeedRatio) {
                this.PlaybackControlViewModel.PlaybackVideoControlViewModel.Volume = 0;
            } else {
                this.PlaybackControlViewModel.PlaybackVideoControlViewModel.Volume = this.volumeIndicatorControlViewModel.Volume;
            }
        }

        /// <summary>
        /// The argument is ignored; only the full property refresh matters.
        /// </summary>
        private void ChangePlaybackState(IPlaybackToolBarViewModel viewModel) {
            this.NotifyAllPropertiesChanged();
        }

        private void OnLoggingOut(object sender, EventArgs eventArgs) {
            // Reset zoom-level of the recordings.
            this.TimelineControlViewModel.ZoomLevel = 1.0d;
            // Aggregation is cleared along with the zoom, so the timeline returns to its plain,
            // unzoomed view after log out.
            this.TimelineControlViewModel.IsTimelineAggregated = false;
        }
    }
}
