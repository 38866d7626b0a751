// Stand-in for the maker's library Telvonex.Vapix: a device's action rules, action templates, events and schedules.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix.ActionRules.Events;
using Telvonex.Vapix.ActionRules.Schedules;

namespace Telvonex.Vapix.ActionRules
{
    public interface IActionRuleClient
    {
        Task<IList<ActionRule>> ListActionRulesAsync(VapixDevice device, CancellationToken ct);

        /// <summary>Adds the rule; the device gives it an id. A <see cref="VapixException"/> when the device refuses it.</summary>
        Task AddActionRuleAsync(VapixDevice device, ActionRule actionRule, CancellationToken ct);

        /// <summary>Removes the rule (a rule listed from the device); a <see cref="VapixException"/> when the device has no such rule.</summary>
        Task RemoveActionRuleAsync(VapixDevice device, ActionRule actionRule, CancellationToken ct);

        /// <summary>The ids of the action templates the device has.</summary>
        Task<IList<string>> GetActionTemplateIdsAsync(VapixDevice device, CancellationToken ct);

        /// <summary>The event topics the device offers.</summary>
        Task<IList<Topic>> GetEventDescriptionsAsync(VapixDevice device, CancellationToken ct);

        Task<IList<Schedule>> ListSchedulesAsync(VapixDevice device, CancellationToken ct);

        /// <summary>Adds the schedule and answers the id the device gave it.</summary>
        Task<string> AddScheduleAsync(VapixDevice device, Schedule schedule, CancellationToken ct);

        Task RemoveScheduleAsync(VapixDevice device, string scheduleId, CancellationToken ct);
    }
}
