using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Keeps the configuration of each camera, tells its observers when it changes, and carries out each change
    /// on the camera.
    /// </summary>
    [SingleInstance]
    public interface ICameraConfigurationService
    {
        /// <summary>
        /// Registers an observer of a camera's configuration; it is told the configuration now if it is known,
        /// else once it has been read.
        /// </summary>
        void RegisterConfigurationObserver(Camera camera, ICameraConfigurationObserver observer);

        void UnregisterConfigurationObserver(Camera camera, ICameraConfigurationObserver observer);

        /// <summary>
        /// Reads the camera's configuration again and tells its observers.
        /// </summary>
        Task RefreshConfigurationAsync(Camera camera);

        /// <summary>
        /// Sets up again what the configuration of the camera misses (stream profiles, recording rules).
        /// </summary>
        Task RepairConfigurationErrorAsync(Camera camera);

        Task RotateAsync(Camera camera, RotateDirection direction);

        Task<OverlaySettings> GetOverlaySettingsAsync(Camera camera);

        Task SetVideoStreamOverlay(Camera camera, OverlaySettings overlaySettings);

        Task SetCameraRecordConfigurationAsync(CameraRecordConfiguration recordConfiguration, Camera camera);

        Task SetCameraRecordConfigurationsAsync(IEnumerable<CameraRecordConfiguration> recordConfigurations, Camera camera, UpdateStreamProfileParameters streamProfileParameters);

        Task<MotionDetectionWindow> GetOrAddMotionDetectionWindowAsync(Camera camera);

        Task InstallAndStartEnhancedVideoMotionAsync(Camera camera, MotionDetectionWindow motionDetectionWindow);

        Task StopEnhancedVideoMotionAsync(Camera camera);

        /// <summary>
        /// Turns off every recording rule of the camera (before it is removed).
        /// </summary>
        Task DeactivateRecordConfigurationsAsync(Camera camera);

        /// <summary>
        /// Turns the active recording rules of the cameras off and on again (after the time has changed).
        /// </summary>
        Task RestartRecordingRulesAsync(IEnumerable<Camera> cameras);

        Task SetSDCardStorageConfigurationsAsync(IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> storageConfigurations);

        Task SetNetworkShareStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera);

        Task SetStreamProfilesAndRestartRecordingsAsync(UpdateStreamProfileParameters parameters);

        Task SetCameraAudioAsync(bool enableAudio, Camera camera);
    }
}
