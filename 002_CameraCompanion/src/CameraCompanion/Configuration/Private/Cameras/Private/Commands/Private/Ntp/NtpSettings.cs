namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp
{
    /// <summary>
    /// Contains information about cameras NTP settings.
    /// </summary>
    internal class NtpSettings
    {
        /// <summary>
        /// The flags are not checked against each other. All flags false with a non-null address
        /// means the cameras use different custom servers, or a mix of default and custom.
        /// </summary>
        public NtpSettings(bool isUsingDefaultNtp, bool isUsingCustomNtp = false, bool isUsingSameCustomNtp = false, string customNtpAddress = null)
        {
            IsAllCamerasUsingDefaultNtp = isUsingDefaultNtp;
            IsAllCamerasUsingCustomNtp = isUsingCustomNtp;
            IsAllCamerasUsingSameCustomNtp = isUsingSameCustomNtp;
            // This stays null unless some configured camera uses a custom server.
            CustomNtpAddress = customNtpAddress;
        }

        /// <summary>
        /// Gets a value indicating whether all cameras are using default NTP server.
        /// </summary>
        public bool IsAllCamerasUsingDefaultNtp { get; private set; }

        /// <summary>
        /// Gets a value indicating whether all cameras are using custom NTP server.
        /// </summary>
        public bool IsAllCamerasUsingCustomNtp { get; private set; }

        /// <summary>
        /// Gets a value indicating whether all cameras are using same custom NTP server.
        /// </summary>
        public bool IsAllCamerasUsingSameCustomNtp { get; private set; }

        /// <summary>
        /// Gets the address for the custom NTP server.
        /// </summary>
        public string CustomNtpAddress { get; private set; }
    }
}
