/*
 * Installs LED status indication on a camera so its LED reacts when a recording disk is not
 * available. InstallStatusAsync picks one disk ID per recordable camera, either the SD card's ID
 * or the network share ID, and hands the list to UpdateStatusAsync. That method first removes
 * existing rules whose names start with the LED base name, then adds one rule per disk. Each rule
 * is built from the LED action template and the storage event the device reports; if either is
 * missing, that disk gets no rule. VAPIX failures are logged and rethrown, and InstallStatusAsync
 * wraps them in CameraInstallException.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.ActionRules.Actions;
using Telvonex.Vapix.ActionRules.Actions.V1;
using Telvonex.Vapix.ActionRules.Actions.V2;
using Telvonex.Vapix.ActionRules.Events;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class StatusInstallation : IStatusInstallation
    {
        private readonly IActionRuleClient actionRuleClient;
        private readonly IRuleConditionExistService ruleConditionService;
        private readonly ILedActionRuleNameBuilder ledActionRuleNameBuilder;
        private readonly IRecordableCamerasWithUniqueDisks recordableCamerasWithUniqueDisks;

        public StatusInstallation(IActionRuleClient actionRuleClient, IRuleConditionExistService ruleConditionService,
            ILedActionRuleNameBuilder ledActionRuleNameBuilder, IRecordableCamerasWithUniqueDisks recordableCamerasWithUniqueDisks)
        {
            this.actionRuleClient = actionRuleClient;
            this.ruleConditionService = ruleConditionService;
            this.ledActionRuleNameBuilder = ledActionRuleNameBuilder;
            this.recordableCamerasWithUniqueDisks = recordableCamerasWithUniqueDisks;
        }

        public async Task InstallStatusAsync(IEnumerable<InstallCamera> camerasSameSerial)
        {
            Parameter.RequiresNotNull(camerasSameSerial);
            Parameter.Requires(camerasSameSerial.Any());

            var diskIds = new List<string>();
            foreach (var camera in recordableCamerasWithUniqueDisks.GetRecordableCamerasWithUniqueDisks(camerasSameSerial))
            {
                // The SD card ID is used only when the camera is set to SD card and a storage is
                // actually chosen. For example, a camera set to SD card with a null StorageToUse
                // falls back to NetworkShareId.
                diskIds.Add(camera.IsStorageToUseSDCard && camera.StorageToUse != null
                    ? camera.StorageToUse.Id
                    : StatusActionRuleApi.NetworkShareId);
            }

            // With no recordable cameras, nothing on the device is changed and any old LED rules
            // stay. The success message below is still logged.
            if (diskIds.Any())
            {
                try
                {
                    // The cameras in the group share a serial, so the first one is used to reach
                    // the device. CancellationToken.None means this install cannot be cancelled.
                    await UpdateStatusAsync(camerasSameSerial.First().ToVapixCamera(), diskIds, CancellationToken.None);
                }
                catch (VapixException e)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, "Could not list action rules for camera {0} Error: {1}", camerasSameSerial, e);
                    Log.Warn(message);
                    throw new CameraInstallException(message, e);
                }
            }

            Log.Info("Status indication installed on camera {0}", camerasSameSerial);
        }

        public async Task UpdateStatusAsync(VapixDevice device, IEnumerable<string> diskIds, CancellationToken ct)
        {
            try
            {
                // Remove existing action rules for status indication.
                var actionRules = await actionRuleClient.ListActionRulesAsync(device, ct);
                // Removal runs before adding so rules from an earlier install do not pile up. The
                // prefix match also drops rules for disks that are no longer in the list.
                var removeRules = actionRules.Where(r => r.Name.StartsWith(this.ledActionRuleNameBuilder.GetLedActionRuleBaseName()));
                foreach (var removeRule in removeRules)
                {
                    await this.actionRuleClient.RemoveActionRuleAsync(device, removeRule, ct);
                }

                // Add a rule for each disk.
                var actionTemplateIds = await actionRuleClient.GetActionTemplateIdsAsync(device, ct);
                foreach (var diskId in diskIds)
                {
                    await AddActionRuleAsync(device, diskId, actionTemplateIds, ct);
                }

                Log.Info("Status indication installed on camera {0}", device);
            }
            catch (VapixException e)
            {
                // A bare rethrow keeps the VapixException type, which InstallStatusAsync catches
                // and wraps.
                Log.Warn("Could not list action rules for camera {0} Error: {1}", device, e);
                throw;
            }
        }

        private async Task AddActionRuleAsync(VapixDevice device, string diskId, IList<string> actionTemplateIds, CancellationToken ct)
        {
            // If the device has no LED template, each disk logs a warning and gets no rule. The
            // old rules have already been removed by then.
            var ledAction = GetLedAction(actionTemplateIds);
            if (ledAction == null)
            {
                Log.Warn("Camera {0}:{1} does not support LED actions", device.Address, device.Port);
                return;
            }

            // Event descriptions are requested again for each disk.
            var eventDescriptions = await actionRuleClient.GetEventDescriptionsAsync(device, ct);
            var diskNotAvailableRule = CreateDiskNotAvailableRule(diskId, ledAction, eventDescriptions);
            if (diskNotAvailableRule == null)
            {
                return;
            }

            await actionRuleClient.AddActionRuleAsync(device, diskNotAvailableRule, ct);
        }

        private static Action GetLedAction(IList<string> actionTemplateIds)
        {
            // When both templates are present, the V1 LED action wins over V2.
            if (actionTemplateIds.Contains(LedControl.TemplateId)) return StatusActionRuleApi.LedActionV1;
            if (actionTemplateIds.Contains(LedControlUnlimited.TemplateId)) return StatusActionRuleApi.LedActionV2;
            return null;
        }

        private ActionRule CreateDiskNotAvailableRule(string diskId, Action ledAction, IList<Topic> eventDescriptions)
        {
            EventDescription eventDescription;
            // A storage disruption event is preferred. Only if that is unsupported does the rule
            // use the storage-available event with false.
            if (ruleConditionService.SupportsStorageDisruptionEvent(eventDescriptions))
            {
                eventDescription = RuleConditionApi.StorageDisruptionEvent(diskId, true);
            }
            else if (ruleConditionService.SupportsStorageAvailableEvent(eventDescriptions))
            {
                eventDescription = RuleConditionApi.StorageAvailableEvent(diskId, false);
            }
            else
            {
                Log.Error("No known event possibilities detected.");
                return null;
            }

            // The rule is enabled, named per disk by the builder, and has a single event
            // condition. The other optional parts are left null.
            return new ActionRule(ledActionRuleNameBuilder.GetLedActionRuleName(diskId),
                true,
                ledAction,
                null,
                null,
                null,
                new List<EventDescription>(){eventDescription},
                null);
        }
    }
}
