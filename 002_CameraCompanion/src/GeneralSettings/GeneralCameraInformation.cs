namespace CameraCompanion.Components.Configuration.Cameras.GeneralSettings
{
    /// <summary>
    /// The general information about a camera shown in the general settings dialog.
    /// </summary>
    public class GeneralCameraInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralCameraInformation"/> class.
        /// </summary>
        /// <param name="address">The camera address.</param>
        /// <param name="port">The camera port.</param>
        /// <param name="name">The camera name.</param>
        /// <param name="modelName">The model name.</param>
        /// <param name="firmwareVersion">The firmware version.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="displayAddress">The address to show to the user.</param>
        /// <param name="isLocalAddress">Whether the address is a local address.</param>
        /// <param name="isMultiplePortDevice">Whether the camera can have multiple video ports.</param>
        /// <param name="videoPort">The video port.</param>
        public GeneralCameraInformation(
            string address,
            int port,
            string name,
            string modelName,
            string firmwareVersion,
            string serialNumber,
            string displayAddress,
            bool isLocalAddress,
            bool isMultiplePortDevice,
            int videoPort)
        {
            // All values are captured once and have private setters, so the dialog sees a fixed
            // snapshot of the camera at the moment it opened.
            Address = address;
            Port = port;
            Name = name;
            ModelName = modelName;
            FirmwareVersion = firmwareVersion;
            SerialNumber = serialNumber;
            // DisplayAddress arrives already formatted and may be the remote access text rather
            // than an address. Address and Port stay raw so that links can be built from them.
            DisplayAddress = displayAddress;
            IsLocalAddress = isLocalAddress;
            IsMultiplePortDevice = isMultiplePortDevice;
            // VideoPort is one-based, taken from the source index plus one. The dialog shows it
            // only when IsMultiplePortDevice is true.
            VideoPort = videoPort;
        }

        /// <summary>
        /// Gets the camera name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the camera address.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public string FirmwareVersion { get; private set; }

        /// <summary>
        /// Gets the model name.
        /// </summary>
        public string ModelName { get; private set; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the camera port.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets the address to show to the user.
        /// </summary>
        public string DisplayAddress { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the address is a local address.
        /// </summary>
        public bool IsLocalAddress { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the camera can have multiple video ports.
        /// </summary>
        public bool IsMultiplePortDevice { get; private set; }

        /// <summary>
        /// Gets the video port.
        /// </summary>
        public int VideoPort { get; private set; }
    }
}
