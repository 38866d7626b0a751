using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// Reads the storages of a camera's device, each with the cameras of the site that record to it.
    /// </summary>
    internal interface IStorageConfigurationRetriever
    {
        Task<IDictionary<StorageConfiguration, IList<Camera>>> GetStorageConfigurationsAsync(Camera camera);
    }
}
