/*
 * Builds a POSIX TZ-style string for a time zone from a fixed zone abbreviation, the negated base
 * UTC offset and, when an adjustment rule covers the given time, the negated daylight offset plus
 * that rule's start and end transitions. POSIX counts offsets west of UTC as positive, hence the
 * negations. HasCorrectId checks only the leading abbreviation, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telvonex.Core.Contracts;

namespace Common.System
{
    /// <summary>
    /// Provides a implementation of the <see cref="IPosixTimeConverter"/>.
    /// </summary>
    internal class PosixTimeConverter : IPosixTimeConverter
    {
        private const string Id = "ACC";

        /// <summary>
        /// Creates a posix time string.
        /// </summary>
        /// <param name="timeZoneInfo">The timezone settings.</param>
        /// <param name="time">The time.</param>
        /// <returns>The posix time string.</returns>
        public string CreatePosixString(TimeZoneInfo timeZoneInfo, DateTime time)
        {
            Parameter.RequiresNotNull(timeZoneInfo, "timeZoneInfo");

            // Example: base offset +01:00 and a one-hour DaylightDelta give
            // "ACC-01:00:00ACC-02:00:00", and a rule starting on the last Sunday of March at 02:00
            // adds ",M3.5.0/02:00:00," followed by the end transition.
            return Id + (-timeZoneInfo.BaseUtcOffset) + Id + GetDstOffset(timeZoneInfo, time) + ConvertToPosixDstString(timeZoneInfo, time);
        }

        /// <summary>
        /// Determines whether a POSIX time string has the correct id.
        /// </summary>
        /// <param name="posixValue">The time string.</param>
        /// <returns>A value indicating whether the POSIX time string has the correct id.</returns>
        public bool HasCorrectId(string posixValue)
        {
            Parameter.RequiresNotNull(posixValue, "posixValue");

            return posixValue.StartsWith(Id, StringComparison.OrdinalIgnoreCase);
        }

        private static IList<TimeZoneInfo.AdjustmentRule> GetActiveDstRules(TimeZoneInfo timeZoneInfo, DateTime dateTime)
        {
            // Rule bounds are compared exclusively, so a time exactly on DateStart or DateEnd
            // matches no rule; with no match, both DST parts are empty strings.
            return timeZoneInfo.GetAdjustmentRules().Where(rule => dateTime > rule.DateStart && dateTime < rule.DateEnd).ToList();
        }

        private static string GetDstOffset(TimeZoneInfo timeZoneInfo, DateTime time)
        {
            var activeTimeZoneAdjustmentRules = GetActiveDstRules(timeZoneInfo, time);
            if (activeTimeZoneAdjustmentRules.Any())
            {
                var rule = activeTimeZoneAdjustmentRules.First();
                // Only the first matching rule is used, both here and for the transitions.
                return (-(timeZoneInfo.BaseUtcOffset + rule.DaylightDelta)).ToString();
            }

            return string.Empty;
        }

        private static string ConvertToPosixDstString(TimeZoneInfo settings, DateTime time)
        {
            var posixString = string.Empty;

            var activeTimeZoneAdjustmentRules = GetActiveDstRules(settings, time);
            if (activeTimeZoneAdjustmentRules.Any())
            {
                var rule = activeTimeZoneAdjustmentRules.First();

                posixString = ",";
                posixString += ConvertToTzFormat(rule.DaylightTransitionStart, time);
                posixString += ",";
                posixString += ConvertToTzFormat(rule.DaylightTransitionEnd, time);
            }

            return posixString;
        }

        private static string ConvertToTzFormat(TimeZoneInfo.TransitionTime transition, DateTime time)
        {
            if (transition.IsFixedDateRule)
            {
                // Fixed-date rules become a zero-based day of year in the given time's year; 1
                // March in a non-leap year gives 59/02:00:00 for a 02:00 transition.
                return string.Format(CultureInfo.InvariantCulture, "{0}/{1}", (new DateTime(time.Year, transition.Month, transition.Day).DayOfYear) - 1, transition.TimeOfDay.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
            }

            // Floating rules use the Mm.w.d form, with DayOfWeek's numbering (Sunday = 0) written
            // as is.
            return string.Format(CultureInfo.InvariantCulture, "M{0}.{1}.{2}/{3}", transition.Month, transition.Week, (int)transition.DayOfWeek, transition.TimeOfDay.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
