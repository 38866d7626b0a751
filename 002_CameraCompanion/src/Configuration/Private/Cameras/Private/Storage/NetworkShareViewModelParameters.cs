/*
 * Immutable bundle of the inputs NetworkShareControlViewModel needs: the storage configuration and
 * status, the camera, its device facts, and the troubleshooting and OK commands.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    using global::Telvonex.Core.Contracts;

    using global::CameraCompanion.Cameras;
    using global::CameraCompanion.Configuration.ConfigurationTasks;
    using global::CameraCompanion.Devices.Storage;

    using System.Windows.Input;

    /// <summary>
    /// Only reference-type inputs that the view model uses directly are checked; the booleans and
    /// the status enum need no check.
    /// </summary>
    internal class NetworkShareViewModelParameters
    {
        public NetworkShareViewModelParameters(
            StorageConfiguration storageConfiguration, 
            StorageStatus storageStatus, 
            Camera camera, 
            string modelName, 
            bool isMultiplePortDevice,
            bool isMultipleViewDevice, 
            bool hasPirSupport, 
            string firmwareVersion, 
            ICommand troubleshootingCommand, 
            ICommand commandOk)
        {
            // storageConfiguration is left unchecked because it may be null, and the control view
            // model treats a null configuration as "disk not available".
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(modelName, nameof(modelName));
            Parameter.RequiresNotNull(firmwareVersion, nameof(firmwareVersion));
            Parameter.RequiresNotNull(troubleshootingCommand, nameof(troubleshootingCommand));
            Parameter.RequiresNotNull(commandOk, nameof(commandOk));

            this.StorageConfiguration = storageConfiguration;
            this.StorageStatus = storageStatus;
            this.Camera = camera;
            this.ModelName = modelName;
            this.FirmwareVersion = firmwareVersion;
            this.IsMultiplePortDevice = isMultiplePortDevice;
            this.IsMultipleViewDevice = isMultipleViewDevice;
            this.HasPirSupport = hasPirSupport;
            // The constructor argument commandOk is exposed as OkCommand.
            this.OkCommand = commandOk;
            this.TroubleshootingCommand = troubleshootingCommand;
        }

        public StorageStatus StorageStatus { get; private set; }

        public ICommand OkCommand { get; private set; }

        public ICommand TroubleshootingCommand { get; private set; }

        public StorageConfiguration StorageConfiguration { get; private set; }

        public Camera Camera { get; private set; }

        public string ModelName { get; private set; }

        public bool IsMultiplePortDevice { get; private set; }

        public bool IsMultipleViewDevice { get; private set; }

        public bool HasPirSupport { get; private set; }

        public string FirmwareVersion { get; private set; }
    }
}
