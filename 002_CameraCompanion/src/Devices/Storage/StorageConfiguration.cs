using Telvonex.Vapix.Disks;
using Telvonex.Vapix.Shares;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Where a camera records: one of its SD cards, or a network share.
    /// </summary>
    public class StorageConfiguration
    {
        private readonly bool supportsAutoStorageAssignment;

        public StorageConfiguration(Disk disk)
        {
            Disk = disk;
        }

        public StorageConfiguration(Disk disk, NetworkShare networkShare, bool supportsAutoStorageAssignment = false)
        {
            Disk = disk;
            NetworkShare = networkShare;
            this.supportsAutoStorageAssignment = supportsAutoStorageAssignment;
        }

        public StorageConfiguration(NetworkShareInfo networkShareInfo, bool supportsAutoStorageAssignment)
        {
            NetworkShareInfo = networkShareInfo;
            this.supportsAutoStorageAssignment = supportsAutoStorageAssignment;
        }

        public Disk Disk { get; private set; }

        public NetworkShareInfo NetworkShareInfo { get; private set; }

        public string DiskId => Disk?.Id;

        /// <summary>The camera's share behind a network share disk.</summary>
        public NetworkShare NetworkShare { get; private set; }

        public bool IsSDCard => Disk != null && Disk.IsSDCard;

        public bool IsNetworkShare => NetworkShareInfo != null || Disk != null && Disk.IsNetworkShare;

        /// <summary>The network share's path (\\host\share); null for an SD card, or a share disk whose share the camera did not list.</summary>
        public string Path => NetworkShareInfo != null ? NetworkShareInfo.Path : NetworkShare?.Path;

        /// <summary>A network share on a NAS that the program configures (its users and quotas).</summary>
        public bool IsAutoConfigurable => IsNetworkShare && supportsAutoStorageAssignment;

        /// <summary>
        /// The age in days after which the camera removes recordings from this storage; null when it keeps them.
        /// </summary>
        public int? CleanUpMaxAgeForDisk { get; set; }

        /// <summary>
        /// An SD card that the program can make ready itself (by formatting it to ext4 and mounting it), or a share on a
        /// NAS that the program configures.
        /// </summary>
        public bool CanBeRepairedAutomatically()
        {
            if (IsSDCard)
            {
                return Disk.FileSystem != DiskFileSystem.Ext4 || Disk.Status == DiskConnectionStatus.Unmounted;
            }

            return IsAutoConfigurable;
        }
    }
}
