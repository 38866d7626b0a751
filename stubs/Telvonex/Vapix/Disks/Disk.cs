// Stand-in for the maker's library Telvonex.Vapix: a disk of a device (an SD card, or the network share bound to it), as the device reports it.
namespace Telvonex.Vapix.Disks
{
    public class Disk
    {
        /// <summary>The disk id of the device's network share.</summary>
        public const string NetworkShareId = "NetworkShare";

        public Disk(string id, string name, string group, DiskConnectionStatus status, DiskFileSystem fileSystem, long totalSize, long freeSize,
            bool isDiskFull, bool isDiskLocked, bool isDiskReadOnly)
        {
            Id = id;
            Name = name;
            Group = group;
            Status = status;
            FileSystem = fileSystem;
            TotalSize = totalSize;
            FreeSize = freeSize;
            IsDiskFull = isDiskFull;
            IsDiskLocked = isDiskLocked;
            IsDiskReadOnly = isDiskReadOnly;
        }

        /// <summary>"SD_DISK", "SD_DISK_2", … or <see cref="NetworkShareId"/>.</summary>
        public string Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>The parameter group of the disk's settings (Storage.GROUP.*).</summary>
        public string Group { get; private set; }

        public DiskConnectionStatus Status { get; private set; }

        public DiskFileSystem FileSystem { get; private set; }

        /// <summary>In kilobytes.</summary>
        public long TotalSize { get; private set; }

        /// <summary>In kilobytes.</summary>
        public long FreeSize { get; private set; }

        public bool IsDiskFull { get; private set; }

        public bool IsDiskLocked { get; private set; }

        public bool IsDiskReadOnly { get; private set; }

        public bool IsSDCard => Id != null && Id.StartsWith("SD_DISK", System.StringComparison.Ordinal);

        /// <summary>What follows "SD_DISK" in the id of an SD card (empty for the first card, "2" for a second); null for other disks.</summary>
        public string SDCardIdSuffix => IsSDCard ? Id.Substring("SD_DISK".Length) : null;

        public bool IsNetworkShare => Id == NetworkShareId;

        public override string ToString()
        {
            return Id + " (" + Status + ", " + FileSystem + ")";
        }
    }
}
