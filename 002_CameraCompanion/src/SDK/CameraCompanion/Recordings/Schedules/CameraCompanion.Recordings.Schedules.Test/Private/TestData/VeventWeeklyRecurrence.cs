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
            return this.Days.ToList().Intersect(other.Days).Count() == this.Days.Count;
        }
    }
}
