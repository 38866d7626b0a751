/*
 * Writes and reads the three-line event text of DTSTART, DTEND and RRULE. It passes each value to
 * the injected date-time and recurrence-rule converters. Parse finds each property independently,
 * so line order does not matter. TryParse turns parse failures into a logged warning and a null
 * result.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    using Telvonex.Core.Logging;

    internal class Rfc5545VeventConverter : IRfc5545VeventConverter
    {
        private readonly IRfc5545DateTimeConverter dateTimeConverter;

        private readonly IRfc5544RecurrenceRuleConverter recurrenceRuleConverter;

        public Rfc5545VeventConverter(IRfc5545DateTimeConverter dateTimeConverter,IRfc5544RecurrenceRuleConverter recurrenceRuleConverter)
        {
            this.dateTimeConverter = dateTimeConverter;
            this.recurrenceRuleConverter = recurrenceRuleConverter;
        }

        /// <summary>
        /// Lines are separated by CRLF, with no line break after RRULE, so the value reads back
        /// through Parse.
        /// </summary>
        public string BuildString(Vevent vevent)
        {
            var buf = new StringBuilder();
            buf.Append("DTSTART:");
            buf.Append(this.dateTimeConverter.BuildString(vevent.StartTime));
            buf.Append("\r\n");
            buf.Append("DTEND:");
            buf.Append(this.dateTimeConverter.BuildString(vevent.EndTime));
            buf.Append("\r\n");
            buf.Append("RRULE:");
            buf.Append(this.recurrenceRuleConverter.BuildString(vevent.Recurrence));
            return buf.ToString();
        }

        /// <summary>
        /// Each property is searched case-insensitively anywhere in the text, and the first
        /// occurrence is used. Errors raised by the inner converters propagate unchanged.
        /// </summary>
        public Vevent Parse(string vevent)
        {
            DateTime? startTime = null;
            DateTime? endTime = null;
            VeventWeeklyRecurrence recurrenceRule = null;

            var dtstart = Rfc5544Regex.GetDtstartExpression.Match(vevent);
            if (dtstart.Success)
            {
                startTime = this.dateTimeConverter.Parse(dtstart.Result(Rfc5544Regex.DtstartMatchPattern));
            }

            var dtend = Rfc5544Regex.GetDtendExpression.Match(vevent);
            if (dtend.Success)
            {
                endTime = this.dateTimeConverter.Parse(dtend.Result(Rfc5544Regex.DtendMatchPattern));
            }

            var rrule = Rfc5544Regex.GetRruleExpression.Match(vevent);
            if (rrule.Success)
            {
                // The RRULE capture ends at the line break, so the rule converter receives text
                // such as FREQ=WEEKLY;BYDAY=MO.
                recurrenceRule = this.recurrenceRuleConverter.Parse(rrule.Result(Rfc5544Regex.RruleMatchPattern));
            }

            // All three properties are required; if any one is missing, the whole event is
            // rejected.
            if (startTime == null || endTime == null || recurrenceRule == null)
            {
                throw new Rfc5545ParseException(string.Format(CultureInfo.InvariantCulture, "Unable to read the DTSTART, DTEND and RRULE parameters from {0}", vevent));
            }

            return new Vevent(startTime.Value, endTime.Value, recurrenceRule);
        }

        /// <summary>
        /// Only Rfc5545ParseException is caught and logged with the input. Other exceptions, such
        /// as ArgumentNullException from Regex.Match on null input, still propagate.
        /// </summary>
        public Vevent TryParse(string rfc5545Vevent)
        {
            Vevent returnValue = null;
            try
            {
                returnValue = this.Parse(rfc5545Vevent);
            }
            catch (Rfc5545ParseException parseException)
            {
                Log.Warn("Failed to parse {0} string: {1}", parseException, rfc5545Vevent);
            }

            return returnValue;
        }
    }
}
