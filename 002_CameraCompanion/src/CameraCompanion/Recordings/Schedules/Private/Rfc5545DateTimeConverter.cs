/*
 * Formats and parses timestamps as yyyyMMddTHHmmss with the invariant culture. Parsing accepts
 * only that exact form and raises Rfc5545ParseException on empty or malformed input.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;
    using System.Globalization;

    internal class Rfc5545DateTimeConverter : IRfc5545DateTimeConverter
    {
        /// <summary>
        /// The backslash makes T a literal character. The format has no zone suffix, so a value
        /// ending in Z fails to parse.
        /// </summary>
        private const string Rfc5545DateTimeFormat = @"yyyyMMdd\THHmmss";

        private static string[] formats = new string[0];

        /// <summary>
        /// The one-element format array is filled on first access and reused afterwards.
        /// </summary>
        private static string[] Rfc5545DateTimePatterns
        {
            get
            {
                if (formats.Length == 0)
                {
                    formats = new[] { Rfc5545DateTimeFormat };
                }

                return formats;
            }
        }

        public string BuildString(DateTime dateTime)
        {
            // The Kind of the value is not written, so UTC and local times with the same clock
            // reading produce the same text.
            return dateTime.ToString(Rfc5545DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
        }

        public DateTime Parse(string rfc5545DateTime)
        {
            DateTime parsedDateTime;

            if (!string.IsNullOrEmpty(rfc5545DateTime))
            {
                try
                {
                    // With DateTimeStyles.None the result has Kind Unspecified.
                    parsedDateTime = DateTime.ParseExact(rfc5545DateTime, Rfc5545DateTimePatterns, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                }
                catch (FormatException e)
                {
                    throw new Rfc5545ParseException(string.Format(CultureInfo.InvariantCulture, "Failed to parse the string {0}.", rfc5545DateTime), e);
                }
            }
            else
            {
                throw new Rfc5545ParseException("Cannot parse a string that is null or empty.");
            }

            return parsedDateTime;
        }
    }
}
