using System;

namespace CameraCompanion.Common.UI.ValidationRules
{
    /// <summary>
    /// An NTP server address: a host name or an IP address, not the unset 0.0.0.0.
    /// </summary>
    public class NtpAddressValidator
    {
        public bool Validate(string address)
        {
            if (string.IsNullOrWhiteSpace(address) || address.Trim() == "0.0.0.0")
            {
                return false;
            }

            return Uri.CheckHostName(address.Trim()) != UriHostNameType.Unknown;
        }
    }
}
