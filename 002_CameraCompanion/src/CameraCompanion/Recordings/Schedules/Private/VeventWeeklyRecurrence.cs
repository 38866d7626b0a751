/*
 * A set of weekdays on which an event recurs weekly. Equality compares the days as a set, ignoring
 * order and repeats.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Telvonex.Core.Contracts;

    internal class VeventWeeklyRecurrence : IEquatable<VeventWeeklyRecurrence>
    {
        public VeventWeeklyRecurrence(ReadOnlyCollection<DayOfWeek> days)
        {
            Parameter.RequiresNotNull(days, "days");

            this.Days = new ReadOnlyCollection<DayOfWeek>(days);
        }

        public ReadOnlyCollection<DayOfWeek> Days { get; private set; }

        public bool Equals(VeventWeeklyRecurrence other)
        {
            return other != null
                && this.Days.Distinct().OrderBy(d => d).SequenceEqual(other.Days.Distinct().OrderBy(d => d));
        }
    }
}
