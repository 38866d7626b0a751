/*
 * Prepares a camera's storage for recording by sending disk and network-share commands through an
 * IStorageService. SD cards are first checked against the camera's configurable disks. Ext4 cards
 * are kept and mounted, while exFAT and FAT32 cards are reformatted to ext4 before mounting. A new
 * network share replaces every mounted and bound share, is bound and mounted, and is then read
 * back from the camera. Each path ends by turning on automatic cleanup for the disk's group, and
 * since the public methods take no cancellation token, every call passes CancellationToken.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;
using Telvonex.Vapix.Shares;
using Common.Settings;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class PrepareStorageService : IPrepareStorageService
    {
        /// <summary>
        /// Carries every camera call made by this class; apart from the default cleanup age below,
        /// the class keeps no other state.
        /// </summary>
        private readonly IStorageService storageService;
        /// <summary>
        /// Read only by PrepareNewNetworkShareAsync, and only when the caller passes no cleanup
        /// age.
        /// </summary>
        private readonly ICleanupAgeNetworkShareDefaultSetting cleanupAgeNetworkShareDefaultSetting;

        public PrepareStorageService(
            IStorageService storageService,
            ICleanupAgeNetworkShareDefaultSetting cleanupAgeNetworkShareDefaultSetting)
        {
            this.storageService = storageService;
            this.cleanupAgeNetworkShareDefaultSetting = cleanupAgeNetworkShareDefaultSetting;
        }

        /// <summary>
        /// Returns the prepared disks in input order. A disk skipped through IsMountFailure makes
        /// the list shorter than the input. An empty input still costs one disk query and yields an
        /// empty list.
        /// </summary>
        public async Task<IReadOnlyList<Disk>> PrepareSDCardsAsync(VapixDevice device, IEnumerable<Disk> disks, int? maxCleanUpAge = null)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(disks);

            // Read once before the loop, so every match is checked against the disk list as it was
            // before any card was formatted or mounted.
            IList<Disk> existingDisks = await storageService.GetConfigurableDisksAsync(device, CancellationToken.None);

            var preparedDisks = new List<Disk>();

            foreach (Disk disk in disks)
            {
                Log.Info("Preparing SD card with id {0}, file system {1}, status: {2} for device: {3}".FormatInvariant(disk.Id, disk.FileSystem, disk.Status, device));
                // A requested disk must match an existing one on both id and file system. This
                // throw sits outside the try, so a mismatch always aborts the whole call, even for
                // a FAT32 card.
                if (!existingDisks.Any(d => d.FileSystem == disk.FileSystem && d.Id == disk.Id))
                {
                    throw new PrepareStorageException("No SD Card in the device matches the expected SD card: {0}".FormatInvariant(disk.Id));
                }

                try
                {
                    var preparedDisk = await PrepareSDCardAsync(device, disk, CancellationToken.None, maxCleanUpAge);
                    preparedDisks.Add(preparedDisk);
                }
                catch (PrepareStorageException e)
                {
                    // IsMountFailure looks at the requested disk, not at the camera's current
                    // state. A FAT32 SD card reported as NotMounted is skipped so the remaining
                    // cards still get prepared. Any other failure is rethrown, and the cards
                    // already prepared in this call are not returned, though their camera changes
                    // remain.
                    if (IsMountFailure(disk))
                    {
                        Log.Warn("Failed to mount SD Card: {0}, for Device: {1}", disk.Id, device);
                        continue;
                    }
                    Log.Warn("Failed to install SD Card storage for Device: {0}. Error: {1}", device, e.Message);
                    throw;
                }
                catch (VapixException e)
                {
                    // Same skip-or-rethrow rule, applied to camera errors raised directly by the
                    // storage calls.
                    if (IsMountFailure(disk))
                    {
                        Log.Warn("Failed to mount SD Card: {0}, for Device: {1}", disk.Id, device);
                        continue;
                    }
                    Log.Warn("Failed to install SD Card storage for Device: {0}. Error: {1}", device, e.Message);
                    throw;
                }
            }

            return preparedDisks;
        }

        /// <summary>
        /// Only applies cleanup. maxCleanUpAge is passed on as given, so null reaches the storage
        /// service rather than the configured network-share default that
        /// PrepareNewNetworkShareAsync substitutes.
        /// </summary>
        public async Task<Disk> PrepareNetworkShareAsync(VapixDevice device, Disk disk, int? maxCleanUpAge = null)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(disk);

            Log.Info("Preparing working network share with status: {0}, camera: {1}.", disk.Status, device);
            await EnableAutomaticDiskCleanupAsync(device, disk, maxCleanUpAge);

            return disk;
        }

        public async Task<Disk> PrepareNewNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShareInfo, int? maxCleanUpAge = null)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(networkShareInfo);

            Log.Info("Add and prepare a new network share with path: {0} for the camera: {1}.", networkShareInfo.Path, device);
            // Example: null falls back to the configured default value, while 30 is used as 30.
            var cleanUpAge = maxCleanUpAge != null ? maxCleanUpAge.Value : cleanupAgeNetworkShareDefaultSetting.Value;
            // Mounted network-share disks are unmounted first and every bound share is then
            // unbound, so the share bound below replaces earlier ones instead of joining them.
            await UnmountNetworkSharesAsync(device, CancellationToken.None);
            await UnbindNetworkSharesAsync(device, CancellationToken.None);

            // A share with the same nice name is modified rather than added again; names compare
            // exactly and the first match wins.
            NetworkShare networkShare = await GetNetworkShareByNiceNameAsync(device, networkShareInfo.NiceName, CancellationToken.None);

            string shareId = networkShare == null
                ? await AddNetworkShareAsync(device, networkShareInfo)
                : await ModifyNetworkShareAsync(device, networkShare.ShareId, networkShareInfo);

            // The string returned by binding is used as the disk id for mounting and for the
            // lookup below.
            string diskId = await BindNetworkShareAsync(device, shareId);

            // If mounting fails, the share just bound is unbound again before the call aborts.
            await MountDiskAndUnbindIfFailsAsync(device, diskId, shareId, CancellationToken.None);

            // Re-read after mounting so the returned disk carries the status and group the camera
            // now reports.
            Disk disk = await GetDiskFromCameraAsync(device, diskId);

            await EnableAutomaticDiskCleanupAsync(device, disk, cleanUpAge);

            return disk;
        }

        /// <summary>
        /// Ext4 cards are kept, while exFAT and FAT32 cards are reformatted, which erases them. Any
        /// other file system throws PrepareStorageException, which the caller rethrows because
        /// IsMountFailure only accepts FAT32.
        /// </summary>
        private Task<Disk> PrepareSDCardAsync(VapixDevice device, Disk disk, CancellationToken ct, int? maxCleanUpAge)
        {
            switch (disk.FileSystem)
            {
                case DiskFileSystem.Ext4:
                    return PrepareExt4DiskAsync(device, disk, maxCleanUpAge, ct);
                case DiskFileSystem.ExFat:
                case DiskFileSystem.Fat32:
                    return PrepareIllegalFilesystemDiskAsync(device, disk, maxCleanUpAge, ct);
                default:
                    throw new PrepareStorageException("Unexpected filesystem on SD Card: {0}".FormatInvariant(disk.Id));
            }
        }

        /// <summary>
        /// A Mounted disk gets cleanup and is returned as the same object. An Unmounted disk goes
        /// through mount and re-read. Any other status, including NotMounted, throws.
        /// </summary>
        private async Task<Disk> PrepareExt4DiskAsync(VapixDevice device, Disk disk, int? maxCleanUpAge, CancellationToken ct)
        {
            if (disk.Status == DiskConnectionStatus.Mounted)
            {
                await EnableAutomaticDiskCleanupAsync(device, disk, maxCleanUpAge);

                return disk;
            }

            if (disk.Status == DiskConnectionStatus.Unmounted)
            {
                return await InstallDiskAsync(device, disk, maxCleanUpAge, ct);
            }

            throw new PrepareStorageException("Disk not connected");
        }

        private async Task<Disk> PrepareIllegalFilesystemDiskAsync(VapixDevice device, Disk disk, int? maxCleanUpAge, CancellationToken ct)
        {
            // A mounted card is unmounted before formatting; a card in any other status goes
            // straight to formatting.
            if (disk.Status == DiskConnectionStatus.Mounted)
            {
                await UnmountDiskAsync(device, disk, ct);
            }

            // Formatting uses only the id of the passed disk. The Disk object is not refreshed
            // here; InstallDiskAsync re-reads it after mounting.
            await FormatDiskExt4Async(device, disk);

            return await InstallDiskAsync(device, disk, maxCleanUpAge, ct);
        }

        private async Task<Disk> InstallDiskAsync(VapixDevice device, Disk disk, int? maxCleanUpAge, CancellationToken ct)
        {
            await MountDiskAsync(device, disk.Id, ct);

            // Looked up again by id so cleanup uses the group the camera reports after the mount,
            // not the values on the input disk.
            Disk newDisk = await GetDiskFromCameraAsync(device, disk.Id);

            await EnableAutomaticDiskCleanupAsync(device, newDisk, maxCleanUpAge);
            return newDisk;
        }

        private async Task FormatDiskExt4Async(VapixDevice device, Disk disk)
        {
            Log.Info("Preparing to format disk: {0} to ext4 on camera {1}.", disk.Id, device);
            try
            {
                await storageService.FormatDiskAsync(device, disk.Id, DiskFileSystem.Ext4);
                Log.Info("Disk formatting finished on camera {0}.", device);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to format the disk on the camera {0} Error {1}.", device, e);
                throw;
            }
        }

        private Task MountDiskAsync(VapixDevice device, string diskId, CancellationToken ct)
        {
            // diskId must be non-blank.
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            Log.Info("Preparing to mount disk: {0} on camera: {1}.", diskId, device);
            try
            {
                return storageService.MountDiskAsync(device, diskId, ct);
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn("Failed to mount the disk on the camera {0} Error {1}.".FormatInvariant(device, e));
                throw;
            }
            catch (NoContactException e)
            {
                Log.Warn("Failed to mount the disk on the camera {0} Error {1}.".FormatInvariant(device, e));
                throw;
            }
            catch (VapixException e)
            {
                var err = "Failed to mount the disk on the camera {0} Error {1}.".FormatInvariant(device, e);
                Log.Warn(err);
                throw new PrepareStorageException(err,e);
            }
        }

        /// <summary>
        /// unbindId is the share id to release if mounting fails.
        /// </summary>
        private async Task MountDiskAndUnbindIfFailsAsync(VapixDevice device, string diskId, string unbindId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            Log.Info("Preparing to mount disk: {0} on camera: {1}. If it fails unbind will be attempted.", diskId, device);
            try
            {
                await storageService.MountDiskAsync(device, diskId, ct);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to mount network share on the camera {0} Error {1}.", device, e);
                await UnbindNetworkShareAsync(device, unbindId, ct);

                // The new exception carries only the text "Aborting"; the camera error survives
                // only in the warning log. If the unbind itself fails, its VapixException
                // propagates instead.
                throw new PrepareStorageException("Aborting");
            }
        }

        private async Task<string> ModifyNetworkShareAsync(VapixDevice device, string shareId, NetworkShareInfo networkShareInfo)
        {
            Log.Info("Preparing to modify the network share with shareid: {0} on camera {1}", shareId, device);
            try
            {
                return await storageService.ModifyNetworkShareAsync(device, shareId, networkShareInfo);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to modify network share id:{0} on the camera {1} Error {2}.", shareId, device, e);
                throw;
            }
        }

        private async Task<string> BindNetworkShareAsync(VapixDevice device, string shareId)
        {
            Log.Info("Preparing to bind the network share with shareid: {0} on camera: {1}.", shareId, device);
            try
            {
                return await storageService.BindNetworkShareAsync(device, shareId, false);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to bind network share id: {0} on the camera {1} Error {2}.", shareId, device, e);
                throw;
            }
        }

        private async Task UnbindNetworkSharesAsync(VapixDevice device, CancellationToken ct)
        {
            Log.Info("Preparing to unbind the bounded network share on camera: {0}.", device);
            IEnumerable<NetworkShare> boundShares;
            try
            {
                boundShares = await GetBoundNetworkSharesAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to get bound network share(s) from camera {0} Error {1}.", device, e);
                throw;
            }
            // Shares are unbound one at a time, and the first failure stops the loop, leaving
            // later shares bound.
            if (boundShares.Any())
            {
                foreach (NetworkShare networkShare in boundShares)
                {
                    await UnbindNetworkShareAsync(device, networkShare.ShareId, ct);
                }

                Log.Info("Bound network share from camera {0} found and unbounded", device);
            }
        }

        private async Task UnmountNetworkSharesAsync(VapixDevice device, CancellationToken ct)
        {
            Log.Info("Preparing to unmount network share on camera: {0}.", device);

            try
            {
                // Only network-share disks in Mounted status are touched, so SD cards stay as they
                // are. A failure on any one disk stops the loop.
                var disks = await GetMountedNetworkSharesAsync(device);
                foreach (Disk disk in disks)
                {
                    await UnmountDiskAsync(device, disk, ct);
                }
                Log.Info("Mounted network share(s) from camera {0} found and unmounted", device);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to get bound network share(s) from camera {0} Error {1}.", device, e);
                throw;
            }
        }

        private async Task UnmountDiskAsync(VapixDevice device, Disk disk, CancellationToken ct)
        {
            Log.Info("Preparing to unmount disk: {0} camera: {1}.", disk.Id, device);
            await storageService.UnmountDiskAsync(device, disk.Id, ct);
        }

        private async Task UnbindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct)
        {
            Log.Info("Preparing to unbind network share: {0} on the camera {1}.", shareId, device);
            try
            {
                await storageService.UnbindNetworkShareAsync(device, shareId, ct);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to unbind network share from camera {0} Error {1}.", device, e);
                throw;
            }
        }

        private async Task<Disk> GetDiskFromCameraAsync(VapixDevice device, string diskId)
        {
            Log.Info("Retrieving disk with id: {0} from camera {1}.", diskId, device);
            IEnumerable<Disk> disks;
            try
            {
                disks = await storageService.GetConfigurableDisksAsync(device, CancellationToken.None);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to retrieve disks from camera {0} Error {1}.".FormatInvariant(device, e));
                throw;
            }
            // The first disk with the given id is returned; when none matches, a
            // PrepareStorageException is raised.
            var expected = disks.FirstOrDefault(d => d.Id == diskId);
            if (expected != null)
            {
                return expected;
            }

            var err = "The disk id {0} was not found for camera {1}.".FormatInvariant(diskId, device);
            Log.Warn(err);
            throw new PrepareStorageException(err);
        }

        private async Task<string> AddNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShareInfo)
        {
            Log.Info("Preparing to connect the network share with path: {0} on camera {1}.", networkShareInfo.Path, device);
            try
            {
                return await storageService.ConnectNetworkShareAsync(device, networkShareInfo);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to connect network share {0} for camera {1} Error {2}.", networkShareInfo, device, e);
                throw;
            }
        }

        private async Task<IEnumerable<NetworkShare>> GetBoundNetworkSharesAsync(VapixDevice device, CancellationToken ct)
        {
            var networkShares = await RetrieveNetworkSharesAsync(device, ct);

            // The filter runs lazily over the fetched list, so UnbindNetworkSharesAsync can
            // enumerate it twice without another camera query.
            return networkShares.Where(share => share.IsBound);
        }

        private async Task<IEnumerable<Disk>> GetMountedNetworkSharesAsync(VapixDevice device)
        {
            IList<Disk> disks = await storageService.GetConfigurableDisksAsync(device, CancellationToken.None);

            return disks.Where(disk => disk.IsNetworkShare && disk.Status == DiskConnectionStatus.Mounted);
        }

        /// <summary>
        /// Cleanup is configured per disk group, not per disk id, and a null cleanupMaxAge is
        /// passed on unchanged.
        /// </summary>
        private async Task EnableAutomaticDiskCleanupAsync(VapixDevice device, Disk disk, int? cleanupMaxAge = null)
        {
            Log.Info("Preparing to enable automatic disk cleanup for disk: {0} on camera {1}", disk.Id, device);
            await storageService.SetAutomaticDiskCleanupAsync(device, disk.Group, cleanupMaxAge);
        }

        private async Task<NetworkShare> GetNetworkShareByNiceNameAsync(VapixDevice device, string niceName, CancellationToken ct)
        {
            var networkShares = await RetrieveNetworkSharesAsync(device, ct);

            // Returns null when no share has this nice name; the string comparison is exact and
            // case-sensitive.
            return networkShares.FirstOrDefault(d => d.NiceName == niceName);
        }

        private async Task<IEnumerable<NetworkShare>> RetrieveNetworkSharesAsync(VapixDevice device, CancellationToken ct)
        {
            Log.Info("Retrieving network shares for camera {0}", device);
            try
            {
                return await storageService.ListNetworkSharesAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to retrieve network shares from camera {0} Error {1}.", device, e);
                throw;
            }
        }

        /// <summary>
        /// A null disk never counts as a mount failure. All three conditions must hold; for
        /// example, a FAT32 SD card with status Unmounted does not qualify.
        /// </summary>
        private static bool IsMountFailure(Disk disk)
        {
            return disk != null
                   && disk.IsSDCard
                   && disk.FileSystem == DiskFileSystem.Fat32
                   && disk.Status == DiskConnectionStatus.NotMounted;
        }
    }
}
