namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System;
    using Telvonex.Core.Contracts;

    /// <summary>
    /// Stores the required data for discovered item view model.
    /// </summary>
    public class DiscoveredItemViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="DiscoveredItemViewModelParameters"/> class.
        /// </summary>
        /// <param name="address">
        /// The address of the device.
        /// </param>
        /// <param name="port">
        /// The port of the device.
        /// </param>
        /// <param name="videoSourceIndex">
        /// The video source index of the device.
        /// </param>
        /// <param name="serialNumber">
        /// The serial number of the device.
        /// </param>
        /// <param name="password">
        /// The password of the device.
        /// </param>
        /// <param name="appendCameraItem">
        /// A delegate to the CameraItemViewModel.
        /// </param>
        /// <param name="appendPasswordItem">
        /// A delegate to the PasswordItemViewModel.
        /// </param>
        /// <param name="appendInvalidItem">
        /// A delegate to the InvalidItemViewModel.
        /// </param>
        /// <param name="internetCameraInfo">
        /// If the device is from other site, contains information about
        /// that.
        /// </param>
        /// <param name="isManuallyAdded">
        /// Whether the camera was added manually or not.
        /// </param>
        /// <param name="isAddedFromOtherSite">
        /// If this view model is for a camera added from another site,
        /// relevant properties should be set when creating the
        /// ChannelItemsViewModel.
        /// </param>
        public DiscoveredItemViewModelParameters(
            string address,
            int port,
            int videoSourceIndex,
            string serialNumber,
            string password,
            Func<CameraItemViewModelParameters, bool> appendCameraItem,
            Func<PasswordItemViewModelParameters, bool> appendPasswordItem,
            Func<InvalidItemViewModelParameters, bool> appendInvalidItem,
            OtherSites.InternetCameraInfo internetCameraInfo = null,
            bool isManuallyAdded = false,
            bool isAddedFromOtherSite = false)
        {
            // Only address, port and the three append delegates are checked. serialNumber,
            // password and internetCameraInfo may be null, and videoSourceIndex is stored as
            // given, including zero or negative values.
            Parameter.RequiresNotNullOrWhiteSpace(address, "address");
            // A port of 0 or below throws, so every instance holds a port of at least 1.
            Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", port);
            Parameter.RequiresNotNull(appendCameraItem, "appendCameraItem");
            Parameter.RequiresNotNull(appendPasswordItem, "appendPasswordItem");
            Parameter.RequiresNotNull(appendInvalidItem, "appendInvalidItem");

            this.Address = address;
            this.Port = port;
            this.SerialNumber = serialNumber;
            this.VideoSourceIndex = videoSourceIndex;
            this.Password = password;
            // The delegates are only stored here and are not invoked; each one receives the
            // parameters for the item it appends.
            this.AppendCameraItem = appendCameraItem;
            this.AppendPasswordItem = appendPasswordItem;
            this.AppendInvalidItem = appendInvalidItem;
            this.InternetCameraInfo = internetCameraInfo;
            // These two flags have public setters and can still change after construction. All
            // other values are fixed once this constructor returns.
            this.IsManuallyAdded = isManuallyAdded;
            this.IsAddedFromOtherSite = isAddedFromOtherSite;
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
        /// Gets the device password.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Gets the delegate for append CameraItemViewModel.
        /// </summary>
        public Func<CameraItemViewModelParameters, bool> AppendCameraItem { get; private set; }

        /// <summary>
        /// Gets the delegate for append PasswordItemViewModel.
        /// </summary>
        public Func<PasswordItemViewModelParameters, bool> AppendPasswordItem { get; private set; }

        /// <summary>
        /// Gets the delegate for append InvalidItemViewModel.
        /// </summary>
        public Func<InvalidItemViewModelParameters, bool> AppendInvalidItem { get; private set; }

        /// <summary>
        /// Gets information about the device if it is from other site.
        /// </summary>
        public OtherSites.InternetCameraInfo InternetCameraInfo { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the camera was added manually or not.
        /// </summary>
        public bool IsManuallyAdded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the cameras is from another site.
        /// </summary>
        public bool IsAddedFromOtherSite { get; set; }

        /// <summary>
        /// Gets the video source index of the device.
        /// </summary>
        public int VideoSourceIndex { get; private set; }
    }
}
