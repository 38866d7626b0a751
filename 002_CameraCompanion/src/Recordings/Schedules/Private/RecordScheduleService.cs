/*
 * Moves weekly recording schedules between the app and a device's action-rule schedule list
 * through the action rule client. When listing, it parses each device schedule's recurrence
 * definition back into a WeeklySchedule and drops any entry it cannot represent. When adding, it
 * anchors the schedule's start and end times to 1970-01-01 and builds a definition string with a
 * weekly recurrence. It also collects the schedule ids used by enabled action rules that are not
 * this camera's own record rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.ActionRules.Schedules;
using CameraCompanion.Cameras;
using Telvonex.Vapix;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.Schedules.Private
{
    /// <summary>
    /// Service for handling record schedules from and to the device.
    /// </summary>
    internal class RecordScheduleService : IRecordScheduleService
    {
        private readonly IActionRuleClient actionRuleClient;
        private readonly IRfc5545VeventConverter veventConverter;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;

        public RecordScheduleService(Telvonex.Vapix.ActionRules.IActionRuleClient actionRuleClient, IRfc5545VeventConverter veventConverter, IRecordActionRuleNameBuilder recordActionRuleNameBuilder)
        {
            Parameter.RequiresNotNull(actionRuleClient, nameof(actionRuleClient));
            Parameter.RequiresNotNull(veventConverter, nameof(veventConverter));

            this.actionRuleClient = actionRuleClient;
            this.veventConverter = veventConverter;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
        }

        /// <summary>
        /// Fetches the device's schedules, then filters and converts them with HandleListSchedules.
        /// </summary>
        public async Task<IList<WeeklySchedule>> ListRecordSchedulesAsync(Telvonex.Vapix.VapixDevice device, CancellationToken ct)
        {
            var result = await this.actionRuleClient.ListSchedulesAsync(device, ct);
            return this.HandleListSchedules(result);
        }

        /// <summary>
        /// Returns ids from enabled rules that have at least one schedule and whose name differs
        /// from all three of this camera's record rule names. The same id appears more than once if
        /// several rules use it.
        /// </summary>
        public async Task<IEnumerable<string>> GetOtherVideoSourcesActiveScheduleIdsAsync(VapixCamera camera, CancellationToken ct)
        {
            var actionRules = await actionRuleClient.ListActionRulesAsync(camera, ct);

            // These are the continuous, motion and low rule names built for this camera; rules
            // with these names are left out of the result.
            var excludedActionRuleNames = new[]
            {
                recordActionRuleNameBuilder.GetContinuousActionRuleName(camera),
                recordActionRuleNameBuilder.GetMotionActionRuleName(camera),
                recordActionRuleNameBuilder.GetLowActionRuleName(camera)
            };

            return actionRules.Where(r => r.IsEnabled)
                              .Where(r => r.ScheduleIds.Any())
                              .Where(r => excludedActionRuleNames.All(n => n != r.Name))
                              .SelectMany(r => r.ScheduleIds);
        }

        public async Task<string> AddRecordScheduleAsync(Telvonex.Vapix.VapixDevice device, WeeklySchedule schedule)
        {
            // Time-of-day values are added to the epoch date, so 08:00–17:00 becomes 1970-01-01
            // 08:00 to 1970-01-01 17:00, with a weekly recurrence on the chosen days.
            var vevent = new Vevent(UnixEpoch.Add(schedule.StartTime), UnixEpoch.Add(schedule.EndTime), new VeventWeeklyRecurrence(schedule.Days));
            var ruleSchedule = new Telvonex.Vapix.ActionRules.Schedules.Schedule(schedule.Id, schedule.Name, this.veventConverter.BuildString(vevent));
            // Passes CancellationToken.None, so this call cannot be cancelled; it returns the id
            // that the client's AddScheduleAsync call produces.
            return await this.actionRuleClient.AddScheduleAsync(device, ruleSchedule, CancellationToken.None);
        }

        public async Task RemoveRecordScheduleAsync(Telvonex.Vapix.VapixDevice device, string scheduleId)
        {
            // Also passes CancellationToken.None.
            await this.actionRuleClient.RemoveScheduleAsync(device, scheduleId, CancellationToken.None);
        }

        /// <summary>
        /// Builds a new list and leaves out unusable entries instead of failing the whole list.
        /// </summary>
        private IList<WeeklySchedule> HandleListSchedules(IEnumerable<Telvonex.Vapix.ActionRules.Schedules.Schedule> result)
        {
            IList<WeeklySchedule> schedules = new List<WeeklySchedule>();
            foreach (Telvonex.Vapix.ActionRules.Schedules.Schedule ruleSchedule in result)
            {
                if (string.IsNullOrWhiteSpace(ruleSchedule.Name) || string.IsNullOrWhiteSpace(ruleSchedule.ScheduleDefinition))
                {
                    Log.Warn("Hiding schedule with no name or definition");
                    continue;
                }

                // TryParse can return null; that schedule is then skipped without logging a
                // warning.
                Vevent vevent = this.veventConverter.TryParse(ruleSchedule.ScheduleDefinition);
                if (vevent != null)
                {
                    var startTime = vevent.StartTime.TimeOfDay;
                    // The end is the start plus the event's duration, not the end's time of day.
                    // Example: 22:00 to 02:00 the next day gives 22h to 26h, which fails the
                    // one-day limit, so the schedule is dropped.
                    var endTime = startTime + vevent.EndTime.Subtract(vevent.StartTime);
                    // A schedule must recur on at least one weekday and pass the time checks, or
                    // it is left out.
                    if (vevent.Recurrence.Days.Any() && IsStartAndEndTimeValid(startTime, endTime))
                    {
                        var schedule = new WeeklySchedule(ruleSchedule.Name, startTime, endTime, vevent.Recurrence.Days, ruleSchedule.Id);
                        schedules.Add(schedule);
                    }
                }
            }

            return schedules;
        }

        private static bool IsStartAndEndTimeValid(TimeSpan startTime, TimeSpan endTime)
        {
            // An end of exactly 24:00 passes, since the upper bound is inclusive.
            return endTime > startTime &&           // Must end after the start.
                   startTime >= TimeSpan.FromDays(0) &&       // Must not start before 00:00.
                   endTime <= TimeSpan.FromDays(1);            // Must not end after midnight.
        }

        /// <summary>
        /// DateTime with unspecified Kind; it supplies the date part for AddRecordScheduleAsync.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 01, 01);
    }
}
