using System.Collections.Generic;
using System.Net;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// A camera chosen in the setup wizard, with what the wizard learnt of it and what it decides for it.
    /// </summary>
    public class WizardCamera
    {
        public WizardCamera(
            string name,
            string address,
            int port,
            string serialNumber,
            NetworkCredential credentials,
            int videoSourceIndex,
            string modelName,
            bool hasPirSupport,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            string firmwareVersion,
            string localAddressInOriginalSite,
            bool isAddedFromOtherSite)
        {
            Name = name;
            Address = address;
            Port = port;
            SerialNumber = serialNumber;
            Credentials = credentials;
            VideoSourceIndex = videoSourceIndex;
            ModelName = modelName;
            HasPirSupport = hasPirSupport;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
            FirmwareVersion = firmwareVersion;
            LocalAddressInOriginalSite = localAddressInOriginalSite;
            IsAddedFromOtherSite = isAddedFromOtherSite;
        }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public string SerialNumber { get; private set; }

        public NetworkCredential Credentials { get; private set; }

        public int VideoSourceIndex { get; private set; }

        public string ModelName { get; private set; }

        public bool HasPirSupport { get; private set; }

        public bool IsMultiplePortDevice { get; private set; }

        public bool IsMultipleViewDevice { get; private set; }

        public string FirmwareVersion { get; private set; }

        public string LocalAddressInOriginalSite { get; private set; }

        public bool IsAddedFromOtherSite { get; private set; }

        /// <summary>The tilt orientation chosen for a fisheye camera that has none (NotApplicable otherwise).</summary>
        public Telvonex.Dewarp.TiltOrientation TiltOrientation { get; set; }

        public bool IsAlreadyInstalled { get; set; }

        public bool CameraNeedsStorage { get; set; }

        public bool CameraNeedsNas { get; set; }

        public string NetworkSharePath { get; set; }

        /// <summary>
        /// Whether the camera can record to a network share: every camera the wizard adds can, as it has local storage (the
        /// add-cameras page refuses a camera without).
        /// </summary>
        public bool IsNetworkShareCapable => true;

        /// <summary>The disks the camera offers for recordings (empty when it is installed already).</summary>
        public IList<Disk> Disks { get; } = new List<Disk>();

        /// <summary>The disk the camera is to record to: an SD card or its network share; null for a live view camera.</summary>
        public Disk StorageToUse { get; set; }

        /// <summary>The network share the camera is to record to, chosen in the network share wizard; null when none.</summary>
        public NetworkShareInfo ShareToInstall { get; set; }

        public bool IsStorageToUseSDCard => StorageToUse != null && StorageToUse.IsSDCard;

        public bool IsStorageToUseNetworkShare => StorageToUse != null && StorageToUse.IsNetworkShare;

        public bool HasShareToInstall => ShareToInstall != null;

        /// <summary>The size of the disk to use, in kilobytes (0 when none).</summary>
        public long TotalStorageSize => StorageToUse != null ? StorageToUse.TotalSize : 0;

        public VapixDevice ToVapixDevice()
        {
            return new VapixDevice(Address, Port, Credentials);
        }

        /// <summary>
        /// The camera as it joins the site's list, reached with the site's credentials.
        /// </summary>
        public AddableCamera ConvertToAddableCamera(NetworkCredential siteCredentials)
        {
            return new AddableCamera(Name, Address, Port, SerialNumber, siteCredentials, VideoSourceIndex, LocalAddressInOriginalSite);
        }
    }
}
