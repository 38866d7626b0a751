/*
 * Reads a camera's storages from the device and makes one of them ready.
 * RetrieveStorageConfigurationsAsync turns each configurable disk into a StorageConfiguration,
 * adding the bound share and its NAS check for network-share disks and the clean-up age for every
 * disk, one awaited call after another. SetStorageConfigurationAsync picks the prepare call by
 * what the configuration holds: no disk, an SD card, or an existing share disk. It turns a
 * PrepareStorageException or a missing disk into StorageConfigurationException and returns a
 * configuration built from the prepared disk.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix.Disks;
using Telvonex.Vapix.Shares;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage;

namespace CameraCompanion.Devices.Parameters.Private
{
    internal class StorageConfigurationService : IStorageConfigurationService
    {
        private readonly IStorageService storageService;
        private readonly IPrepareStorageService prepareStorageService;
        private readonly INasService nasService;

        public StorageConfigurationService(IStorageService storageService, IPrepareStorageService prepareStorageService, INasService nasService)
        {
            this.storageService = storageService;
            this.prepareStorageService = prepareStorageService;
            this.nasService = nasService;
        }

        /// <summary>
        /// The camera's SD cards and its network share disk, each with the age after which the camera removes its recordings,
        /// the latter with the share bound to it (and whether that share is on a NAS the program configures).
        /// </summary>
        public async Task<IList<StorageConfiguration>> RetrieveStorageConfigurationsAsync(Camera camera, CancellationToken ct)
        {
            var device = camera.ToVapixDevice();
            var disks = await storageService.GetConfigurableDisksAsync(device, ct);
            var configurations = new List<StorageConfiguration>();
            // Listed lazily, at most once per call, and only if some disk is a network share; null
            // means not listed yet.
            IList<NetworkShare> shares = null;
            foreach (var disk in disks)
            {
                StorageConfiguration configuration;
                NetworkShare share = null;
                if (disk.IsNetworkShare)
                {
                    shares = shares ?? (await storageService.ListNetworkSharesAsync(device, ct)).ToList();
                    // Only a share bound to this disk counts. A network-share disk with no bound
                    // share falls through to the plain configuration.
                    share = shares.FirstOrDefault(s => s.IsBound && s.DiskId == disk.Id);
                }

                if (share != null)
                {
                    // Asked once per bound share; the answer records whether the program can
                    // configure that NAS itself.
                    var isAutoConfigurable = await nasService.IsAutoConfigurableNasAsync(share.Address, ct);
                    configuration = new StorageConfiguration(disk, share, isAutoConfigurable);
                }
                else
                {
                    configuration = new StorageConfiguration(disk);
                }

                // Read by disk group for every disk, SD card or share alike, and stored as
                // returned.
                configuration.CleanUpMaxAgeForDisk = await storageService.GetAutomaticDiskCleanupMaxAgeAsync(device, disk.Group, ct);
                configurations.Add(configuration);
            }

            return configurations;
        }

        public async Task<StorageConfiguration> SetStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera)
        {
            var device = camera.ToVapixDevice();
            Disk disk;
            try
            {
                // The age is passed into every prepare call, so the camera gets its clean-up
                // setting together with the disk.
                var cleanUpMaxAge = storageConfiguration.CleanUpMaxAgeForDisk;
                // No disk means a share the camera does not have yet, described by
                // NetworkShareInfo.
                if (storageConfiguration.Disk == null)
                {
                    disk = await prepareStorageService.PrepareNewNetworkShareAsync(device, storageConfiguration.NetworkShareInfo, cleanUpMaxAge);
                }
                else if (storageConfiguration.IsSDCard)
                {
                    // The SD card call takes a list. Only the first prepared disk is used, and an
                    // empty answer leaves disk null.
                    disk = (await prepareStorageService.PrepareSDCardsAsync(device, new[] { storageConfiguration.Disk }, cleanUpMaxAge)).FirstOrDefault();
                }
                else
                {
                    disk = await prepareStorageService.PrepareNetworkShareAsync(device, storageConfiguration.Disk, cleanUpMaxAge);
                }
            }
            catch (PrepareStorageException e)
            {
                // Only PrepareStorageException is wrapped; any other exception passes through
                // unchanged.
                Log.Warn("Storage of {0} could not be made ready: {1}", camera.SerialNumber, e.Message);
                throw new StorageConfigurationException(e.Message, e);
            }

            if (disk == null)
            {
                // Reached when a prepare call returned no disk.
                throw new StorageConfigurationException("The camera " + camera.SerialNumber + " has no such storage");
            }

            // Built from the prepared disk alone, so it shows the disk as the camera reports it
            // after preparing.
            return new StorageConfiguration(disk);
        }
    }
}
