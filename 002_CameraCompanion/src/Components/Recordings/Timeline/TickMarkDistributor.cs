/*
 * Lays out tick marks for a timeline of a given pixel width between two times. GetTicks picks a
 * tick spacing from a fixed ladder so that ticks are at least 100 pixels apart. It aligns the
 * first tick to a multiple of that spacing counted from local midnight, then walks forward to the
 * end time and places each tick linearly with DateTimeToPoint. A tick gets a label only when it is
 * more than 50 pixels from the previous labelled tick and from the right edge. Labelled ticks at
 * or after the search time are marked as being in the future.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Recordings.Timeline.Private;

namespace CameraCompanion.Components.Recordings.Timeline
{
    internal static class TickMarkDistributor
    {
        private const double TextSpacingValue = 50;
        private const int PixelsPerTick = 100;

        public static IList<TimelineTick> GetTicks(
            double timelineWidth,
            DateTime startTime,
            DateTime endTime,
            DateTime searchTime)
        {
            var ticks = new List<TimelineTick>();
            var interval = endTime - startTime;
            // A non-positive range or a width under 100 pixels yields an empty list, which also
            // keeps maxNumberOfTicks from being zero in the division below.
            if (interval <= TimeSpan.Zero || timelineWidth < PixelsPerTick)
            {
                return ticks;
            }

            var maxNumberOfTicks = (int)(timelineWidth / PixelsPerTick);
            // Example: 1000 pixels over 2 hours allows 10 ticks, so 12 minutes per tick, which
            // GetClosestInterval raises to 15 minutes.
            var timeSpan = GetClosestInterval(TimeSpan.FromSeconds(interval.TotalSeconds / maxNumberOfTicks));
            var dateTime = RoundUp(startTime, timeSpan);
            var offsetLastTextTick = 0.0;
            var offsetEdge = timelineWidth;
            while (dateTime <= endTime)
            {
                var offset = DateTimeToPoint(dateTime, timelineWidth, startTime, endTime);
                // offsetLastTextTick starts at 0, so the first label also has to be more than 50
                // pixels from the left edge.
                if (offset - offsetLastTextTick > TextSpacingValue && offsetEdge - offset > TextSpacingValue)
                {
                    offsetLastTextTick = offset;
                    ticks.Add(dateTime < searchTime ? new TimelineTick(dateTime, offset, TimelineTickType.WithText) : new TimelineTick(dateTime, offset, TimelineTickType.InFuture));
                }
                else
                {
                    ticks.Add(new TimelineTick(dateTime, offset, TimelineTickType.WithoutText));
                }

                dateTime = dateTime.Add(timeSpan);
            }

            return ticks;
        }

        private static TimeSpan GetClosestInterval(TimeSpan interval)
        {
            var precalculatedIntervals = new[] { TimeSpan.FromSeconds(15), TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(15), TimeSpan.FromHours(1), TimeSpan.FromHours(3) };
            foreach (var precalculatedInterval in precalculatedIntervals)
            {
                // Returns the first preset strictly larger than the request, so a request of
                // exactly 1 minute gives 5 minutes; any request of 3 hours or more gets 3 hours.
                if (interval < precalculatedInterval)
                {
                    return precalculatedInterval;
                }
            }

            return precalculatedIntervals.Last();
        }

        private static DateTime RoundUp(DateTime time, TimeSpan interval)
        {
            var localTimeDateAtMidnight = time.ToLocalTime().Date;
            var utcTimeAtUtcMidnight = localTimeDateAtMidnight.ToUniversalTime();
            // Subtraction ignores DateTimeKind, so with a UTC input this measures from local
            // midnight expressed in UTC. Example at UTC+2: 09:07 UTC with 15 minutes is 667
            // minutes after 22:00 UTC, which rounds up to 45 steps and returns 09:15 UTC, that is
            // 11:15 local.
            var timeDifferenceFromMidnight = time - utcTimeAtUtcMidnight;
            var intervalIncrements = (int)Math.Ceiling(((double)timeDifferenceFromMidnight.Ticks) / interval.Ticks);
            return utcTimeAtUtcMidnight.AddTicks(interval.Ticks * intervalIncrements);
        }

        private static double DateTimeToPoint(
            DateTime dateTimeToConvert,
            double controlWidth,
            DateTime startTime,
            DateTime endTime)
        {
            var pixelPerSecond = controlWidth / (endTime - startTime).TotalSeconds;
            // A zero-length range would give infinite pixels per second; it is mapped to 0, so
            // every time lands at offset 0.
            pixelPerSecond = double.IsInfinity(pixelPerSecond) ? 0 : pixelPerSecond;
            var timeDifference = dateTimeToConvert - startTime;
            return timeDifference.TotalSeconds * pixelPerSecond;
        }
    }
}
