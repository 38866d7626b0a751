using System;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Properties;
using Telvonex.Web;

namespace CameraCompanion.Components.Configuration.Cameras
{
    using System.Globalization;

    /// <summary>
    /// The oldest recording helper.
    /// </summary>
    public class OldestRecordingHelper : IOldestRecordingHelper
    {
        /// <summary>
        /// The time source.
        /// </summary>
        private readonly ITimeSource timeSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="OldestRecordingHelper"/> class.
        /// </summary>
        /// <param name="timeSource">The time source.</param>
        public OldestRecordingHelper(ITimeSource timeSource)
        {
            this.timeSource = timeSource;
        }

        /// <summary>
        /// Gets the oldest recording string.
        /// </summary>
        /// <param name="oldestRecording">The oldest recording time.</param>
        /// <returns>The oldest recording string.</returns>
        public string GetOldestRecordingString(DateTime? oldestRecording)
        {
            // The difference below compares against UTC, so a local-time value shifts the age by
            // the UTC offset. A missing value gives the same no-answer text as a future or
            // sub-second one.
            if (!oldestRecording.HasValue)
            {
                return Resources.OldestRecordingHelper_NoAnswer;
            }

            // Time diff between now and oldest recording
            TimeSpan difference = timeSource.GetUtcTime() - oldestRecording.Value;

            // A recording timestamp later than the time source gives no answer rather than a
            // negative age.
            if (difference < TimeSpan.Zero)
            {
                Log.Warn(
                    "Oldest recording is newer then now, now: {0}, oldest: {1}",
                    DateTime.UtcNow,
                    oldestRecording.Value);

                return Resources.OldestRecordingHelper_NoAnswer;
            }

            // Each unit is rounded before it is compared. So 1.5 days rounds to 2 and shows as
            // days, while 1.4 days falls through and shows as 34 hours.
            var days = Math.Round(difference.TotalDays);
            if (days >= 2)
            {
                return string.Format(CultureInfo.CurrentUICulture, Resources.OldestRecordingHelper_Days, days);
            }

            var hours = Math.Round(difference.TotalHours);
            if (hours >= 2)
            {
                return string.Format(CultureInfo.CurrentUICulture, Resources.OldestRecordingHelper_Hours, hours);
            }

            var minutes = Math.Round(difference.TotalMinutes);
            if (minutes >= 2)
            {
                return string.Format(CultureInfo.CurrentUICulture, Resources.OldestRecordingHelper_Minutes, minutes);
            }

            // seconds is needed to avoid returning no answer for recordings within 60 seconds
            var seconds = Math.Round(difference.TotalSeconds);
            // After rounding, "> 1" equals ">= 2" as in the larger units. A difference that rounds
            // to 1 second or less gives no answer.
            if (seconds > 1)
            {
                return string.Format(CultureInfo.CurrentUICulture, Resources.OldestRecordingHelper_Seconds, seconds);
            }

            return Resources.OldestRecordingHelper_NoAnswer;
        }
    }
}
