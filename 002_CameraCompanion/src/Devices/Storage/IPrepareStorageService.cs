using System.Collections.Generic;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Makes a camera's SD cards and network share ready for recordings: formatted to ext4, mounted, with automatic cleanup.
    /// </summary>
    public interface IPrepareStorageService
    {
        Task<IReadOnlyList<Disk>> PrepareSDCardsAsync(VapixDevice device, IEnumerable<Disk> disks, int? maxCleanUpAge = null);

        Task<Disk> PrepareNetworkShareAsync(VapixDevice device, Disk disk, int? maxCleanUpAge = null);

        /// <summary>Adds (or changes) the share on the camera, binds and mounts it; its disk.</summary>
        Task<Disk> PrepareNewNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShareInfo, int? maxCleanUpAge = null);
    }
}
