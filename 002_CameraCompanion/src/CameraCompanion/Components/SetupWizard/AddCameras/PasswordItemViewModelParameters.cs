namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System;
    using Telvonex.Core.Contracts;

    /// <summary>
    /// Stores the required data for password item view model.
    /// </summary>
    public class PasswordItemViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="PasswordItemViewModelParameters"/> class.
        /// </summary>
        /// <param name="address">
        /// The address of the device.
        /// </param>
        /// <param name="port">
        /// The port of the device.
        /// </param>
        /// <param name="serialNumber">
        /// The serial number of the device.
        /// </param>
        /// <param name="appendCameraItem">
        /// A delegate to the CameraItemViewModel.
        /// </param>
        /// <param name="appendInvalidItem">
        /// A delegate to the InvalidItemViewModel.
        /// </param>
        /// <param name="internetCameraInfo">
        /// Information about the camera if it is from another site.
        /// </param>
        /// <param name="isManuallyAdded">
        /// Whether the camera was added manually or not.
        /// </param>
        public PasswordItemViewModelParameters(
            string address,
            int port,
            string serialNumber,
            Func<CameraItemViewModelParameters, bool> appendCameraItem,
            Func<InvalidItemViewModelParameters, bool> appendInvalidItem,
            OtherSites.InternetCameraInfo internetCameraInfo,
            bool isManuallyAdded = false)
        {
            // The checks match the discovered-item parameters, but there is no password or
            // append-password delegate. serialNumber and internetCameraInfo are not checked and
            // may be null, even though internetCameraInfo has no default and must always be
            // passed.
            Parameter.RequiresNotNullOrWhiteSpace(address);
            // Any port below 1 throws.
            Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", port);
            Parameter.RequiresNotNull(appendCameraItem);
            Parameter.RequiresNotNull(appendInvalidItem);

            this.Address = address;
            this.Port = port;
            this.SerialNumber = serialNumber;
            this.AppendCameraItem = appendCameraItem;
            this.AppendInvalidItem = appendInvalidItem;
            this.InternetCameraInfo = internetCameraInfo;
            // Unlike on the discovered-item parameters, IsManuallyAdded has a private setter and
            // cannot change after construction.
            this.IsManuallyAdded = isManuallyAdded;
        }

        /// <summary>
        /// Gets the device address.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the device port.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets the device serial number.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the delegate for append CameraItemViewModel.
        /// </summary>
        public Func<CameraItemViewModelParameters, bool> AppendCameraItem { get; private set; }

        /// <summary>
        /// Gets the delegate for append InvalidItemViewModel.
        /// </summary>
        public Func<InvalidItemViewModelParameters, bool> AppendInvalidItem { get; private set; }

        /// <summary>
        /// Gets information about the camera in case it is from another site.
        /// </summary>
        public OtherSites.InternetCameraInfo InternetCameraInfo { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the camera was added manually or not.
        /// </summary>
        public bool IsManuallyAdded { get; private set; }
    }
}
