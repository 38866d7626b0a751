namespace CameraCompanion.Cameras.AddCameras
{
    using Telvonex.Core.Contracts;
    using CameraCompanion.Cameras.AddCameras.OtherSites;
    using CameraCompanion.Cameras.AddCameras.Private;

    /// <summary>
    /// Parameters for the <see cref="InvalidItemViewModel"/> view model.
    /// </summary>
    internal class InvalidItemViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidItemViewModelParameters"/> class.
        /// </summary>
        /// <param name="address">The address</param>
        /// <param name="port">The port</param>
        /// <param name="cameraInfo">The camera info.</param>
        /// <param name="status">The status</param>
        /// <param name="internetCameraInfo">The internet camera info</param>
        /// <param name="isManuallyAdded">True if the device was added manually.</param>
        public InvalidItemViewModelParameters(string address, int port, CameraInfo cameraInfo, CameraItemStatus status, InternetCameraInfo internetCameraInfo, bool isManuallyAdded = false)
        {
            // Address must hold non-whitespace text and port must be positive; zero or negative
            // ports are rejected.
            Parameter.RequiresNotNullOrWhiteSpace(address, "address");
            Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", port);
            // Only these three statuses are allowed, because InvalidItemViewModel's ToolTipText
            // and TitleText throw for any other.
            Parameter.Requires(status == CameraItemStatus.InvalidFirmware || status == CameraItemStatus.NotSupported ||
            status == CameraItemStatus.NoLocalStorage, "status was " + status);
            this.Address = address;
            this.Port = port;
            this.Status = status;
            // internetCameraInfo and cameraInfo are not checked and may be null. A null cameraInfo
            // gives the generic upgrade tooltip.
            this.InternetCameraInfo = internetCameraInfo;
            this.CameraInfo = cameraInfo;
            // Defaults to false when the caller does not pass it.
            this.IsManuallyAdded = isManuallyAdded;
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the camera info struct.
        /// </summary>
        public CameraInfo CameraInfo { get; private set; }

        /// <summary>
        /// Gets the port.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets the status
        /// </summary>
        public CameraItemStatus Status { get; private set; }

        /// <summary>
        /// Gets information about the internet camera if applicable.
        /// </summary>
        public InternetCameraInfo InternetCameraInfo { get; private set; }

        /// <summary>
        /// Gets a value indicating if the device was manually added.
        /// </summary>
        public bool IsManuallyAdded { get; private set; }
    }
}
