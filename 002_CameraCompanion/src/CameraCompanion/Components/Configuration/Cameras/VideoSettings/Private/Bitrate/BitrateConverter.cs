/*
 * One-way WPF converter that formats a bitrate in bits as text, choosing megabits, kilobits or
 * plain bits so that the number shown reaches that unit's threshold.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.Bitrate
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
            // The bound value must be a boxed double; any other boxed type makes this cast throw.
            var bitrateInBits = (double) value;

            // Zero is shown as a dash with the kilobit unit rather than as 0.
            if (bitrateInBits == 0)
            {
                return string.Format(culture, Format, UnknownBitrate, Resources.BitrateConverter_Kbps);
            }

            // Rounding happens before the threshold test, e.g. 1,500,000 becomes 1.5 Mbps, while
            // 250,000 gives 0.25, falls through and shows as 250 kbps.
            var roundedMegabit = Math.Round(bitrateInBits / OneMillion, FractionalDigits);
            if (roundedMegabit >= MegabitThreshold)
            {
                return string.Format(culture, Format, roundedMegabit, Resources.BitrateConverter_Mbps);
            }

            var roundedKilobit = Math.Round(bitrateInBits / OneThousand, FractionalDigits);
            if (roundedKilobit >= KilobitThreshold)
            {
                return string.Format(culture, Format, roundedKilobit, Resources.BitrateConverter_Kbps);
            }

            // Below 0.1 kilobits after rounding, e.g. 50 bits gives 0.05, so the raw bit count is
            // shown.
            return string.Format(culture, Format, Math.Round(bitrateInBits, FractionalDigits), Resources.BitrateConverter_bps);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
