/*
 * Formats how long ago the oldest recording was, measured against the injected UTC time source, as
 * localized text in the largest unit (days, hours, minutes, seconds) whose rounded count is at
 * least two. A missing time, a future time or an age under two seconds gives the no-answer text.
 */
using System;
using System.Globalization;

using Telvonex.Core;
using Telvonex.Core.Logging;
using CameraCompanion.Components.Configuration.Cameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
	internal class OldestRecordingHelper : IOldestRecordingHelper
	{
		private readonly ITimeSource timeSource;

		public OldestRecordingHelper(ITimeSource timeSource)
		{
			this.timeSource = timeSource;
		}

		public string GetOldestRecordingString(DateTime? oldestRecording)
		{
			if (!oldestRecording.HasValue)
			{
				return Properties.Resources.OldestRecordingHelper_NoAnswer;
			}

			var currentTime = timeSource.GetUtcTime();
			var difference = currentTime - oldestRecording.Value;

			if (difference < TimeSpan.Zero)
			{
				Log.Warn("Oldest recording is newer then now, now: {0}, oldest: {1}", DateTime.UtcNow, oldestRecording.Value);
				return Properties.Resources.OldestRecordingHelper_NoAnswer;
			}

			// Rounding comes before the check, so 1.5 days rounds to 2 and shows days, while 1.4
			// days (33.6 hours) falls through and shows 34 hours.
			double days = Math.Round(difference.TotalDays);
			if (days >= 2)
			{
				return string.Format(CultureInfo.CurrentCulture, Properties.Resources.OldestRecordingHelper_Days, days);
			}

			double hours = Math.Round(difference.TotalHours);
			if (hours >= 2)
			{
				return string.Format(CultureInfo.CurrentCulture, Properties.Resources.OldestRecordingHelper_Hours, hours);
			}

			double minutes = Math.Round(difference.TotalMinutes);
			if (minutes >= 2)
			{
				return string.Format(CultureInfo.CurrentCulture, Properties.Resources.OldestRecordingHelper_Minutes, minutes);
			}

			double seconds = Math.Round(difference.TotalSeconds);
			// Rounded values are whole numbers, so this equals seconds >= 2; 1.4 seconds rounds to
			// 1 and returns the no-answer text.
			if (seconds > 1)
			{
				return string.Format(CultureInfo.CurrentCulture, Properties.Resources.OldestRecordingHelper_Seconds, seconds);
			}

			return Properties.Resources.OldestRecordingHelper_NoAnswer;
		}
	}
}
