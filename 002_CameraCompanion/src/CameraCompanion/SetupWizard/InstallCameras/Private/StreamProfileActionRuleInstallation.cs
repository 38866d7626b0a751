/*
 * Sets up recording on one or more cameras against a storage disk and repairs that setup later.
 * Recording action rules and the program's stream profiles are read from the device, the rules are
 * upgraded to those profiles, the default profiles are created, and the rules are read again if
 * anything changed, because the storage step parses them. The storage step either creates default
 * motion and continuous configurations, leaves existing ones alone, or moves them to the new disk.
 * Repair runs the install and then restores missing motion or continuous configurations and points
 * stray ones back at the default profiles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection;
using CameraCompanion.Recordings.Schedules;
using IStreamProfileService = CameraCompanion.Media.StreamProfiles.IStreamProfileService;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class StreamProfileActionRuleInstallation : IStreamProfileActionRuleInstallation
    {
        private readonly IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService;
        /// <summary>
        /// Supplies the pre and post buffer values that are applied only to the motion recording
        /// types listed in CreateDefaultMotionConfigurationAsync.
        /// </summary>
        private readonly IDefaultMotionBuffersSetting defaultMotionBuffersSetting;
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IActionRuleService actionRuleService;
        private readonly IStreamProfileService streamProfileService;
        private readonly IResolutionsService resolutionsService;
        private readonly ISupportedMotionRecordingTypeService supportedMotionRecordingTypeService;
        public StreamProfileActionRuleInstallation(
            IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService,
            IStreamProfileSettingsService streamProfileSettingsService,
            IScheduledRecordingService scheduledRecordingService,
            IDefaultMotionBuffersSetting defaultMotionBuffersSetting,
            IActionRuleService actionRuleService,
            IStreamProfileService streamProfileService,
            IResolutionsService resolutionsService,
            ISupportedMotionRecordingTypeService supportedMotionRecordingTypeService)
        {
            this.actionRuleStreamProfileUpgradeService = actionRuleStreamProfileUpgradeService;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.scheduledRecordingService = scheduledRecordingService;
            this.defaultMotionBuffersSetting = defaultMotionBuffersSetting;
            this.actionRuleService = actionRuleService;
            this.streamProfileService = streamProfileService;
            this.resolutionsService = resolutionsService;
            this.supportedMotionRecordingTypeService = supportedMotionRecordingTypeService;
        }

        /// <summary>
        /// Installs a group of cameras, which must hold at least one entry. preparedDisks may be
        /// empty: profiles and rules are still upgraded, but no recording configuration is written.
        /// A VapixException is wrapped in CameraInstallException, and other exceptions pass through
        /// unchanged.
        /// </summary>
        public async Task InstallAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<Disk> preparedDisks)
        {
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(camerasSameSerial);
            Telvonex.Core.Contracts.Parameter.Requires(camerasSameSerial.Any());
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(preparedDisks);

            try
            {
                // This is a deferred query, so each First() below runs ToVapixCamera again on the
                // first camera. The group's action rules and stream profiles are read once from
                // that first camera and shared by all.
                var vapixCamerasSameSerial = camerasSameSerial.Select(camera => camera.ToVapixCamera());
                var actionRules = await this.actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(vapixCamerasSameSerial.First(), CancellationToken.None);
                var streamProfiles = await this.RetrieveStreamProfilesAsync(vapixCamerasSameSerial.First(), CancellationToken.None);
                var wasUpgraded = await this.UpgradeAndInstallMissingProfilesAsync(vapixCamerasSameSerial, streamProfiles, actionRules);
                // Upgrading rewrites rules on the device. Without this reread,
                // StartInstallationAsync would parse the rules as they were before the upgrade.
                if (wasUpgraded)
                {
                    actionRules = await this.actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(vapixCamerasSameSerial.First(), CancellationToken.None);
                }

                // With no prepared disk, the profile and rule upgrade above is the only change
                // made to the device.
                if (!preparedDisks.Any())
                {
                    return;
                }

                await this.InstallStorageAsync(camerasSameSerial, preparedDisks, actionRules);
            }
            catch (VapixException ex)
            {
                throw new CameraInstallException("Failed to set up recording", ex);
            }
        }

        /// <summary>
        /// Installs one camera on a disk that has already been chosen, given by a non-blank id.
        /// Unlike the group overload, a VapixException is logged and rethrown as is rather than
        /// wrapped. The two reads happen outside the try, so a failure there is not logged here.
        /// </summary>
        public async Task InstallAsync(VapixCamera camera, string diskId)
        {
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(camera);
            Telvonex.Core.Contracts.Parameter.RequiresNotNullOrWhiteSpace(diskId);

            var streamProfiles = await RetrieveStreamProfilesAsync(camera, CancellationToken.None);
            var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, CancellationToken.None);
            try
            {
                // The upgrade helper takes a sequence, so the single camera is wrapped in a
                // one-element list.
                var wasUpgraded = await UpgradeAndInstallMissingProfilesAsync(new List<VapixCamera> { camera }, streamProfiles, actionRules);
                if (wasUpgraded)
                {
                    actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, CancellationToken.None);
                }
                await StartInstallationAsync(camera, diskId, actionRules);
            }
            catch (VapixException ex)
            {
                Log.Warn("Could not set the record configuration on {0}. Message: {1}", camera, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The install runs first, and the rules are then read again so the checks below see any
        /// configurations it just created.
        /// </summary>
        public async Task RepairAsync(VapixCamera camera, string diskId)
        {
            await InstallAsync(camera, diskId);

            var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, CancellationToken.None);
            var configurations = scheduledRecordingService.ParseActionRulesToRecordConfigurations(
                actionRules, camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice).ToList();
            var highStreamProfileName = streamProfileSettingsService.GetDefaultHighProfileName(camera);
            var lowStreamProfileName = streamProfileSettingsService.GetDefaultLowProfileName(camera);

            // A motion or custom configuration satisfies this check. If there is none, a motion
            // one is recreated on the high profile, enabled only when the camera is not a
            // multiple-view device.
            if (!configurations.Any(configuration => configuration.RecordingType.IsMotionOrCustomType()))
            {
                Log.Info("Bringing back the motion recording rule of {0}", camera);
                await CreateDefaultMotionConfigurationAsync(camera, diskId, highStreamProfileName, !camera.IsMultipleViewDevice);
            }

            // If there is no continuous configuration, one is recreated on the low profile.
            if (!configurations.Any(configuration => configuration.RecordingType == RecordingType.Continuous))
            {
                Log.Info("Bringing back the continuous recording rule of {0}", camera);
                await CreateDefaultContinuousConfigurationAsync(camera, diskId, lowStreamProfileName);
            }

            // Any configuration using neither default profile is rewritten with all its other
            // fields kept. A continuous one moves to the low profile and every other type moves to
            // the high profile; for example, a VideoMotion rule on some other profile ends up on
            // the high one.
            foreach (var configuration in configurations.Where(c => c.StreamProfileName != highStreamProfileName && c.StreamProfileName != lowStreamProfileName))
            {
                Log.Info("Pointing the {0} recording rule of {1} at the program's stream profile", configuration.RecordingType, camera);
                var streamProfileName = configuration.RecordingType == RecordingType.Continuous ? lowStreamProfileName : highStreamProfileName;
                await scheduledRecordingService.SetScheduledRecordConfigurationAsync(camera, new ScheduledRecordConfiguration(
                    configuration.RecordingType, configuration.StorageId, configuration.IsEnabled, streamProfileName, configuration.ActiveScheduleIds,
                    configuration.PreBuffer, configuration.PostBuffer, configuration.ConditionDescriptions), null, true);
            }
        }

        public async Task CreateDefaultContinuousConfigurationAsync(VapixCamera camera, string storageId, string lowStreamProfileName)
        {
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(camera);
            Telvonex.Core.Contracts.Parameter.RequiresNotNullOrWhiteSpace(storageId);

            // The continuous configuration is created disabled, with no active schedules and zero
            // pre and post buffers.
            var scheduledRecConfig = new ScheduledRecordConfiguration(RecordingType.Continuous, storageId, false, lowStreamProfileName, null, 0, 0);
            
            try
            {
                await this.scheduledRecordingService.SetScheduledRecordConfigurationAsync(camera, scheduledRecConfig, null, true);
            }
            catch (VapixException ex)
            {
                Log.Warn("Could not set the configuration for {0} on {1}, Message: {2}.", RecordingType.Continuous, camera, ex.Message);
                throw;
            }
        }

        public async Task CreateDefaultMotionConfigurationAsync(VapixCamera camera, string storageId, string highStreamProfileName, bool enableMotionRecording)
        {
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(camera);
            Telvonex.Core.Contracts.Parameter.RequiresNotNullOrWhiteSpace(storageId);

            // The motion recording type depends on what the camera supports, so the type written
            // here can differ from one model to another.
            var motionRecordingType = await this.supportedMotionRecordingTypeService.GetSupportedMotionRecordingTypeAsync(camera);
            var preBuffer = 0;
            var postBuffer = 0;

            // Buffers are taken from the setting only for these four types. Any other type the
            // camera reports keeps pre and post buffers of 0.
            if (motionRecordingType == RecordingType.VideoMotion || motionRecordingType == RecordingType.PirMotion || motionRecordingType == RecordingType.Vmd2 || motionRecordingType == RecordingType.Vmd3)
            {
                preBuffer = this.defaultMotionBuffersSetting.Value.PreBuffer;
                postBuffer = this.defaultMotionBuffersSetting.Value.PostBuffer;
            }

            var scheduledRecConfig = new ScheduledRecordConfiguration(
                motionRecordingType, storageId, enableMotionRecording, highStreamProfileName, null, preBuffer, postBuffer);

            try
            {
                await this.scheduledRecordingService.SetScheduledRecordConfigurationAsync(camera, scheduledRecConfig, null, true);
            }
            catch (VapixException ex)
            {
                Log.Warn("Could not set the configuration for {0} on {1}:{2}, Message: {3}.", motionRecordingType, camera.Address, camera.Port, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns true if the upgrade service reported a change for at least one camera. The
        /// default stream profiles are created for all cameras only after every camera has been
        /// upgraded.
        /// </summary>
        private async Task<bool> UpgradeAndInstallMissingProfilesAsync(IEnumerable<VapixCamera> cameras, IEnumerable<StreamProfile> streamProfiles, IEnumerable<ActionRule> actionRules)
        {
            // First() needs at least one camera. Both callers guarantee this, through the Any()
            // precondition or a one-element list.
            Log.Info("Upgrading and installing missing stream profiles for device {0}", cameras.First());

            var isAnyUpgraded = false;
            foreach (var camera in cameras)
            {
                // The upgrade call sits on the left of || so it still runs for each later camera
                // after an earlier one returned true. With the operands swapped, short-circuiting
                // would skip the remaining cameras.
                isAnyUpgraded = await this.actionRuleStreamProfileUpgradeService.UpgradeAsync(camera, actionRules, streamProfiles, CancellationToken.None) || isAnyUpgraded;
            }

            await this.streamProfileService.CreateDefaultStreamProfilesAsync(cameras, CancellationToken.None);
            return isAnyUpgraded;
        }

        /// <summary>
        /// Configures only the cameras whose StorageToUse matches a prepared disk by Id. Other
        /// cameras, including those with no storage chosen, are skipped without a log entry.
        /// </summary>
        private async Task InstallStorageAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<Disk> preparedDisks, IEnumerable<ActionRule> actionRules)
        {
            foreach (var camera in camerasSameSerial)
            {
                Log.Info("Preparing to configure for recording on camera {0}", camera);
                if (camera.StorageToUse != null)
                {
                    var disk = camera.StorageToUse;
                    if (preparedDisks.Contains(d => d.Id == disk.Id))
                    {
                        // The shared rule list is parsed for each camera using that camera's video
                        // source index and port and view flags.
                        await this.StartInstallationAsync(camera.ToVapixCamera(), disk.Id, actionRules);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the device's action rules into record configurations, then creates, keeps or moves
        /// them for the given disk.
        /// </summary>
        private async Task StartInstallationAsync(VapixCamera camera, string diskId, IEnumerable<ActionRule> actionRules)
        {
            var scheduledRecConfigs = this.scheduledRecordingService.ParseActionRulesToRecordConfigurations(
                actionRules, camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);

            await this.CreateOrVerifyPreviousConfigurationsAsync(camera, diskId, scheduledRecConfigs);
            Log.Info("Recording is configured on device {0}", camera);
        }

        /// <summary>
        /// The four values are name prefixes. The profiles returned are those whose names contain
        /// any of them, which covers both the high and low profiles and the motion and continuous
        /// profiles.
        /// </summary>
        private async Task<IEnumerable<StreamProfile>> RetrieveStreamProfilesAsync(VapixDevice device, CancellationToken ct)
        {
            var profileNames = new List<string>()
            {
                this.streamProfileSettingsService.GetDefaultHighProfileNamePrefix(),
                this.streamProfileSettingsService.GetDefaultLowProfileNamePrefix(),
                this.streamProfileSettingsService.DefaultMotionProfileNamePrefix,
                this.streamProfileSettingsService.DefaultContinuousProfileNamePrefix,
            };

            var streamProfiles = await this.streamProfileService.GetStreamProfilesContainingNamesAsync(device, profileNames, ct);
            return streamProfiles;
        }

        /// <summary>
        /// Chooses among three cases. With no configuration, a full default setup is written. If
        /// every configuration already uses storageId, nothing changes. Otherwise every
        /// configuration is rewritten to storageId, including those already on it; for example,
        /// with one rule on disk A and one on disk B and a target of A, both are rewritten.
        /// </summary>
        private async Task CreateOrVerifyPreviousConfigurationsAsync(VapixCamera camera, string storageId, IEnumerable<ScheduledRecordConfiguration> configurations)
        {
            if (!configurations.Any())
            {
                Log.Info("Configuring the device {0}:{1} to record.", camera.Address, camera.Port);
                await this.ConfigureForRecordingAsync(camera, storageId);
            }
            else if (configurations.All(s => s.StorageId == storageId))
            {
                Log.Info("Record configuration previously set on device {0}:{1} and storage location has not changed, no changes made.", camera.Address, camera.Port);
            }
            else
            {
                Log.Info("Record configuration previously set on device {0}:{1} but storage location has changed, updating storage location.", camera.Address, camera.Port);
                // The rewrites run concurrently. If any of them throws, awaiting WhenAll rethrows
                // after all of them have finished.
                await Task.WhenAll(configurations.Select(scheduledRec => this.SetScheduledRecordConfigurationAsync(camera, scheduledRec, storageId)));
            }
        }

        /// <summary>
        /// The motion configuration gets the default high profile name and the continuous one gets
        /// the low profile name. Motion recording starts enabled only on cameras that are not
        /// multiple-view devices.
        /// </summary>
        private async Task ConfigureForRecordingAsync(VapixCamera camera, string storageId)
        {
            var lowStreamProfileName = streamProfileSettingsService.GetDefaultLowProfileName(camera);
            var continuousStreamProfileName = streamProfileSettingsService.GetDefaultHighProfileName(camera);
            var hasSupportForMultistreaming = !camera.IsMultipleViewDevice;

            await CreateDefaultMotionConfigurationAsync(camera, storageId, continuousStreamProfileName, hasSupportForMultistreaming);
            await CreateDefaultContinuousConfigurationAsync(camera, storageId, lowStreamProfileName);

            // The low action rule switch is turned on only when the camera's source resolutions
            // allow multistreaming, and this check happens after both configurations have been
            // written.
            var sourceResolutions = await this.resolutionsService.GetResolutionsAsync(camera, CancellationToken.None);
            var supportsMultistreaming = this.actionRuleService.IsMultistreamingSupported(camera, sourceResolutions, true);
            if (supportsMultistreaming)
            {
                await this.actionRuleService.UpdateLowActionRuleSwitchAsync(camera, true, CancellationToken.None);
            }
        }

        private async Task SetScheduledRecordConfigurationAsync(VapixCamera vapixDevice, ScheduledRecordConfiguration scheduledRec, string storageId)
        {
            // Copies every field of the existing configuration except the storage id, which is
            // replaced with the target disk.
            ScheduledRecordConfiguration migratedScheduledRec = new ScheduledRecordConfiguration(scheduledRec.RecordingType, storageId, scheduledRec.IsEnabled, scheduledRec.StreamProfileName, scheduledRec.ActiveScheduleIds, scheduledRec.PreBuffer, scheduledRec.PostBuffer, scheduledRec.ConditionDescriptions);
            try
            {
                await this.scheduledRecordingService.SetScheduledRecordConfigurationAsync(vapixDevice, migratedScheduledRec, null, true);
            }
            catch (VapixException ex)
            {
                // Logs the failing profile and camera, then rethrows so the surrounding
                // Task.WhenAll fails.
                Log.Warn("Could not config the stream profile for {0} on {1}:{2}, Message: {3}", scheduledRec.StreamProfileName, vapixDevice.Address, vapixDevice.Port, ex.Message);
                throw;
            }
        }
    }
}
