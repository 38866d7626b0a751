using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;
using Telvonex.Vapix.Shares;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// A camera's disks (SD cards and the bound network share) and the network shares it knows.
    /// </summary>
    public interface IStorageService
    {
        /// <summary>The network shares and the SD cards that can hold ext4, which recordings need.</summary>
        Task<IList<Disk>> GetConfigurableDisksAsync(VapixDevice device, CancellationToken ct);

        /// <summary>The camera tries the share.</summary>
        Task<NetworkShareTestResult> TestNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShare, CancellationToken cancellationToken);

        /// <summary>The camera at that address tries the share.</summary>
        Task<NetworkShareTestResult> TestNetworkShareAsync(string address, int port, NetworkCredential credentials, NetworkShareInfo networkShare, CancellationToken cancellationToken);

        Task MountDiskAsync(VapixDevice device, string diskId, CancellationToken ct);

        Task UnmountDiskAsync(VapixDevice device, string diskId, CancellationToken ct);

        Task FormatDiskAsync(VapixDevice device, string diskId, DiskFileSystem fileSystem);

        /// <summary>Lets the camera remove recordings older than <paramref name="cleanupMaxAge"/> days (by default the setting's).</summary>
        Task SetAutomaticDiskCleanupAsync(VapixDevice device, string diskGroup, int? cleanupMaxAge = null);

        Task<int?> GetAutomaticDiskCleanupMaxAgeAsync(VapixDevice device, string diskGroup, CancellationToken ct);

        /// <summary>Makes the share the camera's network share disk; answers the disk id.</summary>
        Task<string> BindNetworkShareAsync(VapixDevice device, string shareId, bool autoMount = false);

        Task UnbindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct);

        /// <summary>Adds the share to the camera; answers its share id.</summary>
        Task<string> ConnectNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShare);

        Task<string> ModifyNetworkShareAsync(VapixDevice device, string shareId, NetworkShareInfo networkShare);

        Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(VapixDevice device, CancellationToken ct);
    }
}
