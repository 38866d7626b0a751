using System;
using System.Globalization;
using System.Net;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    /// <summary>
    /// A camera that the install steps set up.
    /// </summary>
    public class InstallCamera
    {
        private readonly string address;
        private readonly int port;
        private readonly NetworkCredential credentials;
        private readonly int videoSourceIndex;
        private readonly bool isMultiplePortDevice;
        private readonly bool isMultipleViewDevice;

        public InstallCamera(string address, int port, string serialNumber, NetworkCredential credentials, int videoSourceIndex, string modelName, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            this.address = address;
            this.port = port;
            this.credentials = credentials;
            this.videoSourceIndex = videoSourceIndex;
            this.isMultiplePortDevice = isMultiplePortDevice;
            this.isMultipleViewDevice = isMultipleViewDevice;
            SerialNumber = serialNumber;
            ModelName = modelName;
        }

        public string SerialNumber { get; private set; }

        public string ModelName { get; private set; }

        /// <summary>The disk (SD card, or the network share's disk) the camera records to; null: it does not record.</summary>
        public Disk StorageToUse { get; set; }

        public bool IsStorageToUseSDCard
        {
            get { return StorageToUse != null && StorageToUse.IsSDCard; }
        }

        /// <summary>A network share the camera is to record to that it does not have yet (the install adds it).</summary>
        public NetworkShareInfo ShareToInstall { get; set; }

        /// <summary>The tilt orientation chosen in the setup wizard for a fisheye camera that had none (NotApplicable otherwise).</summary>
        public Telvonex.Dewarp.TiltOrientation TiltOrientation { get; set; }

        public bool IsStorageToUseNetworkShare
        {
            get { return StorageToUse != null ? StorageToUse.IsNetworkShare : ShareToInstall != null; }
        }

        public VapixDevice ToVapixDevice()
        {
            return new VapixDevice(address, port, credentials);
        }

        public VapixCamera ToVapixCamera()
        {
            return new VapixCamera(address, port, credentials, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
        }

        /// <summary>The camera as the program's services take it; it has no place in a site yet (an empty id).</summary>
        public Camera ToCamera()
        {
            return new Camera(new CameraId(Guid.Empty), ModelName, address, port, SerialNumber, credentials, videoSourceIndex);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} serial {1} source {2} at {3}:{4}",
                ModelName, SerialNumber, videoSourceIndex, address, port);
        }
    }
}
