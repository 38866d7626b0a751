// Stand-in for the maker's library Telvonex.Vapix: a device's disks (SD cards and the bound network share).
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Disks
{
    public interface IDiskClient
    {
        Task<IEnumerable<Disk>> ListDisksAsync(VapixDevice device, CancellationToken ct);

        /// <summary>A <see cref="VapixException"/> when the device cannot mount the disk.</summary>
        Task MountDiskAsync(VapixDevice device, string diskId, CancellationToken ct);

        Task UnmountDiskAsync(VapixDevice device, string diskId, CancellationToken ct);

        /// <summary>Formats the (unmounted) disk; a <see cref="VapixException"/> when the device refuses.</summary>
        Task FormatDiskAsync(VapixDevice device, string diskId, DiskFileSystem fileSystem, CancellationToken ct);

        /// <summary>The file systems the disk can have.</summary>
        Task<IList<FileSystemCapabilities>> GetCapabilitiesAsync(VapixDevice device, string diskId, CancellationToken ct);
    }
}
