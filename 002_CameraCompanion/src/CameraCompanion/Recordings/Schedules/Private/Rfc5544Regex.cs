/*
 * Holds the shared regular expressions and the ${name} substitution strings the converters use to
 * pull DTSTART, DTEND, RRULE and their parameters out of text. Each pattern captures a named
 * group, and callers read that group by passing the matching substitution string to Match.Result.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System.Text.RegularExpressions;

    internal static class Rfc5544Regex
    {
        /// <summary>
        /// Passed to Match.Result, each ${name} string returns the text of the named group.
        /// </summary>
        public const string CommaDelimitedParamMatchPattern = "${commaparam}";

        private const string GetCommaDelimitedPattern = "(?<commaparam>[^,|$]+)";

        /// <summary>
        /// Inside a character class '|' and '\' are literal, so the capture stops at CR, LF or '|'
        /// and keeps one line's value.
        /// </summary>
        private const string GetDtendPattern = @"dtend:(?<dtend>[^\n|\r\|\r\n]+)";

        private const string GetDtstartPattern = @"dtstart:(?<dtstart>[^\n|\r\|\r\n]+)";

        private const string GetRrulePattern = @"rrule:(?<rrule>[^\n|\r\|\r\n]+)";

        /// <summary>
        /// The class excludes only '$', so the capture runs across semicolons and line breaks to
        /// the end of the input.
        /// </summary>
        private const string GetFreqPattern = @"freq=(?<freq>[^$]+)";

        /// <summary>
        /// The capture stops at the next ';', '|' or '$', which ends BYDAY at the following
        /// parameter.
        /// </summary>
        private const string GetByDayPattern = @"byday=(?<byday>[^;|$]+)";

        private const string GetIntervalPattern = @"interval=(?<interval>[^;|$]+)";

        public const string DtstartMatchPattern = "${dtstart}";

        public const string DtendMatchPattern = "${dtend}";

        public const string RruleMatchPattern = "${rrule}";

        /// <summary>
        /// Unanchored, so it finds a keyword anywhere, including inside other words.
        /// </summary>
        private const string GetRecurrenceTypePattern = @"(?<type>yearly|monthly|weekly|daily|hourly|minutely|secondly)";

        public const string RecurrenceTypeMatchPattern = "${type}";

        public const string FrequencyMatchPattern = "${freq}";

        public const string BydayMatchPattern = "${byday}";

        public const string IntervalMatchPattern = "${interval}";

        /// <summary>
        /// IgnoreCase lets these lowercase patterns match the uppercase names that the converters
        /// write.
        /// </summary>
        public static readonly RegexOptions RegexOptions = RegexOptions.Compiled
                                                           | RegexOptions.CultureInvariant | RegexOptions.Multiline | RegexOptions.IgnoreCase;

        public static readonly Regex GetCommaDelimitedParameterExpression = new Regex(GetCommaDelimitedPattern, RegexOptions);

        public static readonly Regex GetDtstartExpression = new Regex(GetDtstartPattern, RegexOptions);

        public static readonly Regex GetDtendExpression = new Regex(GetDtendPattern, RegexOptions);

        public static readonly Regex GetRruleExpression = new Regex(GetRrulePattern, RegexOptions);

        public static readonly Regex GetFrequencyExpression = new Regex(GetFreqPattern, RegexOptions);

        public static readonly Regex GetBydayExpression = new Regex(GetByDayPattern, RegexOptions);

        public static readonly Regex GetIntervalExpression = new Regex(GetIntervalPattern, RegexOptions);

        public static readonly Regex GetRecurrenceTypeExpression = new Regex(GetRecurrenceTypePattern, RegexOptions);
    }
}
