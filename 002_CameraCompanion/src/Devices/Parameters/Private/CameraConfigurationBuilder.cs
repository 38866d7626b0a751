/*
 * Builds a camera's CameraConfiguration either from a ConfigurationInfo or from a stored
 * configuration with one part replaced. The two update overloads split the stored configuration
 * back into a ConfigurationInfo, swap in the new status and either the new record configuration or
 * the new audio status, and pass the result to the ConfigurationInfo overload. So all building
 * ends in one constructor call.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.ConfigurationTasks.Private;
using CameraCompanion.Media.Audio;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Devices.Parameters.Private
{
    internal class CameraConfigurationBuilder : ICameraConfigurationBuilder
    {
        /// <summary>
        /// Flattens the grouped info (camera, storage and record parts) into the constructor's
        /// argument order.
        /// </summary>
        public CameraConfiguration BuildCameraConfiguration(ConfigurationInfo info)
        {
            return new CameraConfiguration(
                info.Camera,
                info.Status,
                info.StorageInfo.StorageStatus,
                info.CameraInfo.IsMultiplePortDevice,
                info.CameraInfo.HasPirSupport,
                info.CameraInfo.Resolutions,
                info.CameraInfo.ModelName,
                info.CameraInfo.FirmwareVersion,
                info.RecordInfo.ContinuousRecordConfiguration,
                info.RecordInfo.MotionRecordConfiguration,
                info.StorageInfo.StorageConfigurations,
                info.StorageInfo.SelectedStorageConfiguration,
                info.StorageInfo.OldestRecording,
                info.CameraInfo.HasApplicationSupport,
                info.CameraInfo.HasVmd3Support,
                info.CameraAudioStatus,
                info.CameraInfo.IsRotationSupported,
                info.CameraInfo.IsMultipleViewDevice,
                info.StreamProfiles);
        }

        public IEnumerable<CameraConfiguration> BuildCameraConfigurations(IEnumerable<ConfigurationInfo> infos)
        {
            // ToList runs all the builds at once, so later changes to the infos sequence do not
            // change the result.
            return infos.Select(BuildCameraConfiguration).ToList();
        }

        public CameraConfiguration BuildCameraConfiguration(ConfigurationStatus status, CameraRecordConfiguration recordConfiguration, CameraConfiguration storedConfiguration)
        {
            // Wraps the stored configuration so its parts can be read back by group.
            var info = new ConfigurationInfo(storedConfiguration, status);
            var continuous = info.RecordInfo.ContinuousRecordConfiguration;
            var motion = info.RecordInfo.MotionRecordConfiguration;
            // A record configuration replaces the slot of its own type: Continuous goes to the
            // continuous slot and any other type to the motion slot. Null leaves both slots as
            // stored.
            if (recordConfiguration != null && recordConfiguration.RecordingType == RecordingType.Continuous)
            {
                continuous = recordConfiguration;
            }
            else if (recordConfiguration != null)
            {
                motion = recordConfiguration;
            }

            // Rebuilds the info with only the record part replaced; the camera, storage, audio
            // status and stream profiles come from the stored configuration.
            return BuildCameraConfiguration(new ConfigurationInfo(
                info.Camera,
                status,
                info.CameraInfo,
                new RecordConfigurationInfo(continuous, motion),
                info.StorageInfo,
                info.CameraAudioStatus,
                info.StreamProfiles));
        }

        public CameraConfiguration BuildCameraConfiguration(ConfigurationStatus status, CameraAudioStatus cameraAudioStatus, CameraConfiguration currentConfiguration)
        {
            var info = new ConfigurationInfo(currentConfiguration, status);
            // Same as the record overload, but swaps in the audio status instead; a null audio
            // status is passed on as given.
            return BuildCameraConfiguration(new ConfigurationInfo(
                info.Camera,
                status,
                info.CameraInfo,
                info.RecordInfo,
                info.StorageInfo,
                cameraAudioStatus,
                info.StreamProfiles));
        }
    }
}
