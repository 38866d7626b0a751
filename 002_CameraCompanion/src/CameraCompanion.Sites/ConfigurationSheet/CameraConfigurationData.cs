/*
 * Bundles the data collected for one camera from the configuration tasks, which the configuration
 * sheet and camera sheet are built from. CameraConfigurationData groups the camera with a
 * CameraGeneralData instance, two recording configurations, status, storage configuration and
 * status, SD card slot count and a snapshot stream. Every property has a private setter and is
 * assigned only in its constructor, so values stay fixed after construction. Only the camera and
 * the general data are checked for null; everything else is stored exactly as passed.
 */
namespace CameraCompanion.Sites.ConfigurationSheet
{
    using System.IO;

    using Telvonex.Core.Contracts;

    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Media.Audio;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.RemoteAccess.Acap;

    /// <summary>
    /// The <see cref="CameraConfigurationData" />
    /// class keeps the collected camera data from the Camera configurations tasks needed for filling the Contiguration Sheet (and the Camera sheet).
    /// </summary>
    public class CameraConfigurationData
    {
        public CameraConfigurationData(Camera camera, CameraGeneralData generalData, CameraRecordConfiguration continuousConfiguration, CameraRecordConfiguration motionConfiguration, ConfigurationStatus status, StorageConfiguration storageConfiguration, StorageStatus storageStatus, int numberOfSdCardSlotsOnDevice, Stream snapshotStream)
        {
            // Both checks run before any property is assigned, and each passes the argument name
            // along with the value.
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(generalData, nameof(generalData));

            Camera                      = camera;
            GeneralData                 = generalData;
            // The two recording configurations, the status and the storage values are not checked
            // here, so readers of these properties must allow for null.
            ContinuousConfiguration     = continuousConfiguration;
            MotionConfiguration         = motionConfiguration;
            Status                      = status;
            StorageConfiguration        = storageConfiguration;
            StorageStatus               = storageStatus;
            // No range check is applied, so zero or a negative count is kept unchanged.
            NumberOfSdCardSlotsOnDevice = numberOfSdCardSlotsOnDevice;
            // Only the reference is stored; the stream is never read, rewound or disposed here, so
            // any reader shares its position with every other holder of the same stream.
            SnapshotStream              = snapshotStream;
        }

        public Camera Camera { get; private set; }

        public int NumberOfSdCardSlotsOnDevice { get; private set; }

        public CameraGeneralData GeneralData { get; private set; }

        public CameraRecordConfiguration ContinuousConfiguration { get; private set; }

        public CameraRecordConfiguration MotionConfiguration { get; private set; }

        public ConfigurationStatus Status { get; private set; }

        public StorageConfiguration StorageConfiguration { get; private set; }

        public StorageStatus StorageStatus { get; private set; }

        public Stream SnapshotStream { get; private set; }
    }

    /// <summary>
    /// Network, model, audio and remote access details for one camera. No argument is validated, so
    /// the model name and firmware version may be null or empty.
    /// </summary>
    public class CameraGeneralData
    {
        public CameraGeneralData(bool dhcpEnabled, string modelName, string firmwareVersion, CameraAudioStatus audioStatus, AcapStatus remoteAccessStatus, bool isRemoteAddress)
        {
            DhcpEnabled         = dhcpEnabled;
            ModelName           = modelName;
            FirmwareVersion     = firmwareVersion;
            AudioStatus         = audioStatus;
            RemoteAccessStatus  = remoteAccessStatus;
            IsRemoteAddress     = isRemoteAddress;
        }

        public bool DhcpEnabled { get; private set; }

        public string ModelName { get; private set; }

        public string FirmwareVersion { get; private set; }

        public CameraAudioStatus AudioStatus { get; private set; }

        public AcapStatus RemoteAccessStatus { get; private set; }

        public bool IsRemoteAddress { get; private set; }
    }
}
