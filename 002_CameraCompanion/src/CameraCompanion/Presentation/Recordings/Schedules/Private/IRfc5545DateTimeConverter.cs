/*
 * Formats a DateTime as an RFC 5545 date-time string and parses it back.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;

    internal interface IRfc5545DateTimeConverter
    {
        string BuildString(DateTime dateTime);

        DateTime Parse(string rfc5545DateTime);
    }
}
