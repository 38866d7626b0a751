/*
 * Builds Vevent text and reads it back through Parse or TryParse.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    internal interface IRfc5545VeventConverter
    {
        string BuildString(Vevent vevent);

        Vevent Parse(string vevent);

        Vevent TryParse(string rfc5545Vevent);
    }
}
