/*
 * Describes a weekly recording window as a start and end offset within a day and the days of the
 * week it applies to, with the offsets checked when it is constructed.
 */
using System;
using System.Collections.ObjectModel;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.Schedules {
    public class WeeklySchedule {
        public WeeklySchedule(string name, TimeSpan startTime, TimeSpan endTime, ReadOnlyCollection<DayOfWeek> days, string id = null) {
            Parameter.RequiresNotNullOrWhiteSpace(name);
            // Both bounds must fall within one day and the start must be strictly earlier, so a
            // window cannot cross midnight: 22:00 to 02:00 is rejected, while 00:00 to 1.00:00 is
            // allowed.
            Parameter.Requires(startTime < endTime, "endTime must be larger than startTime");
            Parameter.Requires(startTime >= TimeSpan.FromDays(0), "startTime mustn't be negative");
            Parameter.Requires(endTime <= TimeSpan.FromDays(1), "endTime mustn't be larger than 1 day");

            Name = name;
            Id = id;
            StartTime = startTime;
            EndTime = endTime;
            // Days is stored without checks and may be null or empty, and the id may be null.
            Days = days;
        }

        public string Name { get; private set; }
        public string Id { get; private set; }

        public TimeSpan StartTime { get; private set; }

        public TimeSpan EndTime { get; private set; }

        public ReadOnlyCollection<DayOfWeek> Days { get; private set; }
    }
}
