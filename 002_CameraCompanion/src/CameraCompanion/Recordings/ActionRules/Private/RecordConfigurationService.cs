/*
 * Reads and writes a camera's recording configurations, which are kept on the device as recording
 * action rules that point to stream profiles by name. Reading fetches the default stream profiles
 * and lists the recording rules, upgrading both first when the upgrade service asks for it. It
 * then parses the rules and pairs each result with its stream profile, the camera's weekly
 * schedules and, for motion-triggered types, the default motion detection window. Writing pushes
 * each configuration's stream profile before saving the scheduled configuration. A missing or
 * wrong profile is reported as RepairableConfigurationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    /// <summary>
    /// The constructor stores all eight collaborators without null checks, so every one must be
    /// supplied for the methods below to work.
    /// </summary>
    internal class RecordConfigurationService : IRecordConfigurationService
    {
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IRecordScheduleService recordScheduleService;
        private readonly IStreamProfileService streamProfileService;
        private readonly IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService;
        private readonly IMotionDetectionService motionDetectionService;
        private readonly IActionRuleService actionRuleService;
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly IConfigurationErrorValidator configurationErrorValidator;

        public RecordConfigurationService(IScheduledRecordingService scheduledRecordingService,
                                          IRecordScheduleService recordScheduleService,
                                          IStreamProfileService streamProfileService,
                                          IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService,
                                          IMotionDetectionService motionDetectionService,
                                          IActionRuleService actionRuleService,
                                          IStreamProfileSettingsService streamProfileSettingsService,
                                          IConfigurationErrorValidator configurationErrorValidator)
        {
            this.scheduledRecordingService = scheduledRecordingService;
            this.recordScheduleService = recordScheduleService;
            this.streamProfileService = streamProfileService;
            this.actionRuleStreamProfileUpgradeService = actionRuleStreamProfileUpgradeService;
            this.motionDetectionService = motionDetectionService;
            this.actionRuleService = actionRuleService;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.configurationErrorValidator = configurationErrorValidator;
        }

        /// <summary>
        /// The result is empty when no recording rule parses into a configuration, unless the
        /// default stream profiles are missing. In that case the method throws instead.
        /// </summary>
        public async Task<IEnumerable<CameraRecordConfiguration>> GetCameraRecordConfigurationAsync(VapixCamera camera, CancellationToken ct)
        {
            camera.RequiresNotNull();

            IEnumerable<StreamProfile> streamProfiles = await RetrieveStreamProfilesAsync(camera, ct);

            IEnumerable<ActionRule> actionRules;
            // An upgrade can rewrite rules and profiles on the device, so the rules and profiles
            // that the upgrade returns replace the profiles fetched above.
            if (actionRuleStreamProfileUpgradeService.IsUpgradeNeeded(camera, streamProfiles))
            {
                RulesAndProfiles rulesAndProfiles = await UpgradeProfilesAndRulesAsync(camera, streamProfiles, ct);

                streamProfiles = rulesAndProfiles.StreamProfiles;
                actionRules = rulesAndProfiles.ActionRules;
            }
            else
            {
                IReadOnlyList<ActionRule> retrievedActionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, ct);

                actionRules = retrievedActionRules;
            }

            // ToList runs the parse once, so the Any check and the loop in
            // BuildCameraRecordConfigsAsync use the same items and do not parse again.
            var recordConfigurations = scheduledRecordingService.ParseActionRulesToRecordConfigurations(actionRules, camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice).ToList();
            IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations = await BuildCameraRecordConfigsAsync(camera, actionRules, streamProfiles, recordConfigurations, ct);

            return cameraRecordConfigurations;
        }
        

        /// <summary>
        /// Configurations are applied one at a time, in order, with isStorageUpdated set to true
        /// and no cancellation. An exception from one stops the loop, so configurations after it
        /// are not applied.
        /// </summary>
        public async Task SetCameraRecordConfigurationsAsync(VapixCamera camera, IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations)
        {
            foreach (var cameraRecordConfiguration in cameraRecordConfigurations)
            {
                await SetCameraRecordConfigurationAsync(camera, cameraRecordConfiguration, true);
            }
        }

        /// <summary>
        /// The stream profile is written to the camera first, because the scheduled configuration
        /// saved afterwards refers to that profile only by its name.
        /// </summary>
        public async Task SetCameraRecordConfigurationAsync(VapixCamera camera, 
            CameraRecordConfiguration cameraRecordConfiguration, bool isStorageUpdated)
        {
            camera.RequiresNotNull();
            cameraRecordConfiguration.RequiresNotNull();
            // A configuration without a storage target is rejected before anything is sent to the
            // camera.
            cameraRecordConfiguration.StorageId.RequiresNotNull();

            await streamProfileService.UpdateStreamProfileAsync(
                camera,
                cameraRecordConfiguration.StreamProfile,
                CancellationToken.None);

            // ConditionDescriptions?.ToList passes null when there are no descriptions and a list
            // of them otherwise.
            var recordingConfiguration = new ScheduledRecordConfiguration(cameraRecordConfiguration.RecordingType,
                                                                          cameraRecordConfiguration.StorageId,
                                                                          cameraRecordConfiguration.IsEnabled,
                                                                          cameraRecordConfiguration.StreamProfile.Name,
                                                                          cameraRecordConfiguration.ActiveScheduleIds,
                                                                          cameraRecordConfiguration.PreBuffer,
                                                                          cameraRecordConfiguration.PostBuffer,
                                                                          cameraRecordConfiguration.ConditionDescriptions?.ToList());

            await scheduledRecordingService.SetScheduledRecordConfigurationAsync(camera, 
                recordingConfiguration, 
                cameraRecordConfiguration.MotionDetectionWindow,
                isStorageUpdated);
        }

        /// <summary>
        /// The rules are listed again here rather than passed in. When UpgradeAsync reports no
        /// changes, those rules are returned together with the profiles given by the caller. When
        /// it reports changes, both are read back from the device, so the caller sees the upgraded
        /// state.
        /// </summary>
        private async Task<RulesAndProfiles> UpgradeProfilesAndRulesAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
        {
            try
            {
                IReadOnlyList<ActionRule> actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, ct);

                bool madeChanges = await actionRuleStreamProfileUpgradeService.UpgradeAsync(camera, actionRules, streamProfiles, ct);
                if (!madeChanges)
                {
                    return new RulesAndProfiles(actionRules, streamProfiles);
                }

                // After a change, the low action rules are updated if they exist, and this happens
                // before the re-read, so the re-read also includes that update.
                await actionRuleService.UpdateLowActionRulesIfPresentAsync(camera, ct);
                RulesAndProfiles updatedRulesAndProfiles = await RetrieveUpdatedActionRulesAndStreamProfilesAsync(camera, ct);
                return updatedRulesAndProfiles;
            }
            catch (InvalidCredentialsException ex)
            {
                throw new UpgradeStreamProfilesAndActionRulesException("Could not upgrade action rules and stream profiles.", ex);
            }
        }

        /// <summary>
        /// Reads the rules and the four default profiles again after an upgrade, so neither list
        /// comes from before the changes.
        /// </summary>
        private async Task<RulesAndProfiles> RetrieveUpdatedActionRulesAndStreamProfilesAsync(VapixCamera camera, CancellationToken ct)
        {
            IReadOnlyList<ActionRule> retrievedActionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, ct);

            IEnumerable<ActionRule> actionRules = retrievedActionRules;
            IEnumerable<StreamProfile> streamProfiles = await RetrieveStreamProfilesAsync(camera, ct);
            return new RulesAndProfiles(actionRules, streamProfiles);
        }

        /// <summary>
        /// Fetches the schedules and the list of enabled rule names once and shares them with every
        /// configuration. The stream profile and motion window are resolved for each configuration
        /// in turn.
        /// </summary>
        private async Task<IEnumerable<CameraRecordConfiguration>> BuildCameraRecordConfigsAsync(VapixCamera camera, IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles, 
            IEnumerable<ScheduledRecordConfiguration> recordConfigurations, CancellationToken ct)
        {
            var cameraRecordConfigurations = new List<CameraRecordConfiguration>();

            bool isRecordConfigurationListEmpty = !recordConfigurations.Any();

            // Having no recording configured is valid and returns an empty list. Missing default
            // profiles are the one exception, and that case throws so the caller can repair it.
            if (isRecordConfigurationListEmpty)
            {
                bool isMissingStreamProfile = configurationErrorValidator.IsDefaultStreamProfilesMissing(camera, streamProfiles);
                if (isMissingStreamProfile)
                {
                    Log.Warn("Stream profile missing on camera {0} video source {1}", camera, camera.VideoSourceIndex);
                    throw new RepairableConfigurationException("Stream profile is missing");
                }

                return cameraRecordConfigurations;
            }

            IList<WeeklySchedule> schedules = await recordScheduleService.ListRecordSchedulesAsync(camera, ct);

            // The enabled names cover all recording rules that were listed, not only the rule
            // behind each configuration.
            IEnumerable<string> enabledActionRuleNames = actionRules.Where(rule => rule.IsEnabled).Select(rule => rule.Name).ToList();

            foreach (ScheduledRecordConfiguration configuration in recordConfigurations)
            {
                StreamProfile streamProfile = ExtractStreamProfile(camera, streamProfiles, configuration);

                MotionDetectionWindow motionDetectionWindow = await GetMotionDetectionWindowAsync(camera, configuration, ct);
                cameraRecordConfigurations.Add(new CameraRecordConfiguration(
                    configuration.RecordingType,
                    streamProfile,
                    configuration.StorageId,
                    configuration.IsEnabled,
                    schedules,
                    motionDetectionWindow,
                    configuration.ActiveScheduleIds,
                    configuration.PreBuffer,
                    configuration.PostBuffer,
                    configuration.ConditionDescriptions,
                    enabledActionRuleNames));
            }

            return cameraRecordConfigurations;
        }

        /// <summary>
        /// The validator check runs first, so a profile name that the validator rejects gives a
        /// "wrong stream profile" error even when that profile exists on the camera.
        /// </summary>
        private StreamProfile ExtractStreamProfile(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles, ScheduledRecordConfiguration configuration)
        {
            string profileName = configuration.StreamProfileName;
            bool isValidProfile = configurationErrorValidator.IsValidStreamProfile(camera, profileName);
            if (!isValidProfile)
            {
                Log.Warn(
                    "Action rule for {0} using non-ACC profile {1} on camera {2}:{3} - video source {4}",
                    configuration.RecordingType,
                    profileName,
                    camera.Address,
                    camera.Port,
                    camera.VideoSourceIndex);

                throw new RepairableConfigurationException("Action rule using wrong stream profile");
            }

            // string.Equals is ordinal and case-sensitive, and FirstOrDefault takes the first
            // match. Only the four default profiles were fetched, so any other name ends in the
            // missing-profile error.
            StreamProfile streamProfile = streamProfiles.FirstOrDefault(profile => profile.Name.Equals(profileName));
            if (streamProfile == null)
            {
                Log.Warn(
                    "Stream profile {0} missing on camera {1}:{2} video source {3}",
                    profileName,
                    camera.Address,
                    camera.Port,
                    camera.VideoSourceIndex);

                throw new RepairableConfigurationException("Stream profile is missing");
            }

            return streamProfile;
        }

        /// <summary>
        /// Asks the camera for the high, low, motion and continuous default profiles by name, using
        /// the names from the settings service for this camera.
        /// </summary>
        private async Task<IEnumerable<StreamProfile>> RetrieveStreamProfilesAsync(VapixCamera camera, CancellationToken ct)
        {
            var streamProfileNames = new[]
            {
                streamProfileSettingsService.GetDefaultHighProfileName(camera),
                streamProfileSettingsService.GetDefaultLowProfileName(camera),
                streamProfileSettingsService.GetDefaultMotionProfileName(camera),
                streamProfileSettingsService.GetDefaultContinuousProfileName(camera)
            };

            IEnumerable<StreamProfile> streamProfiles = await streamProfileService.GetStreamProfilesAsync(camera, streamProfileNames, ct);
            return streamProfiles;
        }

        private async Task<MotionDetectionWindow> GetMotionDetectionWindowAsync(VapixCamera camera, ScheduledRecordConfiguration recordConfiguration, CancellationToken ct)
        {
            // A null configuration, Continuous and CustomTrigger all get no window. Every other
            // recording type gets the camera's default window, fetched again for each
            // configuration.
            bool isActivatedByMotion = recordConfiguration != null &&
                                       recordConfiguration.RecordingType != RecordingType.Continuous &&
                                       recordConfiguration.RecordingType != RecordingType.CustomTrigger;
            if (!isActivatedByMotion)
            {
                return null;
            }

            MotionDetectionWindow motionDetectionWindow = await motionDetectionService.GetDefaultMotionDetectionWindowAsync(camera, ct);
            return motionDetectionWindow;
        }

        /// <summary>
        /// Pairs a set of action rules with the stream profiles that were read alongside them, so
        /// the upgrade path can return both together.
        /// </summary>
        private class RulesAndProfiles
        {
            public RulesAndProfiles(IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles)
            {
                ActionRules = actionRules;
                StreamProfiles = streamProfiles;
            }

            public IEnumerable<StreamProfile> StreamProfiles { get; private set; }

            public IEnumerable<ActionRule> ActionRules { get; private set; }
        }
    }
}
