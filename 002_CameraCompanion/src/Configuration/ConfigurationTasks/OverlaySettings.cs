namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// The text and date/time shown over a camera's video.
    /// </summary>
    public class OverlaySettings
    {
        public OverlaySettings(string overlayText, bool showDateTime, string dateFormat, string timeFormat, bool backgroundColorSupported)
        {
            OverlayText = overlayText;
            ShowDateTime = showDateTime;
            DateFormat = dateFormat;
            TimeFormat = timeFormat;
            BackgroundColorSupported = backgroundColorSupported;
        }

        /// <summary>
        /// The text shown over the video; null when no text is shown.
        /// </summary>
        public string OverlayText { get; private set; }

        public bool ShowOverlayText
        {
            get { return OverlayText != null; }
        }

        public bool ShowDateTime { get; private set; }

        /// <summary>
        /// The date format in the program's notation; empty when the camera's own is used.
        /// </summary>
        public string DateFormat { get; private set; }

        public string TimeFormat { get; private set; }

        public bool BackgroundColorSupported { get; private set; }
    }
}
