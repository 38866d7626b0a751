// Stand-in for the maker's library Telvonex.Vapix: a schedule a device keeps for its action rules (an RFC 5545 VEVENT).
namespace Telvonex.Vapix.ActionRules.Schedules
{
    public class Schedule
    {
        public Schedule(string id, string name, string scheduleDefinition)
        {
            Id = id;
            Name = name;
            ScheduleDefinition = scheduleDefinition;
        }

        /// <summary>The device's id of the schedule; null or empty for one the device is to name.</summary>
        public string Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>The VEVENT text.</summary>
        public string ScheduleDefinition { get; private set; }
    }
}
