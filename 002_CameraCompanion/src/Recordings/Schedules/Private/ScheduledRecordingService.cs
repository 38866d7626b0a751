/*
 * Converts between a camera's action rules and its scheduled record configurations. Parsing asks
 * the parser for a continuous configuration and then a motion one, and keeps each one that is not
 * null. Setting a configuration either rewrites the rules or disables the existing rule, then
 * updates the low-profile rules. Rewriting prepares any motion window or VMD application, reads
 * the device's templates and event descriptions, and builds one rule per active schedule. It then
 * hands the rules to the action rule service.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Vapix.ActionRules.Events;
using CameraCompanion.Cameras;
using Telvonex.Vapix;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Vmd3;

namespace CameraCompanion.Recordings.Schedules.Private
{
    /// <summary>
    /// Class representing the service which converts action rules 
    /// to scheduled record configurations.
    /// </summary>
    internal class ScheduledRecordingService : IScheduledRecordingService
    {
        private readonly IRecordActionRuleBuilder actionRuleBuilder;
        private readonly IRecordActionRuleParser actionRuleParser;
        private readonly IRecordActionRuleNameBuilder actionRuleNameBuilder;
        private readonly IActionRuleService actionRuleService;
        private readonly IMotionDetectionService motionDetectionService;
        private readonly Telvonex.Vapix.ActionRules.IActionRuleClient actionRuleClient;
        private readonly IVmd2ApplicationService vmd2ApplicationService;
        private readonly IVmd3ApplicationService vmd3ApplicationService;

        public ScheduledRecordingService(IRecordActionRuleBuilder actionRuleBuilder,
            IRecordActionRuleParser actionRuleParser,
            IRecordActionRuleNameBuilder actionRuleNameBuilder,
            IActionRuleService actionRuleService,
            IMotionDetectionService motionDetectionService,
            Telvonex.Vapix.ActionRules.IActionRuleClient actionRuleClient,
            IVmd2ApplicationService vmd2ApplicationService,
            IVmd3ApplicationService vmd3ApplicationService)
        {
            this.actionRuleBuilder = actionRuleBuilder;
            this.actionRuleParser = actionRuleParser;
            this.actionRuleNameBuilder = actionRuleNameBuilder;
            this.actionRuleService = actionRuleService;
            this.motionDetectionService = motionDetectionService;
            this.actionRuleClient = actionRuleClient;
            this.vmd2ApplicationService = vmd2ApplicationService;
            this.vmd3ApplicationService = vmd3ApplicationService;
        }

        /// <summary>
        /// Returns zero, one or two entries, with the continuous entry always listed before the
        /// motion entry.
        /// </summary>
        public IEnumerable<ScheduledRecordConfiguration> ParseActionRulesToRecordConfigurations(
            IEnumerable<Telvonex.Vapix.ActionRules.ActionRule> actionRules,
            int videoSourceIndex,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice)
        {
            Parameter.RequiresNotNull(actionRules, nameof(actionRules));

            var recordSchedules = new List<ScheduledRecordConfiguration>();

            var continuousRecordConfig = actionRuleParser.ParseContinuousActionRule(actionRules, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            if (continuousRecordConfig != null)
            {
                recordSchedules.Add(continuousRecordConfig);
            }

            var motionRecordConfig = actionRuleParser.ParseMotionActionRule(actionRules, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
            if (motionRecordConfig != null)
            {
                recordSchedules.Add(motionRecordConfig);
            }

            return recordSchedules;
        }

        /// <summary>
        /// The low rules are only updated if present here, so a low switch change cannot be
        /// requested through this overload.
        /// </summary>
        public async Task SetScheduledRecordConfigurationAsync(VapixCamera device, ScheduledRecordConfiguration scheduledRecordConfiguration, MotionDetectionWindow motionDetectionWindow, bool isStorageUpdated)
        {
            await UpdateRecordConfigurationAsync(device, scheduledRecordConfiguration, motionDetectionWindow, isStorageUpdated);

            // If the action rule which triggered the low profile has been updated, then we need to update the low profile rules
            // (eg. start/stop event) with the same settings.
            // Note: We should not enable "low profile" action rules here (are separate switch for that, as we could incorrectly turn on low profile)
            await actionRuleService.UpdateLowActionRulesIfPresentAsync(device, CancellationToken.None);
        }

        /// <summary>
        /// The parameter object can signal a low switch change. In that case the low rules are
        /// switched using the multistreaming flag instead of only being refreshed.
        /// </summary>
        public async Task SetScheduledRecordConfigurationAsync(ScheduledRecordParameters scheduleParameters)
        {
            await UpdateRecordConfigurationAsync(
                scheduleParameters.VapixDevice,
                scheduleParameters.ScheduledRecordConfiguration,
                scheduleParameters.MotionDetectionWindow,
                scheduleParameters.IsStorageUpdated
            );

            if (scheduleParameters.HasLowSwitchChanged)
            {
                await actionRuleService.UpdateLowActionRuleSwitchAsync(scheduleParameters.VapixDevice, scheduleParameters.IsMultistreamingEnabled, CancellationToken.None);
            }
            else
            {
                await actionRuleService.UpdateLowActionRulesIfPresentAsync(scheduleParameters.VapixDevice, CancellationToken.None);
            }
        }

        /// <summary>
        /// Rules are rewritten when the configuration is enabled or storage changed; the rewritten
        /// rules carry the configuration's IsEnabled value. Only a configuration that is disabled
        /// with unchanged storage goes down the cheaper disable path.
        /// </summary>
        private async Task UpdateRecordConfigurationAsync(VapixCamera camera, ScheduledRecordConfiguration scheduledRecordConfiguration, MotionDetectionWindow motionDetectionWindow, bool isStorageUpdated)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(scheduledRecordConfiguration, nameof(scheduledRecordConfiguration));

            if (scheduledRecordConfiguration.IsEnabled || isStorageUpdated)
            {
                await UpdateRecordConfigurationAsync(camera, scheduledRecordConfiguration, motionDetectionWindow, CancellationToken.None);
            }
            else
            {
                // unchecked, disable action rule
                var actionRuleName = this.GetActionRuleName(camera, scheduledRecordConfiguration.RecordingType);

                // Only the one rule named for this recording type is disabled.
                var disableSuccessful = await actionRuleService.DisableActionRulesAsync(camera, new[] { actionRuleName }, CancellationToken.None);
                if (!disableSuccessful)
                {
                    // unable to disable action rule, update instead
                    await UpdateRecordConfigurationAsync(camera, scheduledRecordConfiguration, motionDetectionWindow, CancellationToken.None);
                }
            }
        }

        /// <summary>
        /// Maps a recording type to this camera's continuous or motion rule name, and throws
        /// InvalidEnumArgumentException for any other type; low rule names are never returned here.
        /// </summary>
        private string GetActionRuleName(VapixCamera device, RecordingType recordingType)
        {
            if (recordingType == RecordingType.Continuous)
            {
                return this.actionRuleNameBuilder.GetContinuousActionRuleName(device);
            }
            if (recordingType.IsMotionOrCustomType())
            {
                return this.actionRuleNameBuilder.GetMotionActionRuleName(device);
            }

            // this will never occur
            throw new InvalidEnumArgumentException(nameof(recordingType), (int)recordingType, typeof(RecordingType));
        }

        /// <summary>
        /// Overload taking a token; the callers in this class pass CancellationToken.None.
        /// </summary>
        private async Task UpdateRecordConfigurationAsync(VapixCamera camera, ScheduledRecordConfiguration scheduledRecordConfiguration, MotionDetectionWindow motionDetectionWindow, CancellationToken ct)
        {
            MotionDetectionWindow window = null;
            // Only VideoMotion gets a window. For every other type the window stays null, so the
            // rule gets a null window id.
            if (scheduledRecordConfiguration.RecordingType == RecordingType.VideoMotion)
            {
                // The device's current or default window is fetched first; a non-null window from
                // the caller can then replace it.
                window = await this.motionDetectionService.GetOrAddDefaultMotionDetectionWindowAsync(camera, ct);
                window = await this.UpdateMotionDetectionWindowIfChangedAsync(camera, window, motionDetectionWindow, ct);
            }

            // The VMD2 and VMD3 applications are installed and started before the rules that
            // depend on them are written.
            if (scheduledRecordConfiguration.RecordingType == RecordingType.Vmd2)
            {
                // assure that the VMD2 application still is installed and running
                await this.vmd2ApplicationService.InstallAndStartAsync(camera, ct);
            }
            else if(scheduledRecordConfiguration.RecordingType == RecordingType.Vmd3)
            {
                // assure that the VMD3 application still is installed and running
                await this.vmd3ApplicationService.InstallAndStartAsync(camera, ct);
            }

            // Templates and event descriptions are read fresh from the device on each update and
            // passed to the rule builder.
            var actionRuleTemplates = await this.actionRuleService.GetActionRuleTemplateIdsAsync(camera, ct);
            var availableConditions = await this.actionRuleClient.GetEventDescriptionsAsync(camera, ct);
            var actionRules = this.CreateActionRules(
                camera,
                availableConditions,
                actionRuleTemplates,
                scheduledRecordConfiguration.RecordingType,
                scheduledRecordConfiguration.ActiveScheduleIds,
                scheduledRecordConfiguration.StorageId,
                scheduledRecordConfiguration.StreamProfileName,
                scheduledRecordConfiguration.IsEnabled,
                scheduledRecordConfiguration.PreBuffer,
                scheduledRecordConfiguration.PostBuffer,
                window?.Id,
                scheduledRecordConfiguration.ConditionDescriptions);

            // The whole set built for this configuration is sent in one call.
            await this.actionRuleService.UpdateActionRulesAsync(camera, actionRules, ct);
        }

        /// <summary>
        /// A null new window keeps the old one and writes nothing. Otherwise, if the two differ by
        /// !=, the new window is written to the device and returned, so its Id goes into the rules.
        /// </summary>
        private async Task<MotionDetectionWindow> UpdateMotionDetectionWindowIfChangedAsync(
            Telvonex.Vapix.VapixVideoSource device,
            MotionDetectionWindow oldMotionDetectionWindow,
            MotionDetectionWindow newMotionDetectionWindow,
            CancellationToken ct)
        {
            // Update window if it has changed.
            if (newMotionDetectionWindow != null &&
                oldMotionDetectionWindow != newMotionDetectionWindow)
            {
                await this.motionDetectionService.SetMotionDetectionWindowAsync(device, newMotionDetectionWindow, ct);
                return newMotionDetectionWindow;
            }
            return oldMotionDetectionWindow;
        }

        /// <summary>
        /// Builds one rule per schedule id with otherwise identical settings. Example: ids ["a",
        /// "b"] give two rules that differ only in schedule id. A null or empty list gives a single
        /// rule with a null schedule id.
        /// </summary>
        private IEnumerable<Telvonex.Vapix.ActionRules.ActionRule> CreateActionRules(
            VapixCamera device, 
            IEnumerable<Topic> availableConditions, 
            IEnumerable<string> supportedActionTemplates, 
            RecordingType recordingType,
            ReadOnlyCollection<string> scheduleIds, 
            string storageId, 
            string streamProfileName,
            bool isEnabled,
            int preBuffer = 0,
            int postBuffer = 0, 
            string motionDetectionWindowId = null,
            IEnumerable<Telvonex.Vapix.ActionRules.EventDescription> currentConditionDescriptions = null)
        {
            IList<Telvonex.Vapix.ActionRules.ActionRule> actionRules = new List<Telvonex.Vapix.ActionRules.ActionRule>();
            if (scheduleIds == null || !scheduleIds.Any())
            {
                actionRules.Add(this.actionRuleBuilder.CreateActionRule(device, availableConditions,
                    supportedActionTemplates, recordingType, storageId, streamProfileName, isEnabled, preBuffer, postBuffer,
                    null, motionDetectionWindowId, currentConditionDescriptions));
            }
            else
            {
                foreach (var scheduleId in scheduleIds)
                {
                    actionRules.Add(this.actionRuleBuilder.CreateActionRule(device, availableConditions,
                        supportedActionTemplates, recordingType, storageId, streamProfileName, isEnabled, preBuffer, postBuffer,
                        scheduleId, motionDetectionWindowId, currentConditionDescriptions));
                }
            }
            // Returns a copy of the list that was built.
            return actionRules.ToList();
        }
    }
}
