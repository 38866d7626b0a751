/*
 * Holds one camera's initial configuration as grouped parts: camera details, recording settings,
 * storage state, audio status, stream profiles and a status. It can be built from ready-made parts
 * or from a flat CameraConfiguration. The second constructor splits that configuration into the
 * grouped info objects and passes them to the first constructor. The first constructor does the
 * null checks and sets every property.
 */
using System.Collections.Generic;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Audio;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
  // Class containing information about initial configuration.
  // Used to avoid dependencies between tasks and temporarily store fetched information.
  // Not stored as part of the model.
  internal class ConfigurationInfo
  {
    public ConfigurationInfo(Camera camera, ConfigurationStatus status, CameraConfigurationInfo cameraInfo, RecordConfigurationInfo recordInfo, StorageConfigurationInfo storageInfo, CameraAudioStatus cameraAudioStatus, IEnumerable<StreamProfile> streamProfiles)
    {
      // Only the reference arguments are checked here; status and cameraAudioStatus are stored
      // without a check.
      Parameter.RequiresNotNull(camera);
      Parameter.RequiresNotNull(cameraInfo);
      Parameter.RequiresNotNull(recordInfo);
      Parameter.RequiresNotNull(storageInfo);
      Parameter.RequiresNotNull(streamProfiles);

      Camera = camera;
      Status = status;
      CameraInfo = cameraInfo;
      RecordInfo = recordInfo;
      StorageInfo = storageInfo;
      CameraAudioStatus = cameraAudioStatus;
      StreamProfiles = streamProfiles;
    }

    /// <summary>
    /// configuration must not be null, because its members are read while the arguments are built,
    /// before the chained null checks run.
    /// </summary>
    public ConfigurationInfo(CameraConfiguration configuration, ConfigurationStatus status)
      : this(
        configuration.Camera,
        status,
        new CameraConfigurationInfo(configuration.ModelName, configuration.FirmwareVersion, configuration.Resolutions, configuration.IsMultiplePortDevice, configuration.IsMultipleViewDevice, configuration.HasPirSupport, configuration.HasApplicationSupport, configuration.HasVmd3Support, configuration.IsRotationSupported),
        new RecordConfigurationInfo(configuration.ContinuousRecordConfiguration, configuration.MotionRecordConfiguration),
        new StorageConfigurationInfo(configuration.StorageStatus, configuration.StorageConfigurations, configuration.SelectedStorageConfiguration, configuration.OldestRecording),
        configuration.CameraAudioStatus,
        configuration.StreamProfiles
      )
    { }

    /// <summary>
    /// The setters are private and only the constructor sets them, so callers outside the class can
    /// only read these values.
    /// </summary>
    public Camera Camera { get; private set; }
    public ConfigurationStatus Status { get; private set; }
    public CameraConfigurationInfo CameraInfo { get; private set; }
    public RecordConfigurationInfo RecordInfo { get; private set; }
    public StorageConfigurationInfo StorageInfo { get; private set; }
    public CameraAudioStatus CameraAudioStatus { get; private set; }
    /// <summary>
    /// Stores the sequence reference it was given, not a copy, so a lazy query is re-run on each
    /// enumeration.
    /// </summary>
    public IEnumerable<StreamProfile> StreamProfiles { get; private set; }
  }
}
