using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Devices.Parameters
{
    /// <summary>
    /// The storages (SD cards and network share) a camera can record to, and making one of them ready.
    /// </summary>
    public interface IStorageConfigurationService
    {
        Task<IList<StorageConfiguration>> RetrieveStorageConfigurationsAsync(Camera camera, CancellationToken ct);

        /// <summary>
        /// Makes the storage ready on the camera (a new share is added, bound and mounted; an SD card formatted and
        /// mounted) and answers the disk the camera now has for it; its share and clean-up age are read with
        /// <see cref="RetrieveStorageConfigurationsAsync"/>.
        /// </summary>
        /// <exception cref="StorageConfigurationException">The storage could not be made ready.</exception>
        Task<StorageConfiguration> SetStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera);
    }
}
