namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp
{
    /// <summary>
    /// Where a device takes its time from.
    /// </summary>
    public class DeviceNtpConfig
    {
        public DeviceNtpConfig(bool isConfigured, bool isUsingDefaultNtp, string customNtpAddress)
        {
            IsConfigured = isConfigured;
            IsUsingDefaultNtp = isUsingDefaultNtp;
            CustomNtpAddress = isUsingDefaultNtp ? null : customNtpAddress;
        }

        /// <summary>
        /// The device was read and takes its time from an NTP server.
        /// </summary>
        public bool IsConfigured { get; private set; }

        public bool IsUsingDefaultNtp { get; private set; }

        public bool IsUsingCustomNtp
        {
            get { return !IsUsingDefaultNtp && !string.IsNullOrWhiteSpace(CustomNtpAddress); }
        }

        public string CustomNtpAddress { get; private set; }
    }
}
