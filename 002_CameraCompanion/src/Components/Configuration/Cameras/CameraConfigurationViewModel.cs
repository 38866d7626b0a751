namespace CameraCompanion.Components.Configuration.Cameras
{
    using System;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using Telvonex.UI.UIDispatcher;
    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using VideoSettings;

    /// <summary>
    /// View model for a camera configuration.
    /// </summary>
    public class CameraConfigurationViewModel : ViewModelBase, ICameraConfigurationViewModel, CameraCompanion.Configuration.ConfigurationTasks.ICameraConfigurationObserver
    {
        private readonly ICameraConfigurationService cameraConfigurationService;
        private readonly IDispatcherService dispatcherService;
        private readonly IConfigurationErrorDialogViewModel configurationErrorDialogViewModel;
        private readonly IViewService viewService;

        private readonly Action<ICameraConfigurationViewModel> selectAction;
        private readonly Action statusUpdateAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraConfigurationViewModel" /> class.
        /// </summary>
        /// <param name="parameters">The constructor parameters.</param>
        /// <param name="cameraConfigurationService">The camera configuration service.</param>
        /// <param name="dispatcherService">The dispatcher service.</param>
        /// <param name="videoSettingsViewModelProvider">The video settings view model provider.</param>
        /// <param name="cameraSnapshotViewModelProvider">The camera snapshot view model provider.</param>
        /// <param name="generalInformationViewModelViewModelProvider">The general information view model provider.</param>
        /// <param name="statusViewModelProvider">The status view model provider.</param>
        /// <param name="recordSettingsViewModelProvider">The record settings view model provider.</param>
        /// <param name="storageSettingsViewModelProvider">The storage settings view model provider.</param>
        /// <param name="audioSettingsViewModelProvider">The audio settings view model provider.</param>
        /// <param name="configurationErrorDialogViewModel">The ConfigurationErrorDialogViewModel.</param>
        /// <param name="viewService">The view service.</param>
        public CameraConfigurationViewModel(
            CameraConfigurationViewModelParameters parameters,
            ICameraConfigurationService cameraConfigurationService,
            IDispatcherService dispatcherService,
            Func<IViewModelBase, IVideoSettingsViewModel> videoSettingsViewModelProvider,
            Func<Camera, ICameraSnapshotViewModel> cameraSnapshotViewModelProvider,
            Func<Camera, IGeneralInformationViewModel> generalInformationViewModelViewModelProvider,
            Func<StatusViewModelParameters, IStatusViewModel> statusViewModelProvider,
            Func<Camera, Action<Camera>, IRecordingSettingsViewModel> recordSettingsViewModelProvider,
            Func<Camera, IStorageSettingsViewModel> storageSettingsViewModelProvider,
            Func<Camera, Action, IAudioSettingsViewModel> audioSettingsViewModelProvider,
            IConfigurationErrorDialogViewModel configurationErrorDialogViewModel,
            IViewService viewService)
        {
            // Only the parameters object is checked here. The service and provider arguments are
            // used as given.
            Parameter.RequiresNotNull(parameters);

            Camera = parameters.Camera;
            selectAction = parameters.SelectAction;
            statusUpdateAction = parameters.StatusUpdatedAction;
            
            this.cameraConfigurationService = cameraConfigurationService;
            this.dispatcherService = dispatcherService;
            this.configurationErrorDialogViewModel = configurationErrorDialogViewModel;
            this.viewService = viewService;            

            // Every child view model is created before the observer registration at the end of
            // this constructor. CameraConfigurationUpdated dereferences all of them, so any
            // callback made during registration needs them in place.
            CameraSnapshotViewModel = cameraSnapshotViewModelProvider(Camera);
            GeneralInformationViewModel = generalInformationViewModelViewModelProvider(Camera);
            // The recording settings get the warning callback from the parameters. They get the
            // current Camera, not this view model.
            RecordingSettingsViewModel = recordSettingsViewModelProvider(Camera, parameters.ConcurrentRecordingsWarnAction);
            StorageSettingsViewModel = storageSettingsViewModelProvider(Camera);
            // The status view may ask this camera to open the storage dialog or to run a repair.
            // Both callbacks act on this instance.
            StatusViewModel = statusViewModelProvider(new StatusViewModelParameters(SelectCameraAndOpenStorageDialog, RepairConfigurationError));
            // Audio settings get a callback that selects this camera. The lambda captures this
            // view model, not the Camera value.
            AudioSettingsViewModel = audioSettingsViewModelProvider(Camera, () => selectAction(this));
            // Video settings receive this view model itself rather than the Camera model.
            VideoSettingsViewModel = videoSettingsViewModelProvider(this);

            // Bootstrap, refresh and sanity check camera configuration by registering observer
            cameraConfigurationService.RegisterConfigurationObserver(Camera, this);
        }

        /// <summary>
        /// Gets the camera model corresponding to the configuration.
        /// </summary>
        public Camera Camera { get; private set; }

        /// <summary>
        /// Gets the camera snapshot view model.
        /// </summary>
        public ICameraSnapshotViewModel CameraSnapshotViewModel { get { return Get<ICameraSnapshotViewModel>(); } private set { Set(value); } }

        /// <summary>
        /// Gets the general information view model.
        /// </summary>
        public IGeneralInformationViewModel GeneralInformationViewModel { get { return Get<IGeneralInformationViewModel>(); } private set { Set(value); } }

        /// <summary>
        /// Gets the status (connection) view model.
        /// </summary>
        public IStatusViewModel StatusViewModel { get { return Get<IStatusViewModel>(); } private set { Set(value); } }

        /// <summary>
        /// Gets the record settings view model.
        /// </summary>
        public IRecordingSettingsViewModel RecordingSettingsViewModel { get { return Get<IRecordingSettingsViewModel>(); } private set { Set(value); } }

        /// <summary>
        /// Gets the storage settings view model.
        /// </summary>
        public IStorageSettingsViewModel StorageSettingsViewModel { get { return Get<IStorageSettingsViewModel>(); } private set { Set(value); } }

        /// <summary>
        /// Gets the video settings view model.
        /// </summary>
        public IVideoSettingsViewModel VideoSettingsViewModel { get { return Get<IVideoSettingsViewModel>(); } private set { Set(value); } }

        /// <summary>
        /// Gets the audio settings view model.
        /// </summary>
        public IAudioSettingsViewModel AudioSettingsViewModel { get { return Get<IAudioSettingsViewModel>(); } private set { Set(value); } }        

        /// <summary>
        /// Gets or sets a value indicating whether motion based recordings are active.
        /// </summary>
        public bool IsMotionActive
        {
            get
            {
                return RecordingSettingsViewModel.IsMotionActive;
            }

            set
            {
                RecordingSettingsViewModel.IsMotionActive = value;
                // The setter forwards to the recording settings and then selects this camera. It
                // selects even when the value is unchanged.
                selectAction(this);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether audio is enabled.
        /// </summary>
        public bool IsAudioEnabled
        {
            get
            {
                return AudioSettingsViewModel.IsAudioEnabled;
            }

            set
            {
                AudioSettingsViewModel.IsAudioEnabled = value;
                // Same pattern as IsMotionActive: forward, then select this camera.
                selectAction(this);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether continuous recordings are active.
        /// </summary>
        public bool IsContinuousActive
        {
            get
            {
                return RecordingSettingsViewModel.IsContinuousActive;
            }

            set
            {
                RecordingSettingsViewModel.IsContinuousActive = value;
                selectAction(this);
            }
        }

        /// <summary>
        /// Gets a value indicating whether stream rotation is possible.
        /// </summary>
        public bool IsRotationSupported { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the camera is of multiple view type.
        /// </summary>
        public bool IsMultipleViewDevice { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the camera is of dual port type.
        /// </summary>
        public bool IsMultiplePortDevice { get; private set; }

        /// <summary>
        /// Gets a value indicating whether there is existing error on the camera.
        /// </summary>
        public bool HasError
        {
            get
            {
                return StatusViewModel.HasError;
            }
        }

        /// <summary>
        /// Tells if the camera is currently having active recordings.
        /// </summary>
        /// <returns>Whether the camera has active recordings.</returns>
        public bool HasActiveRecordings()
        {
            // True if either recording mode is on.
            return RecordingSettingsViewModel.IsContinuousActive || RecordingSettingsViewModel.IsMotionActive;
        }

        /// <summary>
        /// Invoke rotation to rotate the camera view clockwise.
        /// </summary>
        public void RotateCameraClockwise()
        {
            // The rotation task is not awaited. A fault is handled only through FailOnFaulted.
            cameraConfigurationService.RotateAsync(Camera, RotateDirection.Clockwise).FailOnFaulted();
        }

        /// <summary>
        /// Invoke rotation to rotate the camera view counterclockwise.
        /// </summary>
        public void RotateCameraCounterclockwise()
        {
            cameraConfigurationService.RotateAsync(Camera, RotateDirection.Counterclockwise).FailOnFaulted();
        }

        /// <summary>
        /// Perform actions when the camera is requested to be removed.
        /// </summary>
        public void RemoveCamera()
        {
            Log.Info("ControlEvent - Remove camera");
            // After this call the service no longer calls CameraConfigurationUpdated for this
            // camera. The view models themselves are not released here.
            cameraConfigurationService.UnregisterConfigurationObserver(Camera, this);
        }

        /// <summary>
        /// Perform actions when the camera has updated.
        /// </summary>
        /// <param name="camera">The updated camera model.</param>
        public void UpdateCamera(Camera camera)
        {
            Log.Info("ControlEvent - Update camera");    
            // Camera is replaced before the refresh so that the refresh targets the new model.
            Camera = camera;            
            RefreshCamera();
        }

        /// <summary>
        /// Perform actions when the camera is requested to be refreshed.
        /// </summary>
        public void RefreshCamera()
        {
            Log.Info("ControlEvent - Refresh camera");
            // While an update is in progress the refresh request is dropped, not queued. A refresh
            // is only issued again by a later call.
            if (StatusViewModel.Status != ConfigurationStatus.Updating)
            {
                cameraConfigurationService.RefreshConfigurationAsync(Camera).FailOnFaulted();          
            }
        }

        /// <summary>
        /// Perform update to camera configuration on view models.
        /// </summary>
        /// <param name="cameraConfiguration">The new camera configuration.</param>
        public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
        {
            // A null configuration throws before anything is dispatched or changed.
            Parameter.RequiresNotNull(cameraConfiguration);
            Log.Info("Updating with new configuration. Status: {0}", cameraConfiguration.Status);

            // Only the child updates are marshalled to the UI thread. The flag assignments and
            // notifications below run on the calling thread.
            dispatcherService.DispatchOnUIThread(() =>
            {
                CameraSnapshotViewModel.Update(cameraConfiguration);
                GeneralInformationViewModel.Update(cameraConfiguration);
                RecordingSettingsViewModel.Update(cameraConfiguration);
                StorageSettingsViewModel.Update(cameraConfiguration);
                AudioSettingsViewModel.Update(cameraConfiguration);
                VideoSettingsViewModel.Update(cameraConfiguration);
                StatusViewModel.Update(cameraConfiguration);
            });

            IsRotationSupported = cameraConfiguration.IsRotationSupported;

            // The multiple-view and multiple-port flags are only ever set to true here. Once true,
            // a later configuration reporting false leaves them true.
            if (cameraConfiguration.IsMultipleViewDevice)
            {
                IsMultipleViewDevice = cameraConfiguration.IsMultipleViewDevice;
            }

            if (cameraConfiguration.IsMultiplePortDevice)
            {
                IsMultiplePortDevice = cameraConfiguration.IsMultiplePortDevice;
            }

            // The owner's status callback runs on every configuration update, whatever the status
            // value.
            statusUpdateAction();
            // IsRotationSupported and the device-type flags are plain auto-properties without
            // change notification. This call is what makes bindings see their new values.
            NotifyAllPropertiesChanged();
        }

        private void SelectCameraAndOpenStorageDialog()
        {
            // The camera is selected before the storage editor opens, so the edit acts on the
            // selection.
            selectAction(this);
            StorageSettingsViewModel.EditCommand.Execute(null);
        }

        private void RepairConfigurationError()
        {
            // ShowDialog returns a nullable bool. Only an explicit true starts the repair; false
            // or null does nothing.
            if (viewService.ShowDialog<ConfigurationErrorDialog>(this, configurationErrorDialogViewModel) == true)
            {
                Log.Info("ControlEvent - Repair configuration error");
                cameraConfigurationService.RepairConfigurationErrorAsync(Camera).FailOnFaulted();
            }
        }
    }
}
