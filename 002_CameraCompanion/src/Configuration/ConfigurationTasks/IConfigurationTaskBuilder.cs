/*
 * Every change takes the configuration last known for a camera and returns its replacement, so the
 * returned value is what the next call should receive. In this interface, a CameraConfiguration
 * first comes from GetCameraConfigurationAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Reads a camera's configuration and carries out changes to it on the camera; each change answers the
    /// camera's configuration as it is afterwards.
    /// </summary>
    public interface IConfigurationTaskBuilder
    {
        Task<CameraConfiguration> GetCameraConfigurationAsync(Camera camera);

        Task<MotionDetectionWindow> GetOrAddDefaultMotionDetectionWindowAsync(CameraConfiguration cameraConfiguration);

        Task<CameraConfiguration> SetCameraRecordConfigurationAsync(CameraRecordConfiguration cameraRecordConfiguration, CameraConfiguration storedCameraConfiguration);

        Task<CameraConfiguration> SetScheduleConfigurationAsync(CameraRecordConfiguration cameraRecordConfiguration, CameraConfiguration storedCameraConfiguration, UpdateStreamProfileParameters streamProfileParameters);

        Task<CameraConfiguration> SetLowActionRuleSwitchAsync(CameraConfiguration storedCameraConfiguration, UpdateStreamProfileParameters streamProfileParameters);

        /// <summary>
        /// The one change that takes several cameras' configurations together for a single storage
        /// setting; it returns a sequence of updated configurations.
        /// </summary>
        Task<IEnumerable<CameraConfiguration>> SetStorageConfigurationAsync(StorageConfiguration storageConfiguration, IList<CameraConfiguration> currentConfigurations);

        Task<CameraConfiguration> SetStreamProfilesAsync(IEnumerable<StreamProfile> streamProfiles, CameraConfiguration storedConfiguration);

        /// <summary>
        /// Audio is switched on or off with a bool, not with a CameraAudioStatus.
        /// </summary>
        Task<CameraConfiguration> SetAudioAsync(bool enableAudio, CameraConfiguration currentConfiguration);
    }
}
