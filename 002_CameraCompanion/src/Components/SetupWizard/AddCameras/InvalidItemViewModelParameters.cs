namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using Telvonex.Core.Contracts;
    using CameraCompanion.Cameras.AddCameras.Private;

    /// <summary>
    /// Stores the required data for invalid item view model.
    /// </summary>
    public class InvalidItemViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidItemViewModelParameters"/> class.
        /// </summary>
        /// <param name="address">
        /// The address of the device.
        /// </param>
        /// <param name="port">
        /// The port of the device.
        /// </param>
        /// <param name="cameraInfo">
        /// The camera information.
        /// </param>
        /// <param name="status">
        /// The status of the device.
        /// </param>
        /// <param name="internetCameraInfo">
        /// The internet camera info, relevant for cameras being displayed from site connections.
        /// </param>
        /// <param name="isManuallyAdded">
        /// Whether the camera was added manually or not.
        /// </param>
        public InvalidItemViewModelParameters(
            string address,
            int port,
            CameraInfo cameraInfo,
            CameraItemStatus status,
            OtherSites.InternetCameraInfo internetCameraInfo,
            bool isManuallyAdded = false)
        {
            // cameraInfo and internetCameraInfo are not checked and may be null. A null cameraInfo
            // leads to the shorter upgrade tooltip.
            Parameter.RequiresNotNullOrWhiteSpace(address, "address");
            Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", port);
            // Only the three failure states are accepted, and a status such as Ok throws here.
            // This is what lets the tooltip and title switches in InvalidItemViewModel throw on
            // any other value.
            Parameter.Requires(
                status == CameraItemStatus.InvalidFirmware
                    || status == CameraItemStatus.NotSupported
                    || status == CameraItemStatus.NoLocalStorage,
                "status was " + status);

            this.Address = address;
            this.Port = port;
            this.Status = status;
            this.InternetCameraInfo = internetCameraInfo;
            this.CameraInfo = cameraInfo;
            this.IsManuallyAdded = isManuallyAdded;
        }

        /// <summary>
        /// Gets the device address.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the device camera information.
        /// </summary>
        public CameraInfo CameraInfo { get; private set; }

        /// <summary>
        /// Gets the device port.
        /// </summary>
        public int Port { get; private set; }  

        /// <summary>
        /// Gets the device status.
        /// </summary>
        public CameraItemStatus Status { get; private set; }

        /// <summary>
        /// Gets information about the other site in case of using a site connection.
        /// </summary>
        public OtherSites.InternetCameraInfo InternetCameraInfo { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the camera was added manually or not.
        /// </summary>
        public bool IsManuallyAdded { get; private set; }
    }
}
