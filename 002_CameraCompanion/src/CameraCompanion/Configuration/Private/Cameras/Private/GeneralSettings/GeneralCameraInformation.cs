/*
 * Carries one camera's identity, address and port details from the general information view model
 * into the general settings dialog view model as a single snapshot. Every value is set once in the
 * constructor and the private setters are never called again, so the dialog sees the state as it
 * was when the snapshot was built.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings
{
    internal class GeneralCameraInformation
    {
        /// <summary>
        /// The arguments map one-to-one onto the properties. DisplayAddress and IsLocalAddress are
        /// passed in already computed by the caller, not derived here.
        /// </summary>
        public GeneralCameraInformation(string address, int port, string name, string modelName, string firmwareVersion, string serialNumber, string displayAddress, bool isLocalAddress, bool isMultiplePortDevice, int videoPort)
        {
            Address = address;
            Port = port;
            Name = name;
            ModelName = modelName;
            FirmwareVersion = firmwareVersion;
            SerialNumber = serialNumber;
            DisplayAddress = displayAddress;
            IsLocalAddress = isLocalAddress;
            IsMultiplePortDevice = isMultiplePortDevice;
            VideoPort = videoPort;
        }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public string FirmwareVersion { get; private set; }

        public string ModelName { get; private set; }

        public string SerialNumber { get; private set; }

        public int Port { get; private set; }

        public string DisplayAddress { get; private set; }

        public bool IsLocalAddress { get; private set; }

        public bool IsMultiplePortDevice { get; private set; }

        public int VideoPort { get; private set; }
    }
}
