/*
 * One-way converter that shows a daily storage estimate, given in kilobytes, as a range from the
 * estimate to twice the estimate. The unit is picked from the lower bound: gigabytes with both
 * ends rounded up, otherwise megabytes, otherwise kilobytes, with the two smaller units trimmed by
 * TruncateSingulars.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.Bitrate
{
    internal class StorageEstimationConverter : IValueConverter
    {
        private const string UnknownBitrate = "-";
        private const string EstimationLimitsFormat = "{0} - {1} {2}";
        private const string UnknownBitrateFormat = "{0} {1}";

        private const double ConvertThreshold = 1;
        private const double ByteConvertFactor = 1024;
        /// <summary>
        /// 1024 * 1024 kilobytes per gigabyte.
        /// </summary>
        private const double GigabyteFactor = 1024 * 1024;
        private const double UpperLimitFactor = 2;
        private const double LowerLimitFactor = 1;


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            var estimatedStoragePerDay = (double)value;
            // Zero is shown as a dash with the kilobytes-per-day unit.
            if (estimatedStoragePerDay == 0)
            {
                return string.Format(culture, UnknownBitrateFormat, UnknownBitrate, Resources.StorageEstimationConverter_KB_per_day);
            }

            var upperLimitInKilobytes = estimatedStoragePerDay * UpperLimitFactor;
            var lowerLimitInKilobytes = estimatedStoragePerDay * LowerLimitFactor;

            // A ceiling followed by a strict greater-than test means gigabytes are used only when
            // the lower bound exceeds 1,048,576 KB; e.g. 10,546,875 KB gives 11 - 21 GB.
            var lowerLimitValueInGb = RoundUp(lowerLimitInKilobytes / GigabyteFactor);
            if (lowerLimitValueInGb > ConvertThreshold)
            {
                var upperLimitInGb = RoundUp(upperLimitInKilobytes / GigabyteFactor);
                return string.Format(culture, EstimationLimitsFormat, lowerLimitValueInGb, upperLimitInGb, Resources.StorageEstimationConverter_GB_per_day);
            }

            var lowerLimitValueInMb = lowerLimitInKilobytes / ByteConvertFactor;
            // E.g. 5000 KB gives 4.88 MB, which is over 1, so the result is 5 - 10 MB.
            if (lowerLimitValueInMb > ConvertThreshold)
            {
                var upperLimitInMb = TruncateSingulars(upperLimitInKilobytes / ByteConvertFactor);
                return string.Format(culture, EstimationLimitsFormat, TruncateSingulars(lowerLimitValueInMb), upperLimitInMb, Resources.StorageEstimationConverter_MB_per_day);
            }

            // E.g. 300 KB gives 300 - 600 KB.
            return string.Format(culture, EstimationLimitsFormat, TruncateSingulars(lowerLimitInKilobytes), TruncateSingulars(upperLimitInKilobytes), Resources.StorageEstimationConverter_KB_per_day);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static double RoundUp(double value)
        {
            return Math.Ceiling(value);
        }

        /// <summary>
        /// Values above 10 are cut down to a multiple of ten, e.g. 47.3 to 40; smaller ones round
        /// to the nearest whole number, with midpoints going to the even number.
        /// </summary>
        private static double TruncateSingulars(double value)
        {
            if (value > 10)
            {
                var removedSingulars = Math.Truncate(value / 10);
                return removedSingulars * 10;
            }

            return Math.Round(value);
        }
    }
}
