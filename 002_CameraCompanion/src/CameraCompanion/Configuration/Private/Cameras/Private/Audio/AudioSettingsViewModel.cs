namespace CameraCompanion.Configuration.Private.Cameras.Private.Audio
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;

    using CameraCompanion.Cameras;
    using CameraCompanion.Components.Configuration.Cameras;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Media.Audio;
    using CameraCompanion.Properties;

    /// <summary>    
    /// View model for audio settings.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "There is no point in Disposing this.")]
    internal class AudioSettingsViewModel : ViewModelBase, IAudioSettingsViewModel
    {
        private readonly ICameraConfigurationService cameraConfigurationService;
        private readonly Action reportAudioSettingsChanged;

        /// <summary>
        /// Replaced on every Update, so the audio setter always acts on the camera from the most
        /// recent configuration.
        /// </summary>
        private Camera camera;

        private CameraAudioStatus audioStatus;
        private ConfigurationStatus configurationStatus;

        // Store the flag outside of framework
        // since bug 149743 sometimes
        // the property is not read from the framework
        // resulting in an unchecked checkbox within the gui.
        private bool isAudioEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioSettingsViewModel"/> class.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="reportAudioSettingsChanged">Method for reporting that audio settings have changed.</param>
        /// <param name="cameraConfigurationService">Camera configuration service.</param>
        public AudioSettingsViewModel(Camera camera, Action reportAudioSettingsChanged, ICameraConfigurationService cameraConfigurationService)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(reportAudioSettingsChanged);

            this.camera = camera;
            this.reportAudioSettingsChanged = reportAudioSettingsChanged;
            this.cameraConfigurationService = cameraConfigurationService;
        }

        /// <summary>
        /// False for old firmware, which AudioToolTip explains, and while the configuration is
        /// still loading.
        /// </summary>
        public bool CanEnableAudio
        {
            get
            {
                return this.audioStatus != CameraAudioStatus.OldFirmware && this.configurationStatus != ConfigurationStatus.Loading;
            }
        }

        public bool IsAudioEnabled
        {
            get
            {
                return this.isAudioEnabled;
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Setting audio is not crucial for the rest of functionality, it is irrelevant if that fails.")]
            set
            {
                // The backing field changes first, so the checkbox keeps the new value even though
                // the camera call below is not awaited.
                this.isAudioEnabled = value;

                // NOTE: camera is passed as parameter so it uses value of property at the moment of SetCameraAudio.
                this.cameraConfigurationService.SetCameraAudioAsync(value, this.camera).FailOnFaulted();
                // Runs as soon as the camera call has started, not after it finishes, so listeners
                // may hear of the change before the camera has applied it.
                this.reportAudioSettingsChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the change audio settings box should be visible.
        /// </summary>
        public Visibility AudioSettingsVisibility
        {
            get
            {
                // Only Ok and Loading show the box; every other configuration status hides it.
                if (this.configurationStatus != ConfigurationStatus.Ok &&
                    this.configurationStatus != ConfigurationStatus.Loading)
                {
                    return Visibility.Collapsed;
                }

                // default(CameraAudioStatus) is the value held before any Update has set one; like
                // NotSupported, it hides the box.
                if (this.audioStatus == default(CameraAudioStatus) ||
                    this.audioStatus == CameraAudioStatus.NotSupported)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the tool tip when hovering above the checkbox.
        /// </summary>
        public string AudioToolTip
        {
            get
            {
                // Only old firmware gets a tip, which tells the user why CanEnableAudio keeps the
                // checkbox disabled.
                switch (this.audioStatus)
                {
                    case CameraAudioStatus.Enabled:
                    case CameraAudioStatus.Disabled:
                        return null;

                    case CameraAudioStatus.OldFirmware:
                        return Resources.AudioSettingsViewModel_UpgradeFirmware;

                    default:
                        return null;
                }
            }
        }

        public void Update(CameraConfiguration cameraConfiguration)
        {
            Log.Info("Updating view model with new camera configuration.");

            this.camera = cameraConfiguration.Camera;
            this.configurationStatus = cameraConfiguration.Status;
            this.audioStatus = cameraConfiguration.CameraAudioStatus;

            // While loading, the audio status is not final, so the checkbox keeps its last value
            // instead of being reset.
            if (this.configurationStatus != ConfigurationStatus.Loading)
            {
                this.isAudioEnabled = this.audioStatus == CameraAudioStatus.Enabled;
            }

            // Raised after all fields are assigned, so every derived getter reads one consistent
            // state.
            this.NotifyAllPropertiesChanged();
        }
    }
}
