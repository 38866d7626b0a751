/*
 * Text tokens for composing and reading RFC 5545 iCalendar data: property prefixes, the line
 * break, rule part names, weekday codes and frequency values.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    internal static class Rfc5545Strings
    {
        /// <summary>
        /// The prefixes include their separators, so a value can be appended directly:
        /// RruleParameter + FrequencyParameter + Weekly gives "RRULE:FREQ=WEEKLY".
        /// </summary>
        public const string DtstartParameter = "DTSTART:";
        public const string DtendParameter = "DTEND:";
        public const string RruleParameter = "RRULE:";
        public const string Crlf = "\r\n";
        public const string FrequencyParameter = "FREQ=";
        public const string BydayParameter = "BYDAY=";
        public const string CommaDelimiter = ",";

        /// <summary>
        /// Two-letter weekday codes go into a BYDAY list joined with CommaDelimiter, for example
        /// "BYDAY=MO,WE".
        /// </summary>
        public const string Monday = "MO";
        public const string Tuesday = "TU";
        public const string Wednesday = "WE";
        public const string Thursday = "TH";
        public const string Friday = "FR";
        public const string Saturday = "SA";
        public const string Sunday = "SU";

        public const string Yearly = "YEARLY";
        public const string Monthly = "MONTHLY";
        public const string Weekly = "WEEKLY";
        public const string Daily = "DAILY";
        public const string Hourly = "HOURLY";
        public const string Minutely = "MINUTELY";
        public const string Secondly = "Secondly";
    }
}
