/*
 * Produces a short text name for a given DayOfWeek.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;

    internal interface IDayOfWeekNameBuilder
    {
        string MakeWeekdayAbbreviation(DayOfWeek day);
    }
}
