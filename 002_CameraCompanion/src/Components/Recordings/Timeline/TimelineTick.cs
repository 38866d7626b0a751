/*
 * Holds one tick for display: its local time, pixel offset and kind, plus values derived from them
 * for binding. The constructor converts the given time to local time, so callers pass UTC.
 */
using System;
using System.Windows;
using CameraCompanion.Recordings.Timeline.Private;

namespace CameraCompanion.Components.Recordings.Timeline
{
    internal class TimelineTick
    {
        public TimelineTick(DateTime utcTime, double offset, TimelineTickType timelineTickType)
        {
            this.LocalTime = utcTime.ToLocalTime();
            this.Offset = offset;
            this.TimelineTickType = timelineTickType;
        }

        public double Offset { get; private set; }

        public DateTime LocalTime { get; private set; }

        public TimelineTickType TimelineTickType { get; private set; }

        public double Opacity
        {
            get
            {
                // Only labelled past ticks are fully opaque; future and unlabelled ticks are drawn
                // at 0.2.
                if (this.TimelineTickType == TimelineTickType.WithText)
                {
                    return 1.0;
                }

                return 0.2;
            }
        }

        public Visibility TextVisibility
        {
            get
            {
                // Future ticks keep their label even though they are dimmed.
                if (this.TimelineTickType == TimelineTickType.WithText || this.TimelineTickType == TimelineTickType.InFuture)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string TimeString
        {
            get
            {
                // Labels on whole minutes drop the seconds, while 15 second ticks such as 10:00:15
                // keep them.
                if (this.LocalTime.Second == 0)
                {
                    return this.LocalTime.ToShortTimeString();
                }

                return this.LocalTime.ToLongTimeString();
            }
        }
    }
}
