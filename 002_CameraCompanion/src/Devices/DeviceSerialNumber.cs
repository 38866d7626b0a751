/*
 * Value type for a camera serial number that must be exactly twelve hexadecimal characters. The
 * constructor checks the input before storing it, and letter case is kept as given. Equality,
 * hashing, the string conversion and IsEmpty all work on the upper-cased text from ToString, so
 * serials that differ only in letter case compare equal. A default instance has no stored text and
 * reports the EmptySerialsNumber constant instead.
 */
using Telvonex.Core.Contracts;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace CameraCompanion.Devices
{
    public struct DeviceSerialNumber
    {
        private const string EmptySerialsNumber = "000000000000";
        private const int SerialNumberLength = 12;
        private readonly string serialNumber;
        /// <summary>
        /// Anchored at both ends, so a single non-hex character anywhere fails the match; the
        /// length check before it enforces the count.
        /// </summary>
        private static readonly Regex OnlyHexadecimalCharactersRegex = new Regex("^[a-fA-F0-9]+$");

        public static readonly DeviceSerialNumber Empty = new DeviceSerialNumber();

        public DeviceSerialNumber(string serialNumber)
        {
            // All three checks run before assignment, so a constructed instance always holds
            // twelve hex characters.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.Requires(serialNumber.Length == SerialNumberLength);
            Parameter.Requires(IsOnlyHexadecimalCharacters(serialNumber));

            this.serialNumber = serialNumber;
        }

        public bool IsEmpty
        {
            // A default instance and one constructed from the constant's text both count as empty,
            // because only the text is compared.
            get { return ToString() == EmptySerialsNumber; }
        }

        public static implicit operator string(DeviceSerialNumber deviceSerialNumber)
        {
            return deviceSerialNumber.ToString();
        }

        public override bool Equals(object obj)
        {
            return ToString() == obj.ToString();
        }

        public override int GetHashCode()
        {
            // Only the first four UTF-8 bytes of the upper-cased text feed the hash, so serials
            // sharing their first four characters share a hash code.
            return BitConverter.ToInt32(Encoding.UTF8.GetBytes(ToString()), 0);
        }

        public static bool operator ==(DeviceSerialNumber first, DeviceSerialNumber second)
        {
            return first.ToString() == second.ToString();
        }

        public static bool operator !=(DeviceSerialNumber first, DeviceSerialNumber second)
        {
            return !(first == second);
        }

        public override string ToString()
        {
            // The field is null only for a default struct, such as Empty, which never ran the
            // constructor.
            if (serialNumber != null)
            {
                return serialNumber.ToUpperInvariant();
            }

            return EmptySerialsNumber;
        }

        private static bool IsOnlyHexadecimalCharacters(string cameraSerialNumber)
        {
            return OnlyHexadecimalCharactersRegex.IsMatch(cameraSerialNumber);
        }
    }
}
