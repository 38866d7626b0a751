using System;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    /// <summary>
    /// Logic for creating weekday name strings.
    /// </summary>
    public interface IDayOfWeekNameBuilder
    {
        /// <summary>
        /// Returns a short string (e.g. "Fr") describing the weekday.
        /// <para>
        /// The abbreviation is determined by language, where some may use two letters while others may
        /// use more letters for viewing reasons.
        /// </para>
        /// </summary>
        /// <param name="day">The day to be made into an abbreviation.</param>
        /// <returns>An abbreviation of the weekday.</returns>
        string MakeWeekdayAbbreviation(DayOfWeek day);
    }
}
