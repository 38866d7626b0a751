/*
 * Represents a half-open time range from Start up to but excluding End, compared by value. The
 * parameterless constructor covers the whole DateTime range.
 */
namespace CameraCompanion.Recordings.Timeline {
    using System;
    using System.Globalization;
    using Telvonex.Core.Contracts;

    public class DateTimeInterval {
        public DateTimeInterval() : this(DateTime.MinValue, DateTime.MaxValue) {}

        public DateTimeInterval(DateTime start, DateTime end) {
            // Requires Start to be strictly before End, so zero-length or reversed ranges are
            // rejected and Duration is always positive.
            Parameter.Requires(start < end, "The start time must occur before the end time.");

            this.Start = start;
            this.End = end;
        }

        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
        public TimeSpan Duration { get { return this.End - this.Start; } }

        public static bool operator ==(DateTimeInterval interval1, DateTimeInterval interval2) {
            if (ReferenceEquals(interval1, interval2)) {
                return true;
            }
            // Uses object.Equals rather than == null because == null would call this operator
            // again and recurse without end.
            if (Equals(interval1, null) || Equals(interval2, null)) {
                return false;
            }
            // DateTime equality compares ticks only, so intervals with the same ticks but
            // different Kind values are equal even though ToString shows the Kinds differ.
            return interval1.End == interval2.End && interval1.Start == interval2.Start;
        }

        public static bool operator !=(DateTimeInterval interval1, DateTimeInterval interval2) {
            return !(interval1 == interval2);
        }

        public bool Contains(DateTime dateTime) {
            // End is excluded: 10:00 to 11:00 contains 10:00 but not 11:00.
            return this.Start <= dateTime && dateTime < this.End;
        }

        public override bool Equals(object obj) {
            // A non-interval argument becomes null through the as cast and so compares unequal.
            return this == obj as DateTimeInterval;
        }

        public override int GetHashCode() {
            return this.Start.GetHashCode() ^ this.End.GetHashCode();
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "Start: {0:yyyy-MM-dd HH:mm:ss} ({1}), End: {2:yyyy-MM-dd HH:mm:ss} ({3})", this.Start, this.Start.Kind, this.End, this.End.Kind);
        }
    }
}
