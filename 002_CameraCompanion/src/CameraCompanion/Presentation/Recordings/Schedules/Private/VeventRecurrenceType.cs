/*
 * Recurrence frequencies; Unknown comes first, so it is the zero default.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    internal enum VeventRecurrenceType
    {
        Unknown,
        Yearly,
        Monthly,
        Weekly,
        Daily,
        Hourly,
        Minutely,
        Secondly
    }
}
