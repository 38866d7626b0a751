/*
 * Converts a weekly recurrence value to and from a recurrence rule string.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    internal interface IRfc5544RecurrenceRuleConverter
    {
        string BuildString(VeventWeeklyRecurrence vevent);

        VeventWeeklyRecurrence Parse(string rfc5545RecurrenceRule);
    }
}
