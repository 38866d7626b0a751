using System.Globalization;
using Telvonex.Core.Contracts;
// using CameraCompanion.Framework; (no such namespace in the tree; nothing here needs it)

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// This is the time format exchange object.
    /// </summary>
    public class OverlayTimeFormat
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayTimeFormat"/> class.
        /// </summary>
        /// <param name="timeFormat">The time format.</param>
        public OverlayTimeFormat(string timeFormat)
        {
            // Null, empty and whitespace-only formats are rejected, so TimeFormat always holds
            // visible text.
            Parameter.RequiresNotNullOrWhiteSpace(timeFormat, "timeFormat");
            this.TimeFormat = timeFormat;
        }

        /// <summary>
        /// Gets the time format text.
        /// </summary>
        public string TimeFormatText
        {
            // Formatted with CurrentCulture at call time, not CurrentUICulture as
            // OldestRecordingHelper uses.
            get { return string.Format(CultureInfo.CurrentCulture, Properties.Resources.OverlayTimeFormat, TimeFormat); }
        }

        /// <summary>
        /// Gets the time format.
        /// </summary>
        public string TimeFormat { get; private set; }

        /// <summary>
        /// Helps us to draw the most readable display name.
        /// </summary>
        /// <returns>The time format text.</returns>
        public override string ToString()
        {
            // Lists that display items through ToString show the localized text rather than the
            // type name.
            return TimeFormatText;
        }
    }
}
