/*
 * Converts between a weekly recurrence and the text of an RRULE value. BuildString writes
 * FREQ=WEEKLY and, when there are days, a BYDAY list. Parse reads FREQ, then looks for the
 * recurrence type, BYDAY and INTERVAL in the text that follows FREQ, using the shared expressions
 * in Rfc5544Regex. It accepts only a weekly rule with interval 1. Every rejection raises
 * Rfc5545ParseException.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    internal class Rfc5544RecurrenceRuleConverter : IRfc5544RecurrenceRuleConverter
    {
        /// <summary>
        /// Days are written in their stored order, and duplicates are kept. Monday and Wednesday
        /// give FREQ=WEEKLY;BYDAY=MO,WE, and no days give FREQ=WEEKLY; either output parses back to
        /// the same days.
        /// </summary>
        public string BuildString(VeventWeeklyRecurrence vevent)
        {
            var buf = new StringBuilder();
            buf.Append("FREQ=");
            buf.Append("WEEKLY");

            // With no days, BYDAY is left out; Parse then finds no BYDAY and returns an empty day
            // list.
            if (vevent.Days.Any())
            {
                buf.Append(";");
                buf.Append(BuildWeekdaysString(vevent.Days));
            }

            return buf.ToString();
        }

        /// <summary>
        /// Every later step searches only the FREQ capture, not the whole input. Parameters written
        /// before FREQ are therefore never seen.
        /// </summary>
        public VeventWeeklyRecurrence Parse(string rfc5545RecurrenceRule)
        {
            // The FREQ capture runs from the first case-insensitive "freq=" to the end of the
            // input or the first '$'. For FREQ=WEEKLY;BYDAY=MO,TU it holds WEEKLY;BYDAY=MO,TU.
            var freqMatch = Rfc5544Regex.GetFrequencyExpression.Match(rfc5545RecurrenceRule);

            if (!freqMatch.Success || string.IsNullOrWhiteSpace(freqMatch.Result(Rfc5544Regex.FrequencyMatchPattern)))
            {
                throw new Rfc5545ParseException(string.Format(
                    CultureInfo.InvariantCulture,
                    "The FREQ parameter in {0} is not found or not set, this parameter is required.",
                    rfc5545RecurrenceRule));
            }

            var freqValue = freqMatch.Result(Rfc5544Regex.FrequencyMatchPattern);

            // The type comes from the first recurrence keyword found anywhere in the capture, so
            // the rest of the capture is scanned as well.
            VeventRecurrenceType recurrenceType = ParseRecurrenceType(freqValue);

            ////Currently we don't support other type than WEEKLY so we don't try to obtain other params.
            var byday = new List<DayOfWeek>();
            // The type is checked before the interval, so FREQ=DAILY;INTERVAL=2 is reported as an
            // unsupported type, not as an unsupported interval.
            if (recurrenceType == VeventRecurrenceType.Weekly)
            {
                byday = ParseByday(freqValue);
            }
            else
            {
                throw new Rfc5545ParseException(
                    string.Format(CultureInfo.InvariantCulture, "This implementation do not support other recurrence type than WEEKLY. {0}.", rfc5545RecurrenceRule));
            }

            int interval = ParseInterval(freqValue);
            // ParseInterval has already rejected values below 1 and returns 1 when INTERVAL is
            // absent, so this only turns away values of 2 or more.
            if (interval != 1)
            {                
                throw new Rfc5545ParseException(
                    string.Format(CultureInfo.InvariantCulture, "This implementation do not support other interval than 1. {0}.", rfc5545RecurrenceRule));
            }

            // The day list is wrapped read-only here, and the recurrence constructor wraps it once
            // more.
            return new VeventWeeklyRecurrence(byday.AsReadOnly());
        }

        /// <summary>
        /// Joins the two-letter codes with commas and adds no trailing comma: Tuesday, Friday gives
        /// BYDAY=TU,FR.
        /// </summary>
        private static string BuildWeekdaysString(ReadOnlyCollection<DayOfWeek> weekdays)
        {
            var buf = new StringBuilder();
            buf.Append("BYDAY=");

            for (int i = 0; i < weekdays.Count; i++)
            {
                buf.Append(BuildWeekdayString(weekdays[i]));
                if (i < weekdays.Count - 1)
                {
                    buf.Append(",");
                }
            }

            return buf.ToString();
        }

        /// <summary>
        /// Each of the seven enum members maps to its two-letter code.
        /// </summary>
        private static string BuildWeekdayString(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return "MO";

                case DayOfWeek.Tuesday:
                    return "TU";

                case DayOfWeek.Wednesday:
                    return "WE";

                case DayOfWeek.Thursday:
                    return "TH";

                case DayOfWeek.Friday:
                    return "FR";

                case DayOfWeek.Saturday:
                    return "SA";

                case DayOfWeek.Sunday:
                    return "SU";

                // Only an integer cast to DayOfWeek outside 0 to 6 reaches this branch.
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unknown weekday {0}", dayOfWeek));
            }
        }

        /// <summary>
        /// Returns 1 when INTERVAL is absent or its capture is empty. For WEEKLY;INTERVAL=2 it
        /// returns 2, which Parse then rejects.
        /// </summary>
        private static int ParseInterval(string freqValue)
        {
            int interval = 1;
            var intervalMatch = Rfc5544Regex.GetIntervalExpression.Match(freqValue);
            if (intervalMatch.Success)
            {
                var intervalValue = intervalMatch.Result(Rfc5544Regex.IntervalMatchPattern);
                if (!string.IsNullOrEmpty(intervalValue))
                {
                    try
                    {
                        // Text such as "x" raises FormatException, which is wrapped with the FREQ
                        // capture in the message.
                        interval = int.Parse(intervalValue, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException exception)
                    {
                        throw new Rfc5545ParseException(
                            string.Format(CultureInfo.InvariantCulture, "Unable to parse the INTERVAL parameter in RRULE:FREQ={0}.", freqValue), exception);
                    }

                    // Zero and negative values, such as INTERVAL=0, stop here.
                    if (interval < 1)
                    {
                        throw new Rfc5545ParseException(string.Format(CultureInfo.InvariantCulture, "The value of interval must me larger than 1, RRULE:FREQ={0}.", freqValue));
                    }
                }
            }

            return interval;
        }

        /// <summary>
        /// Returns an empty list when BYDAY is absent. The value stops at ';', '|' or '$', so
        /// BYDAY=MO,TU;INTERVAL=1 yields Monday and Tuesday.
        /// </summary>
        private static List<DayOfWeek> ParseByday(string freqValue)
        {
            var byday = new List<DayOfWeek>();
            var bydayMatch = Rfc5544Regex.GetBydayExpression.Match(freqValue);
            if (bydayMatch.Success)
            {
                var bydayValue = bydayMatch.Result(Rfc5544Regex.BydayMatchPattern);

                // A capture of only whitespace, as in "BYDAY= ", is an error, not an empty list.
                if (!string.IsNullOrWhiteSpace(bydayValue))
                {
                    var weekdays = ParseCommaDelimitedList(bydayValue);

                    // Days are added in their written order and duplicates are kept;
                    // VeventWeeklyRecurrence.Equals ignores both.
                    foreach (var weekday in weekdays)
                    {
                        byday.Add(ParseDayOfWeek(weekday));
                    }
                }
                else
                {
                    throw new Rfc5545ParseException(string.Format(CultureInfo.InvariantCulture, "Unable to parse the BYDAY parameter in RRULE:FREQ={0}.", freqValue));
                }
            }

            return byday;
        }

        /// <summary>
        /// Matching is exact apart from case. "mo" gives Monday, but " TU" with a leading space or
        /// a prefixed form such as "1MO" raises an exception.
        /// </summary>
        private static DayOfWeek ParseDayOfWeek(string weekday)
        {
            if (weekday.Equals("SU", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Sunday;
            }
            else if (weekday.Equals("MO", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Monday;
            }
            else if (weekday.Equals("TU", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Tuesday;
            }
            else if (weekday.Equals("WE", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Wednesday;
            }
            else if (weekday.Equals("TH", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Thursday;
            }
            else if (weekday.Equals("FR", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Friday;
            }
            else if (weekday.Equals("SA", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Saturday;
            }

            throw new Rfc5545ParseException(string.Format(CultureInfo.InvariantCulture, "Unexpected weekday: {0}", weekday));
        }

        /// <summary>
        /// Each run of characters other than ',', '|' and '$' becomes one item. Since a run needs
        /// at least one character, "MO,,TU" gives MO and TU, with no empty item.
        /// </summary>
        private static IList<string> ParseCommaDelimitedList(string paramList)
        {
            IList<string> returnValue = new List<string>();

            var matches = Rfc5544Regex.GetCommaDelimitedParameterExpression.Match(paramList);
            while (matches.Success)
            {
                var commaparam = matches.Result(Rfc5544Regex.CommaDelimitedParamMatchPattern);
                returnValue.Add(commaparam);
                matches = matches.NextMatch();
            }

            return returnValue;
        }

        /// <summary>
        /// The expression is unanchored, so the leftmost keyword anywhere in the text wins.
        /// "weekly;byday=mo" gives Weekly.
        /// </summary>
        private static VeventRecurrenceType ParseRecurrenceType(string freqValue)
        {
            var recurrenceTypeMatch = Rfc5544Regex.GetRecurrenceTypeExpression.Match(freqValue);
            if (recurrenceTypeMatch.Success)
            {
                var matchValue = recurrenceTypeMatch.Result(Rfc5544Regex.RecurrenceTypeMatchPattern);

                if (matchValue.Equals("YEARLY", StringComparison.OrdinalIgnoreCase))
                {
                    return VeventRecurrenceType.Yearly;
                }
                else if (matchValue.Equals("MONTHLY", StringComparison.OrdinalIgnoreCase))
                {
                    return VeventRecurrenceType.Monthly;
                }
                else if (matchValue.Equals("WEEKLY", StringComparison.OrdinalIgnoreCase))
                {
                    return VeventRecurrenceType.Weekly;
                }
                else if (matchValue.Equals("DAILY", StringComparison.OrdinalIgnoreCase))
                {
                    return VeventRecurrenceType.Daily;
                }
                else if (matchValue.Equals("HOURLY", StringComparison.OrdinalIgnoreCase))
                {
                    return VeventRecurrenceType.Hourly;
                }
                else if (matchValue.Equals("MINUTELY", StringComparison.OrdinalIgnoreCase))
                {
                    return VeventRecurrenceType.Minutely;
                }
                else if (matchValue.Equals("Secondly", StringComparison.OrdinalIgnoreCase))
                {
                    return VeventRecurrenceType.Secondly;
                }                
                
                throw new Rfc5545ParseException(string.Format(CultureInfo.InvariantCulture, "Unexpected recurrence type: {0}", matchValue));
            }

            // Reached when no recurrence keyword appears anywhere in the FREQ capture, for example
            // "FREQ=X".
            throw new Rfc5545ParseException(string.Format(CultureInfo.InvariantCulture, "Unable to parse the recurrence type of RRULE:{0}.", freqValue));
        }
    }
}
