/*
 * Maps each DayOfWeek value to its localized short name from the resources; any value outside the
 * seven defined days is treated as an error.
 */
using System;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class DayOfWeekNameBuilder : IDayOfWeekNameBuilder
    {
        public string MakeWeekdayAbbreviation(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Friday:
                    return Resources.Weekday_FridayAbbreviation;
                case DayOfWeek.Monday:
                    return Resources.Weekday_MondayAbbreviation;
                case DayOfWeek.Saturday:
                    return Resources.Weekday_SaturdayAbbreviation;
                case DayOfWeek.Sunday:
                    return Resources.Weekday_SundayAbbreviation;
                case DayOfWeek.Thursday:
                    return Resources.Weekday_ThursdayAbbreviation;
                case DayOfWeek.Tuesday:
                    return Resources.Weekday_TuesdayAbbreviation;
                case DayOfWeek.Wednesday:
                    return Resources.Weekday_WednesdayAbbreviation;
                // An integer cast to DayOfWeek outside 0 to 6, such as 7, ends up here and throws.
                default:
                    throw new InvalidOperationException("Unknown day");
            }
        }
    }
}
