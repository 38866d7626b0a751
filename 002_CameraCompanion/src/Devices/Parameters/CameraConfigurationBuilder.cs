/*
 * Makes a new CameraConfiguration equal to a given one except for the configuration status and
 * either the storage status or the stream profiles. Both overloads go through Copy, which passes
 * every other value of the source to the constructor unchanged.
 */
using System.Collections.Generic;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Devices.Parameters
{
    /// <summary>
    /// Copies a stored <see cref="CameraConfiguration"/> with a new status, storage status or stream profiles.
    /// </summary>
    internal static class CameraConfigurationBuilder
    {
        public static CameraConfiguration BuildCameraConfiguration(CameraConfiguration configuration, ConfigurationStatus status, StorageStatus storageStatus)
        {
            // Keeps the source's stream profiles; only the status and storage status change.
            return Copy(configuration, status, storageStatus, configuration.StreamProfiles);
        }

        public static CameraConfiguration BuildCameraConfiguration(CameraConfiguration configuration, ConfigurationStatus status, IEnumerable<StreamProfile> streamProfiles)
        {
            // Keeps the source's storage status; only the status and stream profiles change.
            return Copy(configuration, status, configuration.StorageStatus, streamProfiles);
        }

        /// <summary>
        /// The argument order must match CameraConfiguration's constructor. A value added to that
        /// constructor must also be passed here, or every copy loses it.
        /// </summary>
        private static CameraConfiguration Copy(CameraConfiguration c, ConfigurationStatus status, StorageStatus storageStatus, IEnumerable<StreamProfile> streamProfiles)
        {
            return new CameraConfiguration(
                c.Camera,
                status,
                storageStatus,
                c.IsMultiplePortDevice,
                c.HasPirSupport,
                c.Resolutions,
                c.ModelName,
                c.FirmwareVersion,
                c.ContinuousRecordConfiguration,
                c.MotionRecordConfiguration,
                c.StorageConfigurations,
                c.SelectedStorageConfiguration,
                c.OldestRecording,
                c.HasApplicationSupport,
                c.HasVmd3Support,
                c.CameraAudioStatus,
                c.IsRotationSupported,
                c.IsMultipleViewDevice,
                streamProfiles);
        }
    }
}
