/*
 * Keeps recording action rules on Vapix devices in step with the app's settings, using only the
 * client's calls to list, add and remove rules. Each lookup lists every rule on the device and
 * filters by name: exact equality in some paths, substring containment in others. A change to a
 * rule is made by removing the matching rules and then adding rebuilt ones, because no in-place
 * edit is used. The "low" rule is a copy of a camera's single enabled motion or continuous rule,
 * pointed at the low-resolution stream profile. It is added enabled when the high profile's
 * resolution allows multistreaming, and is otherwise kept or created as a disabled rule.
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
using Telvonex.Vapix.ActionRules.Actions;
using Telvonex.Vapix.ActionRules.Actions.V1;
using Telvonex.Vapix.ActionRules.Actions.V2;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class ActionRuleService : IActionRuleService
    {
        const char EqualSign = '=';

        /// <summary>
        /// Each device change goes through this client as a list, then removals, then additions,
        /// with one call per rule.
        /// </summary>
        readonly IActionRuleClient actionRuleClient;
        /// <summary>
        /// Values of the three recording-name settings and the LED-name setting are matched by
        /// substring against device rule names, so one value can select several rules.
        /// </summary>
        readonly IMotionActionRuleNameSetting motionActionRuleNameSetting;
        readonly IContinuousActionRuleNameSetting continuousActionRuleNameSetting;
        readonly ILowActionRuleNameSetting lowActionRuleNameSetting;
        readonly ILedActionRuleNameSetting ledActionRuleNameSetting;
        readonly IStreamProfileSettingsService streamProfileSettingsService;
        readonly IStreamProfileService streamProfileService;
        readonly ILowActionNameSetting lowActionNameSetting;
        /// <summary>
        /// Reads the stream profile name out of a rule's action; only the low-rule decision uses
        /// it.
        /// </summary>
        readonly IRecordActionRuleParser recordActionRuleParser;
        /// <summary>
        /// Builds the per-camera rule names, which are compared by exact equality, unlike the
        /// setting values.
        /// </summary>
        readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;

        public ActionRuleService(
            IActionRuleClient actionRuleClient,
            IMotionActionRuleNameSetting motionActionRuleNameSetting,
            IContinuousActionRuleNameSetting continuousActionRuleNameSetting,
            ILowActionRuleNameSetting lowActionRuleNameSetting,
            ILedActionRuleNameSetting ledActionRuleNameSetting,
            IStreamProfileSettingsService streamProfileSettingsService,
            IStreamProfileService streamProfileService,
            ILowActionNameSetting lowActionNameSetting,
            IRecordActionRuleParser recordActionRuleParser,
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder)
        {
            this.actionRuleClient = actionRuleClient;
            this.motionActionRuleNameSetting = motionActionRuleNameSetting;
            this.continuousActionRuleNameSetting = continuousActionRuleNameSetting;
            this.lowActionRuleNameSetting = lowActionRuleNameSetting;
            this.ledActionRuleNameSetting = ledActionRuleNameSetting;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.streamProfileService = streamProfileService;
            this.lowActionNameSetting = lowActionNameSetting;
            this.recordActionRuleParser = recordActionRuleParser;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
        }

        /// <summary>
        /// LED rules are left out here but included when all rules are removed. Because matching is
        /// by substring, a rule whose name only contains one of these values is returned too.
        /// </summary>
        public Task<IReadOnlyList<ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            //// Recording rules:
            //// LowStorage rules are not included
            var actionRuleNames = new[]
            {
                continuousActionRuleNameSetting.Value,
                motionActionRuleNameSetting.Value,
                lowActionRuleNameSetting.Value
            };
            
            return GetActionRulesByNameAsync(device, actionRuleNames, ct);
        }

        /// <summary>
        /// Replaces rules by name. Device rules whose names equal a given rule's name are removed,
        /// then every given rule is added, so a rule with no existing counterpart is simply added.
        /// </summary>
        public async Task UpdateActionRulesAsync(VapixDevice device, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(actionRules, nameof(actionRules));
            Parameter.Requires(actionRules.All(ar => ar != null), "All action rules must be non-null");

            // An empty input returns before any device call, so nothing is listed or removed.
            if (!actionRules.Any())
            {
                return;
            }

            Log.Info("Updates action rules on device {0}", device);
            IEnumerable<string> allNames = actionRules.Select(rule => rule.Name);
            var matches = await GetActionRulesByExactNameAsync(device, allNames, ct);

            await RemoveActionRulesAsync(device, matches, ct);
            await AddActionRulesAsync(device, actionRules, ct);
        }

        /// <summary>
        /// Returns false when no device rule has one of the exact names, and true otherwise.
        /// Matching rules are rewritten even when they are already disabled.
        /// </summary>
        public async Task<bool> DisableActionRulesAsync(VapixDevice device, IEnumerable<string> ruleNamesToDisable, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(ruleNamesToDisable, nameof(ruleNamesToDisable));

            var rulesToDisable = await GetActionRulesByExactNameAsync(device, ruleNamesToDisable, ct);
            return await DisableActionRulesAsync(device, rulesToDisable, ct);
        }

        /// <summary>
        /// Counts a low rule as present whether it is enabled or not.
        /// </summary>
        public async Task<bool> IsLowActionRulePresentAsync(VapixCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var actionRules = await RetrieveLowActionRulesAsync(camera, ct);
            return actionRules.Any();
        }

        /// <summary>
        /// Turning the switch on does nothing for a camera that cannot multistream. Turning it off
        /// removes the camera's low rules without checking the camera.
        /// </summary>
        public async Task UpdateLowActionRuleSwitchAsync(VapixCamera camera, bool isMultistreamingEnabled, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            if (isMultistreamingEnabled)
            {
                if (!IsMultiStreamingPossibleForCamera(camera))
                {
                    return;
                }

                await UpdateLowActionRulesAsync(camera, ct);
            }
            else
            {
                var lowRules = await RetrieveLowActionRulesAsync(camera, ct);
                await RemoveActionRulesAsync(camera, lowRules, ct);
            }
        }

        /// <summary>
        /// All three conditions must hold. Storage must be set, at least one resolution must be
        /// high enough, and the camera check must pass. With storage unset the result is false
        /// whatever the resolutions are.
        /// </summary>
        public bool IsMultistreamingSupported(VapixCamera camera, IEnumerable<Resolution> resolutions, bool isStorageSet)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(resolutions, nameof(resolutions));

            if (isStorageSet)
            {
                var isMultistreamingPossibleForResolution = resolutions.Any(resolution => resolution.IsHighEnoughForMultistream);

                if (isMultistreamingPossibleForResolution && IsMultiStreamingPossibleForCamera(camera))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only refreshes low rules that already exist, so a camera without one gets no new low
        /// rule from this call.
        /// </summary>
        public async Task UpdateLowActionRulesIfPresentAsync(VapixCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            if (!IsMultiStreamingPossibleForCamera(camera))
            {
                return;
            }

            if (await IsLowActionRulePresentAsync(camera, ct))
            {
                await UpdateLowActionRulesAsync(camera, ct);
            } 
        }

        /// <summary>
        /// Keeps the rule name, action name and enabled flag, and only swaps the stream profile. It
        /// returns null when the action is not one of the three local-storage recording types.
        /// </summary>
        public ActionRule TryUpdateActionRuleWithStreamProfile(VapixCamera camera, ActionRule actionRule, string newStreamProfileName)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(actionRule, nameof(actionRule));
            Parameter.RequiresNotNullOrWhiteSpace(newStreamProfileName, nameof(newStreamProfileName));

            if (actionRule == null)
            {
                return null;
            }

            return TryUpdateActionRuleWithStreamProfile(
                camera: camera,
                actionRule: actionRule,
                newStreamProfileName: newStreamProfileName,
                newActionRuleName: actionRule.Name,
                newActionName: actionRule.Action.Name,
                isEnabled: actionRule.IsEnabled);
        }

        public async Task<IReadOnlyList<string>> GetActionRuleTemplateIdsAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            Log.Info("Getting action template IDs.");
            return (await actionRuleClient.GetActionTemplateIdsAsync(device, ct)).ToList();
        }

        /// <summary>
        /// Because matching is by substring, any device rule whose name contains one of these four
        /// values is removed.
        /// </summary>
        public async Task RemoveAllAccActionRulesOnDeviceAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            Log.Info("Removing all ACC action rules on {0}", device);

            ////Recording rules:
            ////LowStorage rules are not included
            var accRuleNames = new[]
            {
                continuousActionRuleNameSetting.Value,
                motionActionRuleNameSetting.Value,
                lowActionRuleNameSetting.Value,
                ledActionRuleNameSetting.Value
            };

            var actionRules = await GetActionRulesByNameAsync(device, accRuleNames, ct);
            await RemoveActionRulesAsync(device, actionRules, ct);
        }

        /// <summary>
        /// Rules are removed one at a time in order. An exception from the client stops the loop
        /// and leaves the remaining rules on the device. The sequence is enumerated twice, once to
        /// count and once to remove.
        /// </summary>
        async Task RemoveActionRulesAsync(VapixDevice device, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            Log.Info("Removing {0} action rules on {1}", actionRules.Count(), device);

            foreach (var actionRule in actionRules)
            {
                Log.Info("Removing action rule {0} on {1}", actionRule.Name, device);
                await actionRuleClient.RemoveActionRuleAsync(device, actionRule, ct);
            }
        }

        /// <summary>
        /// A camera that is not a multiple-view device always passes. A multiple-view device passes
        /// only for video source 0; for example, source 2 of such a device fails.
        /// </summary>
        static bool IsMultiStreamingPossibleForCamera(VapixCamera camera)
        {
            return camera.VideoSourceIndex == 0 || !camera.IsMultipleViewDevice;
        }

        /// <summary>
        /// The substring listing is split into this camera's exact-name low rules and its enabled
        /// motion or continuous rules. The enabled rules then decide whether the low rule is cloned
        /// as an enabled rule or kept disabled.
        /// </summary>
        async Task UpdateLowActionRulesAsync(VapixCamera camera, CancellationToken ct)
        {
            var actionRules = await ListAllRecordingActionRulesOnDeviceAsync(camera, ct);

            var lowRules = actionRules.Where(rule => rule.Name.Equals(recordActionRuleNameBuilder.GetLowActionRuleName(camera))).ToList();
            var enabledRules = actionRules.Except(lowRules).Where(rule => IsMotionOrContinuousEnabled(camera, rule)).ToList();

            if (await IsLowRuleNeededAsync(camera, enabledRules, ct))
            {
                await EnableLowActionRulesAsync(camera, enabledRules, lowRules, ct);
            }
            else
            {
                // The full listing is passed, not only the enabled rules, so the disabled clone
                // may be built from a disabled or unrelated rule.
                await CreateDisabledLowActionRulesAsync(camera, actionRules, ct);
            }
        }

        /// <summary>
        /// Builds a new rule instead of editing the given one. A new action of the same recording
        /// type is created with the new name and stream options, and its buffers, storage and
        /// recording flag are copied. All other rule-level fields are carried over unchanged. Each
        /// type check runs, so if more than one matched, the last one would decide the action.
        /// </summary>
        static ActionRule TryUpdateActionRuleWithStreamProfile(VapixCamera camera, ActionRule actionRule, string newStreamProfileName, string newActionRuleName, string newActionName, bool isEnabled)
        {
            if (actionRule == null)
            {
                return null;
            }

            // For example, profile "low" on a multiple-port device with source index 1 gives
            // "streamprofile=low&camera=2".
            string streamOptions = BuildStreamOptions(camera, newStreamProfileName);
            var currentHttpPostAction = actionRule.Action;
            Telvonex.Vapix.ActionRules.Actions.Action newHttpPostAction = null;

            if (currentHttpPostAction is RecordToLocalStorage)
            {
                var recordingAction = (RecordToLocalStorage) currentHttpPostAction;
                newHttpPostAction = new RecordToLocalStorage(
                    name: newActionName,
                    streamOptions: streamOptions,
                    preBuffer: recordingAction.PreBuffer,
                    postBuffer: recordingAction.PostBuffer,
                    recordUntilActivationEnds: recordingAction.IsRunningAsLongAsActive,
                    storageId: recordingAction.StorageId);
            }

            if (currentHttpPostAction is RecordToLocalStorageUnlimited)
            {
                var recordingAction = (RecordToLocalStorageUnlimited) currentHttpPostAction;
                newHttpPostAction = new RecordToLocalStorageUnlimited(
                    name: newActionName,
                    streamOptions: streamOptions,
                    preBuffer: recordingAction.PreBuffer,
                    postBuffer: recordingAction.PostBuffer,
                    storageId: recordingAction.StorageId);
            }

            if (currentHttpPostAction is RecordToLocalStorageFixed)
            {
                var recordingAction = (RecordToLocalStorageFixed) currentHttpPostAction;
                newHttpPostAction = new RecordToLocalStorageFixed(
                    name: newActionName,
                    streamOptions: streamOptions,
                    preBuffer: recordingAction.PreBuffer,
                    postBuffer: recordingAction.PostBuffer,
                    storageId: recordingAction.StorageId);
            }

            // Any other action type yields null, and callers either drop the result or log a
            // warning.
            if (newHttpPostAction == null)
            {
                return null;
            }

            return new ActionRule(
                name: newActionRuleName, 
                isEnabled: isEnabled, 
                action: newHttpPostAction, 
                failoverAction: actionRule.FailoverAction,
                activationTimeout: actionRule.ActivationTimeout,
                startEventDescription: actionRule.StartEventDescription,
                conditionDescriptions: actionRule.ConditionDescriptions,
                scheduleIds: actionRule.ScheduleIds);
        }

        /// <summary>
        /// Uses the exact per-camera low name, so low rules of other cameras are not returned.
        /// </summary>
        Task<IReadOnlyList<ActionRule>> RetrieveLowActionRulesAsync(VapixCamera camera, CancellationToken ct)
        {
            var matchingActionRuleNames = recordActionRuleNameBuilder.GetLowActionRuleName(camera);
            return GetActionRulesByExactNameAsync(camera, new[] { matchingActionRuleNames }, ct);
        }

        /// <summary>
        /// Returns false and touches nothing when the input is empty. The disabled copies are
        /// produced lazily and only read after the removal, so the input must still yield the same
        /// rules then; both callers pass sequences backed by in-memory lists.
        /// </summary>
        private async Task<bool> DisableActionRulesAsync(VapixDevice device, IEnumerable<ActionRule> rulesToDisable, CancellationToken ct)
        {
            if (!rulesToDisable.Any())
            {
                return false;
            }

            var rulesToWrite = rulesToDisable.Select(actionRule =>
                new ActionRule(
                    actionRule.Name,
                    false,
                    actionRule.Action,
                    actionRule.FailoverAction,
                    actionRule.ActivationTimeout,
                    actionRule.StartEventDescription,
                    actionRule.ConditionDescriptions,
                    actionRule.ScheduleIds));

            await RemoveActionRulesAsync(device, rulesToDisable, ct);
            await AddActionRulesAsync(device, rulesToWrite.ToList(), ct);

            return true;
        }

        /// <summary>
        /// Both the enabled flag and an exact match to this camera's continuous or motion rule name
        /// are required.
        /// </summary>
        private bool IsMotionOrContinuousEnabled(VapixCamera device, ActionRule rule)
        {
            return rule.IsEnabled && (rule.Name == recordActionRuleNameBuilder.GetContinuousActionRuleName(device) || 
                                      rule.Name == recordActionRuleNameBuilder.GetMotionActionRuleName(device));
        }

        /// <summary>
        /// A low rule is needed only in one case. There must be at least one enabled rule, all
        /// enabled rules must share a single name, none may already stream a profile containing the
        /// low prefix, and the high profile's resolution must be high enough. For example, with
        /// both the continuous and the motion rule enabled there are two names, so the result is
        /// false.
        /// </summary>
        async Task<bool> IsLowRuleNeededAsync(VapixCamera camera, IEnumerable<ActionRule> enabledRules, CancellationToken ct)
        {
            // The predicate compares each rule's name with the first enabled rule's name.
            var hasMoreThenOneRule = enabledRules.Contains(rule => rule.Name != enabledRules.First().Name);
            var containsLowProfile = enabledRules.Any(rule =>
                recordActionRuleParser.ParseActionRuleStreamProfileName(rule).Contains(streamProfileSettingsService.GetDefaultLowProfileNamePrefix()));

            if (enabledRules.Any() && !hasMoreThenOneRule && !containsLowProfile)
            {
                // A missing high profile yields the unknown resolution, and its own flag then
                // decides.
                var resolutions = await GetPixelCountForHighResolutionAsync(camera, ct);
                return resolutions.IsHighEnoughForMultistream;
            }

            return false;
        }

        /// <summary>
        /// Each enabled rule is cloned under the low rule name and low action name with the default
        /// low profile. Clones with non-recording actions are dropped. Existing low rules are
        /// removed before the clones are added.
        /// </summary>
        async Task EnableLowActionRulesAsync(VapixCamera camera, IEnumerable<ActionRule> enabledRules, IEnumerable<ActionRule> lowRules, CancellationToken ct)
        {
            var clonedRules =
                enabledRules.Select(
                    rule =>
                        TryUpdateActionRuleWithStreamProfile(camera, rule, streamProfileSettingsService.GetDefaultLowProfileName(camera),
                            recordActionRuleNameBuilder.GetLowActionRuleName(camera), lowActionNameSetting.Value, rule.IsEnabled))
                    .Where(lowRule => lowRule != null)
                    .ToList();

            await RemoveActionRulesAsync(camera, lowRules, ct);
            await AddActionRulesAsync(camera, clonedRules, ct);
        }

        /// <summary>
        /// If a low rule exists, only its enabled copies are rewritten as disabled, and nothing
        /// else is created. Otherwise the first listed rule is cloned as a disabled low rule whose
        /// stream profile is the low prefix rather than the full low profile name.
        /// </summary>
        async Task CreateDisabledLowActionRulesAsync(VapixCamera camera, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            IList<ActionRule> actionRulesWithAccLow = actionRules.Where(rule => rule.Name.Equals(recordActionRuleNameBuilder.GetLowActionRuleName(camera))).ToList();

            if (actionRulesWithAccLow.Any())
            {
                await DisableActionRulesAsync(camera, actionRulesWithAccLow.Where(rule => rule.IsEnabled), ct);
                return;
            }

            var lowActionRule = TryUpdateActionRuleWithStreamProfile(
                camera: camera,
                actionRule: actionRules.FirstOrDefault(),
                newStreamProfileName: streamProfileSettingsService.GetDefaultLowProfileNamePrefix(),
                newActionRuleName: recordActionRuleNameBuilder.GetLowActionRuleName(camera),
                newActionName: lowActionNameSetting.Value,
                isEnabled: false);

            // This is reached when the device listed no matching rules, so there was nothing to
            // clone, or when the first rule's action is not a recording type.
            if (lowActionRule == null)
            {
                Log.Warn("Cannot clone action rule");
                return;
            }

            await AddActionRulesAsync(camera, new[] { lowActionRule }, ct);
        }

        /// <summary>
        /// Rules are added one at a time. A failure part way leaves later rules unadded, even
        /// though their older versions may already be removed.
        /// </summary>
        async Task AddActionRulesAsync(VapixDevice device, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            Log.Info("Adding {0} action rules on {1}", actionRules.Count(), device);

            foreach (var actionRule in actionRules)
            {
                Log.Info("Adding action rule {0} enabled={1} on {2}", actionRule.Name, actionRule.IsEnabled, device);
                await actionRuleClient.AddActionRuleAsync(device, actionRule, ct);
            }
        }

        /// <summary>
        /// Uses ordinal equality, so a name differing only in case does not match.
        /// </summary>
        async Task<IReadOnlyList<ActionRule>> GetActionRulesByExactNameAsync(VapixDevice device, IEnumerable<string> actionRuleNames, CancellationToken ct)
        {
            var actionRules = await actionRuleClient.ListActionRulesAsync(device, ct);
            return actionRules.Where(rule => actionRuleNames.Any(actionRuleName => rule.Name.Equals(actionRuleName))).ToList();
        }

        /// <summary>
        /// Uses ordinal substring containment. For example, the value "abc" matches a rule named
        /// "xabcy" but not one named "ABC".
        /// </summary>
        async Task<IReadOnlyList<ActionRule>> GetActionRulesByNameAsync(VapixDevice device, IEnumerable<string> actionRuleNames, CancellationToken ct)
        {
            var actionRules = await actionRuleClient.ListActionRulesAsync(device, ct);
            return actionRules.Where(rule => actionRuleNames.Any(actionRuleName => rule.Name.Contains(actionRuleName))).ToList();
        }

        /// <summary>
        /// Returns the unknown resolution when the camera has no stream profile with the default
        /// high name, rather than failing.
        /// </summary>
        async Task<Resolution> GetPixelCountForHighResolutionAsync(VapixCamera camera, CancellationToken ct)
        {
            var highResolutionStreamProfile =
                await streamProfileService.TryGetStreamProfileAsync(camera, streamProfileSettingsService.GetDefaultHighProfileName(camera), ct);
            return highResolutionStreamProfile == null
                ? Resolution.UnknownResolution
                : highResolutionStreamProfile.VideoResolution;
        }

        /// <summary>
        /// The camera parameter is appended only for multiple-port devices, and it is one-based.
        /// For example, source index 0 gives "camera=1".
        /// </summary>
        private static string BuildStreamOptions(VapixCamera camera, string streamProfileName)
        {
            var options = "streamprofile=" + streamProfileName;

            if (camera.IsMultiplePortDevice)
            {
                options += "&";
                options += "camera=";
                options += camera.VideoSourceIndex + 1;
            }

            return options;
        }
    }
}
