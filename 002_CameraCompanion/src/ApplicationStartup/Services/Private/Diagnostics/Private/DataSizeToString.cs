/*
 * Formats a byte count as short text in binary units. It picks the largest unit the value reaches
 * and uses fewer decimals as the number grows.
 */
using System.Globalization;
using Telvonex.Core.Contracts;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal static class DataSizeToString
    {
        public static string FromBytes(long size)
        {
            // Checked before the cast because a negative value cast to ulong would wrap to a huge
            // size.
            Parameter.Requires(size >= 0, "The size must not be negative.");
            return FromBytes((ulong)size);
        }
        public static string FromBytes(int size)
        {
            Parameter.Requires(size >= 0, "The size must not be negative.");
            return FromBytes((ulong)size);
        }
        public static string FromBytes(ulong size)
        {
            const double TiB = 1024.0 * 1024 * 1024 * 1024;
            const double GiB = 1024.0 * 1024 * 1024;
            const double MiB = 1024.0 * 1024;
            const double KiB = 1024.0;

            // The thresholds are powers of 1024 under the labels KB, MB, GB and TB. For example,
            // 1536 bytes is 1.5 KiB and prints as 1.50 KB.
            if (size >= 1024UL*1024*1024*1024)
            {
                var sizeTiB = size/TiB;
                return string.Format(CultureInfo.InvariantCulture, "{0} TB", GetFractionString(sizeTiB));
            }
            if (size >= 1024*1024*1024)
            {
                var sizeGiB = size / GiB;
                return string.Format(CultureInfo.InvariantCulture, "{0} GB", GetFractionString(sizeGiB));
            }
            if (size >= 1024*1024)
            {
                var sizeMiB = size/MiB;
                return string.Format(CultureInfo.InvariantCulture, "{0} MB", GetFractionString(sizeMiB));
            }
            if (size >= 1024)
            {
                var sizeKiB = size / KiB;
                return string.Format(CultureInfo.InvariantCulture, "{0} KB", GetFractionString(sizeKiB));
            }
            // Below 1024 the exact integer count is printed with no decimals, for example 512 B.
            return string.Format(CultureInfo.InvariantCulture, "{0} B", size);
        }

        private static string GetFractionString(double d)
        {
            return d.ToString(GetFractionFormatString(d), CultureInfo.InvariantCulture);
        }

        private static string GetFractionFormatString(double d)
        {
            // Keeps about three significant digits: 150.4 gives 150, 10.52 gives 10.5, and 1.5
            // gives 1.50.
            if (d >= 100)
            {
                return "F0";
            }
            if (d >= 10)
            {
                return "F1";
            }
            return "F2";
        }
    }
}
