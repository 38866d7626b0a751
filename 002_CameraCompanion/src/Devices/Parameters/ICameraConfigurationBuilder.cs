using System.Collections.Generic;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.ConfigurationTasks.Private;
using CameraCompanion.Media.Audio;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Devices.Parameters
{
    /// <summary>
    /// Makes a camera's <see cref="CameraConfiguration"/> from what has been read from it, or from the stored
    /// configuration and what has changed.
    /// </summary>
    internal interface ICameraConfigurationBuilder
    {
        CameraConfiguration BuildCameraConfiguration(ConfigurationInfo info);

        IEnumerable<CameraConfiguration> BuildCameraConfigurations(IEnumerable<ConfigurationInfo> infos);

        CameraConfiguration BuildCameraConfiguration(ConfigurationStatus status, CameraRecordConfiguration recordConfiguration, CameraConfiguration storedConfiguration);

        CameraConfiguration BuildCameraConfiguration(ConfigurationStatus status, CameraAudioStatus cameraAudioStatus, CameraConfiguration currentConfiguration);
    }
}
