/*
 * Works out, for each wizard camera, which storage it should record to, or whether it should be
 * live view only. Cameras are grouped by serial number so each physical device is queried once.
 * For each device it reads the recording action rules, then the disks, then picks a storage per
 * camera, and finally looks up a network share path if needed. A failed VAPIX call at any of the
 * first three steps makes all cameras on that device live view only. Results are written onto the
 * WizardCamera objects themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.Disks;
using Telvonex.Vapix.Shares;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard;
using Telvonex.Core.Contracts;
using System.Threading;

namespace CameraCompanion.Devices.Storage.Private
{
    class StorageSetupService : IStorageSetupService
    {
        private readonly IActionRuleService actionRuleService;
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IStorageService storageService;
        private readonly IStorageResolver storageResolver;
        private readonly ISDCardAssignmentService sdCardAssignmentService;

        public StorageSetupService(IActionRuleService actionRuleService, IScheduledRecordingService scheduledRecordingService, IStorageService storageService, IStorageResolver storageResolver, ISDCardAssignmentService sdCardAssignmentService)
        {
            this.actionRuleService = actionRuleService;
            this.scheduledRecordingService = scheduledRecordingService;
            this.storageService = storageService;
            this.storageResolver = storageResolver;
            this.sdCardAssignmentService = sdCardAssignmentService;
        }

        public async Task<IEnumerable<WizardCamera>> RetrieveAndDetermineStorageSetupAsync(IEnumerable<WizardCamera> allCameras, CancellationToken ct)
        {
            Parameter.RequiresNotNull(allCameras);

            Log.Info("Start retrieving storage information from the devices");
            // Grouping by serial number means a device with several video sources is queried once
            // for the whole group, and devices are processed in parallel.
            var tasks = allCameras
                .GroupBy(c => c.SerialNumber)
                .Select(camerasOnDevice => SetCameraStorageSetupAsync(camerasOnDevice.ToList(), ct)).ToList();
            // If any device task throws, including on cancellation, WhenAll rethrows and no result
            // is returned for any device.
            await Task.WhenAll(tasks);
            Log.Info("Finished retrieving storage information from the devices");

            // Reading Result cannot block here, because WhenAll has already completed every task.
            return tasks.SelectMany(task => task.Result);
        }

        private async Task<IEnumerable<WizardCamera>> SetCameraStorageSetupAsync(IList<WizardCamera> camerasOnDevice, CancellationToken ct)
        {
            // A group from GroupBy always has at least one camera, and all cameras in it share the
            // same device.
            var device = camerasOnDevice.First().ToVapixDevice();

            var actionRules = await RetrieveMotionAndContinuousActionRulesAsync(device, ct);
            if (actionRules == null) return ConfigureAsLiveViewCameras(camerasOnDevice);

            var disks = await RetrieveDisksAsync(device, ct);
            if (disks == null) return ConfigureAsLiveViewCameras(camerasOnDevice);

            var cameras = await ConfigureCamerasAsync(camerasOnDevice, actionRules.ToList(), disks, ct);
            // Only the null check uses this value. A null comes from a failed SD card assignment.
            // The share path step below works on camerasOnDevice, whose items the earlier steps
            // have already updated.
            if (cameras == null) return ConfigureAsLiveViewCameras(camerasOnDevice);
            
            return await SetNetworkSharePathAsync(camerasOnDevice, device, ct);
        }

        private async Task<IEnumerable<ActionRule>> RetrieveMotionAndContinuousActionRulesAsync(VapixDevice device, CancellationToken ct)
        {
            try
            {
                Log.Info($"Retrieving action rules from {device}");
                return await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to retrieve action rules from {device}, {e}");
            }
            // Null is the failure signal; the caller turns it into live view only for the whole
            // device.
            return null;
        }

        private static IEnumerable<WizardCamera> ConfigureAsLiveViewCameras(IEnumerable<WizardCamera> cameras)
        {
            foreach (var camera in cameras)
            {
                // For a multi-port device, the video source index is added after the serial so the
                // log names the exact camera.
                Log.Info($"Camera {camera.SerialNumber}{(camera.IsMultiplePortDevice ? $" - {camera.VideoSourceIndex}" : string.Empty)} treated as live view only.");
                camera.StorageToUse = null;
                camera.ShareToInstall = null;
            }
            return cameras;
        }

        private async Task<IList<Disk>> RetrieveDisksAsync(VapixDevice device, CancellationToken ct)
        {
            Log.Info($"Retrieving disks from {device}");
            try
            {
                return await storageService.GetConfigurableDisksAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to retrieve disks from {device}, {e}");
            }
            // As with action rules, null means the call failed, not that there are no disks.
            return null;
        }

        private async Task<IEnumerable<WizardCamera>> ConfigureCamerasAsync(IEnumerable<WizardCamera> camerasWithSameSerial, IList<ActionRule> actionRules, IList<Disk> disks, CancellationToken ct)
        {
            foreach (var camera in camerasWithSameSerial)
            {
                ct.ThrowIfCancellationRequested();
                // Disks is cleared first, so cameras that are already installed end up with an
                // empty list and only new cameras receive the device's disks.
                camera.Disks.Clear();
                var scheduledRecordings = scheduledRecordingService.ParseActionRulesToRecordConfigurations(
                    actionRules, 
                    camera.VideoSourceIndex,
                    camera.IsMultiplePortDevice,
                    camera.IsMultipleViewDevice);

                // Any parsed recording configuration for this video source counts as an existing
                // installation, and that camera is left as it is.
                if (scheduledRecordings.Any())
                {
                    Log.Info($"Camera {camera.SerialNumber}{(camera.IsMultiplePortDevice ? $" - {camera.VideoSourceIndex}" : string.Empty)} is already installed, i.e. has defined action rules.");
                    camera.IsAlreadyInstalled = true;
                }
                else
                {
                    camera.IsAlreadyInstalled = false;
                    foreach (var disk in disks)
                    {
                        camera.Disks.Add(disk);
                    }
                }
            }

            // The default disk is found from the first camera in the group and the device-wide
            // action rules, and then applies to the whole device.
            var defaultDiskId = storageResolver.GetDefaultDiskId(camerasWithSameSerial.First(), actionRules);
            return await DetermineStorageToUseAsync(defaultDiskId, camerasWithSameSerial, actionRules, ct);
        }

        private async Task<IEnumerable<WizardCamera>> DetermineStorageToUseAsync(string defaultDiskId, IEnumerable<WizardCamera> camerasWithSameSerial, IEnumerable<ActionRule> deviceActionRules, CancellationToken ct)
        {
            var deviceCamerasNotInstalled = camerasWithSameSerial.Where(camera => !camera.IsAlreadyInstalled).ToList();
            // When every camera is already installed, nothing is chosen and the cameras are
            // returned as they are.
            if (!deviceCamerasNotInstalled.Any()) return camerasWithSameSerial;

            // The first camera that is not installed is used as the source of disks, since every
            // camera that is not installed got the same disk list above.
            var disks = deviceCamerasNotInstalled.First().Disks;
            var defaultDisk = disks.FirstOrDefault(d => d.Id == defaultDiskId);
            // When there is no default disk, assignable SD cards send the device down the SD
            // route; otherwise the cameras are prepared for network storage.
            if (defaultDisk == null)
            {
                if (disks.Where(d => d.IsAssignableSDCard()).ToList().Any())
                {
                    // All SD cards are passed on, not only the assignable ones that led to this
                    // branch.
                    return await DetermineSDCardsToUseAsync(disks.Where(disk => disk.IsSDCard), camerasWithSameSerial, deviceActionRules, ct);
                }
                return PrepareNasStorageConfiguration(camerasWithSameSerial);
            }            
            if (defaultDisk.IsSDCard)
            {
                return await DetermineSDCardsToUseAsync(disks.Where(disk => disk.IsSDCard), camerasWithSameSerial, deviceActionRules, ct);
            }
            // A default disk that is not an SD card goes to every camera that is not installed;
            // installed cameras keep their current setup.
            foreach (var camera in deviceCamerasNotInstalled)
            {
                camera.StorageToUse = defaultDisk;
            }
            return camerasWithSameSerial;
        }

        private async Task<IEnumerable<WizardCamera>> DetermineSDCardsToUseAsync(IEnumerable<Disk> sdCards, IEnumerable<WizardCamera> camerasWithSameSerial, IEnumerable<ActionRule> deviceActionRules, CancellationToken ct)
        {
            // With fewer than two SD cards, Single expects exactly one and gives it to every
            // camera that is not installed. With two or more, the assignment service decides.
            if (sdCards.Count() < 2)
            {
                foreach (var wizardCamera in camerasWithSameSerial.Where(wizardCamera => !wizardCamera.IsAlreadyInstalled))
                {
                    wizardCamera.StorageToUse = sdCards.Single();
                }
                return camerasWithSameSerial;
            }
            try
            {
                return await sdCardAssignmentService.AssignSDCardsAsync(sdCards, camerasWithSameSerial, deviceActionRules, ct);
            }
            catch (VapixException)
            {
                // Null here makes SetCameraStorageSetupAsync fall back to live view for the whole
                // device.
                return null;
            }
        }

        private static IEnumerable<WizardCamera> PrepareNasStorageConfiguration(IEnumerable<WizardCamera> camerasWithSameSerial)
        {
            foreach (var camera in camerasWithSameSerial)
            {
                if (camera.IsAlreadyInstalled) continue;

                Disk networkShare = null;
                // Every camera that is not installed is marked as needing storage, whether or not
                // it can use a network share.
                camera.CameraNeedsStorage = true;
                if (camera.IsNetworkShareCapable)
                {
                    // Only a network share that is already mounted counts. The first match is
                    // used, and if there is none the camera is flagged as needing a NAS.
                    networkShare = camera.Disks.FirstOrDefault(d => d.IsNetworkShare && d.Status == DiskConnectionStatus.Mounted);
                    if (networkShare == null) camera.CameraNeedsNas = true;
                }
                // StorageToUse stays null for cameras that cannot use a network share or have no
                // mounted share.
                camera.StorageToUse = networkShare;
            }
            return camerasWithSameSerial;
        }

        private async Task<IEnumerable<WizardCamera>> SetNetworkSharePathAsync(IEnumerable<WizardCamera> camerasOnDevice, VapixDevice device, CancellationToken ct)
        {
            // The device is asked for share details only when at least one camera ended up on a
            // network share.
            if (camerasOnDevice.Any(camera => camera.IsStorageToUseNetworkShare))
            {
                var networkSharePath = await RetrieveNetworkSharePathAsync(device, ct);
                foreach (var camera in camerasOnDevice)
                {
                    if (camera.IsStorageToUseNetworkShare)
                    {
                        // The path may be null if the lookup failed or the device has no bound
                        // share.
                        camera.NetworkSharePath = networkSharePath;
                    }
                }
            }
            return camerasOnDevice;
        }

        private async Task<string> RetrieveNetworkSharePathAsync(VapixDevice device, CancellationToken ct)
        {
            Log.Info($"Retrieve the network share path from {device}");
            try
            {
                var networkShares = await storageService.ListNetworkSharesAsync(device, ct);
                // Only a bound share is used for the path; if several are bound, the first is
                // taken.
                var boundShare = networkShares.FirstOrDefault(s => s.IsBound);
                if (boundShare != null)
                {
                    Log.Info($"Network share path found on {device}");
                    return boundShare.Path;
                }
            }
            catch (VapixException e)
            {
                Log.Warn($"Could not retrieve the network share path from {device}, {e}");
            }
            // Reached when no share is bound or the VAPIX call failed; both cases give a null
            // path.
            return null;
        }
    }
}
