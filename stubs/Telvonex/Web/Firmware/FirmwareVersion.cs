// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Firmware): a firmware version (major.minor[.build[.revision]]).
using System;

namespace Telvonex.Web.Firmware
{
    public sealed class FirmwareVersion : IComparable<FirmwareVersion>, IEquatable<FirmwareVersion>
    {
        private readonly Version version;

        /// <summary>Reads "9.80.3"; a <see cref="FormatException"/>, <see cref="ArgumentException"/> or
        /// <see cref="ArgumentOutOfRangeException"/> when the text is no version.</summary>
        public FirmwareVersion(string version)
        {
            this.version = Version.Parse(version);
        }

        public static bool operator <(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) < 0;

        public static bool operator >(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) > 0;

        public static bool operator <=(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) <= 0;

        public static bool operator >=(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) >= 0;

        public int CompareTo(FirmwareVersion other) => Compare(this, other);

        public bool Equals(FirmwareVersion other) => other != null && version.Equals(other.version);

        public override bool Equals(object obj) => Equals(obj as FirmwareVersion);

        public override int GetHashCode() => version.GetHashCode();

        public override string ToString() => version.ToString();

        private static int Compare(FirmwareVersion left, FirmwareVersion right)
        {
            if (ReferenceEquals(left, right))
            {
                return 0;
            }

            return left == null ? -1 : right == null ? 1 : left.version.CompareTo(right.version);
        }
    }
}
