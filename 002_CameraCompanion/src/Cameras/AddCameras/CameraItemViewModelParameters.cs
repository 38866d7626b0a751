using Telvonex.Core.Contracts;
using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;
using System.Net;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Enscapsulates the arguments needed to add a camera to list of cameras in add camera dialog.
    /// </summary>
    public class CameraItemViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CameraItemViewModelParameters"/> class.
        /// </summary>
        public CameraItemViewModelParameters(
            string address,
            int port,
            NetworkCredential credentials,
            int videoSourceIndex,
            int videoSourceCount,
            bool hasPirSupport,
            string serialNumber,
            string firmwareVersion,
            string modelName,
            bool isMultipleViewDevice,
            string viewAreaName,
            InternetCameraInfo internetCameraInfo,
            string localAddressInOriginalSite,
            bool isManuallyAdded = false,
            bool isAddedFromOtherSite = false)
        {
            // Address, serial number, firmware version and model name must be non-blank.
            // Credentials must be non-null. The view area name, InternetCameraInfo and the local
            // address in the original site are not checked and may be null.
            Parameter.RequiresNotNullOrWhiteSpace(address);
            // Zero and negative ports are rejected. There is no upper bound check, so 70000
            // passes.
            Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", port);
            Parameter.RequiresNotNull(credentials);
            // The index is zero-based. It is not checked against videoSourceCount, and
            // videoSourceCount itself is not validated.
            Parameter.Requires(videoSourceIndex >= 0, "Invalid video source index: {0}", videoSourceIndex);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNullOrWhiteSpace(firmwareVersion);
            Parameter.RequiresNotNullOrWhiteSpace(modelName);

            this.Address = address;
            this.Port = port;
            this.Credentials = credentials;
            this.VideoSourceIndex = videoSourceIndex;
            this.VideoSourceCount = videoSourceCount;
            this.HasPirSupport = hasPirSupport;
            this.SerialNumber = serialNumber;
            this.FirmwareVersion = firmwareVersion;
            this.ModelName = modelName;
            this.IsMultipleViewDevice = isMultipleViewDevice;
            this.ViewAreaName = viewAreaName;
            this.InternetCameraInfo = internetCameraInfo;
            // LocalAddressInOriginalSite and IsAddedFromOtherSite are the only properties with
            // public setters. They may change after construction without any validation.
            this.LocalAddressInOriginalSite = localAddressInOriginalSite;
            // Both optional flags default to false when omitted.
            this.IsManuallyAdded = isManuallyAdded;
            this.IsAddedFromOtherSite = isAddedFromOtherSite;
        }

        /// <summary>
        /// Gets the Address.
        /// </summary>
        public string Address{ get; private set; }

        /// <summary>
        /// Gets the Port.
        /// </summary>
        public int Port{ get; private set; }

        /// <summary>
        /// Gets the Credentials.
        /// </summary>
        public NetworkCredential Credentials { get; private set; }

        /// <summary>
        /// Gets the VideoSourceIndex.
        /// </summary>
        public int VideoSourceIndex { get; private set; }

        /// <summary>
        /// Gets the VideoSourceCount.
        /// </summary>
        public int VideoSourceCount { get; private set; }

        /// <summary>
        /// Gets the HasPirSupport.
        /// </summary>
        public bool HasPirSupport { get; private set; }

        /// <summary>
        /// Gets the SerialNumber.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the FirmwareVersion.
        /// </summary>
        public string FirmwareVersion { get; private set; }

        /// <summary>
        /// Gets the ModelName.
        /// </summary>
        public string ModelName { get; private set; }

        /// <summary>
        /// Gets the IsMultipleViewDevice.
        /// </summary>
        public bool IsMultipleViewDevice { get; private set; }

        /// <summary>
        /// Gets the ViewAreaName.
        /// </summary>
        public string ViewAreaName { get; private set; }

        /// <summary>
        /// Gets the InternetCameraInfo.
        /// </summary>
        public InternetCameraInfo InternetCameraInfo { get; private set; }

        /// <summary>
        /// Gets the LocalAddressInOriginalSite.
        /// </summary>
        public string LocalAddressInOriginalSite { get; set; }

        /// <summary>
        /// Gets a value indicating if the camera is manually added.
        /// </summary>
        public bool IsManuallyAdded { get; private set; }

        /// <summary>
        /// Gets a value indicating if the camera is added from the other site view.
        /// </summary>
        public bool IsAddedFromOtherSite { get; set; }
    }
}
