using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Devices.Parameters.Private
{
    internal class StorageConfigurationService : IStorageConfigurationService
    {
        private readonly IStorageService storageService;
        private readonly IPrepareStorageService prepareStorageService;

        public StorageConfigurationService(IStorageService storageService, IPrepareStorageService prepareStorageService)
        {
            this.storageService = storageService;
            this.prepareStorageService = prepareStorageService;
        }

        public async Task<IList<StorageConfiguration>> RetrieveStorageConfigurationsAsync(Camera camera, CancellationToken ct)
        {
            var disks = await storageService.GetConfigurableDisksAsync(camera.ToVapixDevice(), ct);
            return disks.Select(disk => new StorageConfiguration(disk)).ToList();
        }

        public async Task<StorageConfiguration> SetStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera)
        {
            var device = camera.ToVapixDevice();
            Disk disk;
            try
            {
                if (storageConfiguration.Disk == null)
                {
                    disk = await prepareStorageService.PrepareNewNetworkShareAsync(device, storageConfiguration.NetworkShareInfo);
                }
                else if (storageConfiguration.IsSDCard)
                {
                    disk = (await prepareStorageService.PrepareSDCardsAsync(device, new[] { storageConfiguration.Disk })).FirstOrDefault();
                }
                else
                {
                    disk = await prepareStorageService.PrepareNetworkShareAsync(device, storageConfiguration.Disk);
                }
            }
            catch (PrepareStorageException e)
            {
                Log.Warn("Storage of {0} could not be made ready: {1}", camera.SerialNumber, e.Message);
                throw new StorageConfigurationException(e.Message, e);
            }

            if (disk == null)
            {
                throw new StorageConfigurationException("The camera " + camera.SerialNumber + " has no such storage");
            }

            return new StorageConfiguration(disk);
        }
    }
}
