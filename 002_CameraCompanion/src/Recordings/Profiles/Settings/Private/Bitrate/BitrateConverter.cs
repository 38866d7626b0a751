/*
 * Formats a bits-per-second value for display. It uses Mbps from one megabit up, kbps from 0.1
 * kilobit, and bps below that, rounding each to two decimals. Zero is shown as a dash with kbps.
 * The conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class BitrateConverter : IValueConverter
    {
        private const string UnknownBitrate = "-";
        private const string Format = "{0} {1}";

        private const double OneMillion = 1000000;
        private const double OneThousand = 1000;
        private const double MegabitThreshold = 1;
        private const double KilobitThreshold = 0.1;
        private const int FractionalDigits = 2;
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }
            
            // A value that is not a boxed double makes this unboxing cast throw
            // InvalidCastException.
            var bitsPerSecond = (double) value;

            if (bitsPerSecond == 0)
            {
                return string.Format(culture, Format, UnknownBitrate, Resources.BitrateConverter_Kbps);
            }
            
            // The value is rounded before it is compared. For example, 2,345,678 becomes 2.35
            // Mbps, and 999,996 rounds to 1.0 and so also shows as 1 Mbps rather than kbps.
            var megabits = Math.Round(bitsPerSecond / OneMillion, FractionalDigits);
            if (megabits >= MegabitThreshold)
            {
                return string.Format(culture, Format, megabits, Resources.BitrateConverter_Mbps);
            }

            // For example, 456,789 gives 0.46 megabits, below the threshold, so it is shown as
            // 456.79 kbps.
            var kilobits = Math.Round(bitsPerSecond / OneThousand, FractionalDigits);
            if (kilobits >= KilobitThreshold)
            {
                return string.Format(culture, Format, kilobits, Resources.BitrateConverter_Kbps);
            }

            // For example, 50 gives 0.05 kilobits, below 0.1, so it is shown as 50 bps.
            return string.Format(culture, Format, Math.Round(bitsPerSecond, FractionalDigits), Resources.BitrateConverter_bps);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
