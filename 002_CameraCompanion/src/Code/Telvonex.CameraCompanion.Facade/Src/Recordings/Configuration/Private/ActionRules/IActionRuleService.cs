/*
 * Manages recording action rules on a device or camera. It lists, updates and disables rules,
 * handles the Low action rule along with multistreaming, reads action template ids, removes rules,
 * and rewrites a rule to use a new stream profile. Most calls are asynchronous and take a
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IActionRuleService
    {
        Task<IReadOnlyList<ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(VapixDevice device,
            CancellationToken ct);

        Task UpdateActionRulesAsync(VapixDevice device,
            IEnumerable<ActionRule> actionRules, CancellationToken ct);

        /// <summary>
        /// Returns a flag for the outcome of disabling the named rules.
        /// </summary>
        Task<bool> DisableActionRulesAsync(VapixDevice device, IEnumerable<string> ruleNamesToDisable,
            CancellationToken ct);

        Task<bool> IsLowActionRulePresentAsync(VapixCamera camera, CancellationToken ct);

        Task UpdateLowActionRuleSwitchAsync(VapixCamera camera, bool isMultistreamingEnabled,
            CancellationToken ct);

        /// <summary>
        /// Synchronous; decides from the camera, its resolutions and whether storage is set.
        /// </summary>
        bool IsMultistreamingSupported(VapixCamera camera, IEnumerable<Resolution> resolutions,
            bool isStorageSet);

        Task UpdateLowActionRulesIfPresentAsync(VapixCamera camera, CancellationToken ct);

        Task<IReadOnlyList<string>> GetActionRuleTemplateIdsAsync(VapixDevice device, CancellationToken ct);

        Task RemoveAllAccActionRulesOnDeviceAsync(VapixDevice device, CancellationToken ct);

        /// <summary>
        /// Synchronous; returns an ActionRule for the given new stream profile name.
        /// </summary>
        ActionRule TryUpdateActionRuleWithStreamProfile(VapixCamera camera,
            ActionRule actionRule, string newStreamProfileName);
    }
}
