namespace CameraCompanion.Cameras.AddCameras
{
    using System;
    using Telvonex.Core.Contracts;
    using CameraCompanion.Cameras.AddCameras.OtherSites;

    /// <summary>
    /// Parameters for the <see cref="PasswordItemViewModel"/> view model.
    /// </summary>
    internal class PasswordItemViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordItemViewModelParameters"/> class.
        /// </summary>
        /// <param name="address">The address</param>
        /// <param name="port">The port</param>
        /// <param name="serialNumber">The serial number</param>
        /// <param name="appendCameraItem">Function to call after successfully setting the password.</param>
        /// <param name="appendInvalidItem">Function to call after the password setting fails.</param>
        /// <param name="internetCameraInfo">The internet camera info</param>
        /// <param name="isManuallyAdded">True if the device was added manually.</param>
        public PasswordItemViewModelParameters(string address, int port, string serialNumber, Func<CameraItemViewModelParameters, bool> appendCameraItem, Func<InvalidItemViewModelParameters, bool> appendInvalidItem, InternetCameraInfo internetCameraInfo, bool isManuallyAdded = false)
        {
            // Same address and port rules as InvalidItemViewModelParameters, except that no
            // argument names are passed to these checks.
            Parameter.RequiresNotNullOrWhiteSpace(address);
            Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", port);
            // Both callbacks are required, because per the parameter docs one is called when
            // setting the password succeeds and the other when it fails.
            Parameter.RequiresNotNull(appendCameraItem);
            Parameter.RequiresNotNull(appendInvalidItem);
            this.Address = address;
            this.Port = port;
            // serialNumber and internetCameraInfo are not checked and may be null.
            this.SerialNumber = serialNumber;
            this.AppendCameraItem = appendCameraItem;
            this.AppendInvalidItem = appendInvalidItem;
            this.InternetCameraInfo = internetCameraInfo;
            // Defaults to false when the caller does not pass it.
            this.IsManuallyAdded = isManuallyAdded;
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the port.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the function for appending add camera item.
        /// </summary>
        public Func<CameraItemViewModelParameters, bool> AppendCameraItem { get; private set; }

        /// <summary>
        /// Gets the function for appending invalid add camera item.
        /// </summary>
        public Func<InvalidItemViewModelParameters, bool> AppendInvalidItem { get; private set; }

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
