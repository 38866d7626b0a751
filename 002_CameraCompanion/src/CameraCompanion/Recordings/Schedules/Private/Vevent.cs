/*
 * Holds one parsed or to-be-written event: a start time, an end time and a weekly recurrence. The
 * recurrence must not be null, and the values cannot change after construction.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;

    using Telvonex.Core.Contracts;

    internal class Vevent
    {
        public Vevent(DateTime startTime, DateTime endTime, VeventWeeklyRecurrence recurrence)
        {
            Parameter.RequiresNotNull(recurrence, "recurrence");

            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Recurrence = recurrence;
        }

        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }

        public VeventWeeklyRecurrence Recurrence { get; private set; }
    }
}
