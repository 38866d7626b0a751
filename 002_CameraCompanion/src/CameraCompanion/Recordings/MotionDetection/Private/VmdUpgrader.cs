/*
 * Moves a camera's motion detection to VMD 3 when its motion recording action rule still uses a
 * VMD 1 or VMD 2 condition. GetUpgradeVersionAsync chooses the path. It needs VMD 3 support and a
 * motion rule that has conditions, skips the camera when an installed VMD 3 is already referenced,
 * and checks VMD 2 before VMD 1. Either path installs and starts VMD 3 and then rewrites the rule
 * conditions. The VMD 2 path also carries its settings over and uninstalls VMD 2. Detection
 * inspects only the rule whose name equals the built motion rule name, while the rewrite covers
 * every rule whose name starts with the configured prefix.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;
    using Telvonex.Vapix.ActionRules;
    using CameraCompanion.Cameras;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
    using CameraCompanion.Recordings.MotionDetection.Vmd2;
    using CameraCompanion.Recordings.MotionDetection.Vmd3;

    internal class VmdUpgrader : IVmdUpgrader
    {
        private readonly IVmd2ApplicationService vmd2ApplicationService;
        private readonly IVmd3ApplicationService vmd3ApplicationService;

        private readonly IVmd2ConfigurationService vmd2ConfigurationService;
        private readonly IVmd3ConfigurationService vmd3ConfigurationService;

        private readonly IActionRuleService actionRuleService;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IVmdSupportService vmdSupportService;

        private readonly IMotionActionRuleNameSetting motionActionRuleNameSetting;

        public VmdUpgrader(
            IVmd2ApplicationService vmd2ApplicationService,
            IVmd3ApplicationService vmd3ApplicationService,
            IVmd2ConfigurationService vmd2ConfigurationService,
            IVmd3ConfigurationService vmd3ConfigurationService,
            IActionRuleService actionRuleService,
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
            IVmdSupportService vmdSupportService,
            IMotionActionRuleNameSetting motionActionRuleNameSetting)
        {
            this.vmd2ApplicationService = vmd2ApplicationService;
            this.vmd3ApplicationService = vmd3ApplicationService;
            this.vmd2ConfigurationService = vmd2ConfigurationService;
            this.vmd3ConfigurationService = vmd3ConfigurationService;
            this.actionRuleService = actionRuleService;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.vmdSupportService = vmdSupportService;
            this.motionActionRuleNameSetting = motionActionRuleNameSetting;
        }

        public async Task UpgradeToVmd3Async(VapixCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            try
            {
                // Only VapixException is caught and logged as a warning; cancellation and every
                // other exception still reach the caller.
                await this.TryUpgradeToVmd3Async(camera, ct);
            }
            catch (VapixException vapixException)
            {
                Log.Warn("Failed to upgrade to VMD 3 {0}, {1}", camera, vapixException);
            }
        }

        private async Task TryUpgradeToVmd3Async(VapixCamera camera, CancellationToken ct)
        {
            Log.Info("Checking if upgrade to VMD 3 is needed on {0}", camera);

            var upgradeVersion = await this.GetUpgradeVersionAsync(camera, ct);
            // With no default case, an unexpected value simply does nothing.
            switch (upgradeVersion)
            {
                case UpgradeFromVersion.NotSupported:
                    Log.Info("VMD 3 upgrade not supported on {0}", camera);
                    break;

                case UpgradeFromVersion.Vmd1:
                    {
                        Log.Info("Upgrading from VMD 1 to VMD 3 on {0}", camera);
                        await this.UpgradeVmd1ToVmd3Async(camera, ct);
                        break;
                    }

                case UpgradeFromVersion.Vmd2:
                    {
                        Log.Info("Upgrading from VMD 2 to VMD 3 on {0}", camera);
                        await this.UpgradeVmd2ToVmd3Async(camera, ct);
                        break;
                    }
            }
        }

        private async Task<UpgradeFromVersion> GetUpgradeVersionAsync(VapixCamera camera, CancellationToken ct)
        {
            // Each check returns early, so the order decides the outcome: no support, no rule
            // conditions, or an existing VMD 3 condition all end as NotSupported before VMD 2 or
            // VMD 1 is considered.
            var isVmd3Supported = await this.vmdSupportService.IsVmd3SupportedAsync(camera, ct);
            if (!isVmd3Supported)
            {
                Log.Info("VMD 3 not supported on {0}", camera);
                return UpgradeFromVersion.NotSupported;
            }

            var eventDescriptions = await this.GetMotionActionRuleEventDescriptionsAsync(camera, ct);
            if (!eventDescriptions.Any())
            {
                Log.Info("No event descriptions found on {0}", camera);
                return UpgradeFromVersion.NotSupported;
            }

            // If the VMD 3 application is not installed, this yields false even when the rule
            // names VMD 3, so the camera can still be upgraded.
            var hasMotionActionRuleWithVmd3 = await this.IsMotionActionRuleConfiguredWithVmd3Async(
                camera,
                eventDescriptions,
                ct);
            if (hasMotionActionRuleWithVmd3)
            {
                Log.Info("Action rules already configured with VMD 3 on {0}", camera);
                return UpgradeFromVersion.NotSupported;
            }

            // VMD 2 is checked before VMD 1, so a rule that has both conditions takes the VMD 2
            // path and keeps its VMD 2 settings.
            var hasMotionActionRuleWithVmd2 = await this.IsMotionActionRuleConfiguredWithVmd2Async(
                camera,
                eventDescriptions,
                ct);
            if (hasMotionActionRuleWithVmd2)
            {
                return UpgradeFromVersion.Vmd2;
            }

            var hasMotionActionRuleWithVmd1 = IsMotionActionRuleConfiguredWithVmd1(eventDescriptions);
            if (hasMotionActionRuleWithVmd1)
            {
                return UpgradeFromVersion.Vmd1;
            }

            return UpgradeFromVersion.NotSupported;
        }

        private async Task<IList<EventDescription>> GetMotionActionRuleEventDescriptionsAsync(
            VapixCamera camera,
            CancellationToken ct)
        {
            var actionRules = await this.actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, ct);
            var motionActionRuleName = this.recordActionRuleNameBuilder.GetMotionActionRuleName(camera);
            // Name comparison is an exact, case-sensitive match, and if several rules share the
            // name, only the first is used.
            var motionActionRule = actionRules.FirstOrDefault(actionRule => actionRule.Name.Equals(motionActionRuleName));

            // A missing rule gives an empty list, which GetUpgradeVersionAsync treats as nothing
            // to upgrade.
            var eventDescriptions = motionActionRule != null
                                        ? motionActionRule.ConditionDescriptions
                                        : new List<EventDescription>();
            return eventDescriptions;
        }

        private async Task<bool> IsMotionActionRuleConfiguredWithVmd3Async(
            VapixDevice camera,
            IEnumerable<EventDescription> eventDescriptions,
            CancellationToken ct)
        {
            var isApplicationInstalled = await this.vmd3ApplicationService.IsApplicationInstalledAsync(camera, ct);
            if (!isApplicationInstalled)
            {
                Log.Debug("VMD 3 not installed on {0}", camera);
                return false;
            }

            return eventDescriptions.Contains(RuleConditionApi.IsVideoMotionDetection3);
        }

        private async Task<bool> IsMotionActionRuleConfiguredWithVmd2Async(
            VapixDevice camera,
            IEnumerable<EventDescription> eventDescriptions,
            CancellationToken ct)
        {
            var isApplicationInstalled = await this.vmd2ApplicationService.IsApplicationInstalledAsync(camera, ct);
            if (!isApplicationInstalled)
            {
                Log.Debug("VMD 2 not installed on {0}", camera);
                return false;
            }

            return eventDescriptions.Contains(RuleConditionApi.IsVideoMotionDetection2);
        }

        private static bool IsMotionActionRuleConfiguredWithVmd1(IEnumerable<EventDescription> eventDescriptions)
        {
            // Unlike the VMD 2 and VMD 3 checks, no installed-application test is made; the
            // condition alone decides.
            return eventDescriptions.Contains(RuleConditionApi.IsVideoMotion);
        }

        private async Task UpgradeVmd1ToVmd3Async(VapixCamera camera, CancellationToken ct)
        {
            // Any status other than Ok stops here, leaving the action rules with their old
            // conditions.
            var vmd3Status = await this.vmd3ApplicationService.InstallAndStartAsync(camera, ct);
            if (vmd3Status != CameraApplicationStatus.Ok)
            {
                return;
            }

            await this.UpdateActionRulesAsync(camera, ct);
        }

        private async Task UpgradeVmd2ToVmd3Async(VapixCamera camera, CancellationToken ct)
        {
            // The VMD 2 settings are read first, while VMD 2 is still installed, because it is
            // uninstalled before the converted settings are written to VMD 3.
            var vmd2Configuration = await this.vmd2ConfigurationService.GetConfigurationAsync(camera, ct);

            var vmd3Status = await this.vmd3ApplicationService.InstallAndStartAsync(camera, ct);
            if (vmd3Status != CameraApplicationStatus.Ok)
            {
                return;
            }

            // VMD 2 is removed only after VMD 3 reported Ok, so a failed install leaves VMD 2 in
            // place.
            await this.vmd2ApplicationService.UninstallAsync(camera, ct);

            await this.vmd3ConfigurationService.UpdateConfigurationAsync(
                camera,
                vmd2Configuration.ToVmd3Configuration(),
                ct);

            await this.UpdateActionRulesAsync(camera, ct);
        }

        /// <summary>
        /// The rewritten rules are sent first, and UpdateLowActionRulesIfPresentAsync runs only
        /// after that update has completed.
        /// </summary>
        private async Task UpdateActionRulesAsync(VapixCamera camera, CancellationToken ct)
        {
            var motionActionRules = await this.GetMotionActionRulesAsync(camera, ct);

            var upgradedActionRules = GetActionRulesWithVmd3ConditionDescriptions(
                motionActionRules,
                camera.IsMultiplePortButNotMultipleView);
            await this.actionRuleService.UpdateActionRulesAsync(camera, upgradedActionRules, ct);
            await this.actionRuleService.UpdateLowActionRulesIfPresentAsync(camera, ct);
        }

        private async Task<IEnumerable<ActionRule>> GetMotionActionRulesAsync(VapixDevice device, CancellationToken ct)
        {
            var actionRules = await this.actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(device, ct);
            // Every recording rule whose name starts with the setting's value is selected, so
            // several motion rules can be rewritten in one pass.
            return
                actionRules.Where(
                    actionRule => actionRule.Name.StartsWith(this.motionActionRuleNameSetting.Value));
        }

        private static IEnumerable<ActionRule> GetActionRulesWithVmd3ConditionDescriptions(
            IEnumerable<ActionRule> motionActionRules,
            bool isMultiplePortButNotMultipleView)
        {
            // Select is deferred, so each rule is rebuilt only when the action rule service
            // enumerates the result.
            return motionActionRules.Select(
                actionRule => GetActionRuleWithVmd3ConditionDescriptions(actionRule, isMultiplePortButNotMultipleView));
        }

        private static ActionRule GetActionRuleWithVmd3ConditionDescriptions(
            ActionRule motionActionRule,
            bool isMultiplePortButNotMultipleView)
        {
            // The conditions are copied into a new list, so the original rule's collection is not
            // modified.
            var eventDescriptions = motionActionRule.ConditionDescriptions.ToList();

            // Only the first VMD 1 and first VMD 2 conditions are removed. When none matches,
            // FirstOrDefault yields the default value, which Remove does not find.
            eventDescriptions.Remove(eventDescriptions.FirstOrDefault(RuleConditionApi.IsVideoMotion));
            eventDescriptions.Remove(eventDescriptions.FirstOrDefault(RuleConditionApi.IsVideoMotionDetection2));

            // Port 0 is used unless the camera is multi-port without multiple views and the rule
            // name ends in a digit.
            var portId = 0;
            if (isMultiplePortButNotMultipleView)
            {
                int parsedPortId;
                // Only the last character is parsed. For example, a name ending in "3" gives port
                // 2, while a name ending in a letter keeps port 0.
                if (int.TryParse(
                    motionActionRule.Name.Last().ToString(CultureInfo.InvariantCulture),
                    out parsedPortId))
                {
                    portId = parsedPortId - 1;
                }
            }

            // The VMD 3 condition goes first, and the remaining conditions keep their order after
            // it.
            eventDescriptions.Insert(0, RuleConditionApi.VideoMotionDetection3Event(portId));

            // A new rule is built that copies every other property unchanged, with only the
            // condition list replaced.
            return new ActionRule(
                motionActionRule.Name,
                motionActionRule.IsEnabled,
                motionActionRule.Action,
                motionActionRule.FailoverAction,
                motionActionRule.ActivationTimeout,
                motionActionRule.StartEventDescription,
                eventDescriptions,
                motionActionRule.ScheduleIds);
        }

        /// <summary>
        /// NotSupported also covers the cases where nothing needs doing, such as a rule that
        /// already uses VMD 3 or a missing motion rule.
        /// </summary>
        private enum UpgradeFromVersion
        {
            NotSupported,
            Vmd1,
            Vmd2
        }
    }
}
