/*
 * Turns a kilobytes-per-day estimate into a range text, from the estimate up to twice the
 * estimate. It uses GB when the rounded-up lower bound exceeds one GB, MB when the lower bound
 * exceeds one MB, and KB otherwise. GB bounds are rounded up. MB and KB bounds go through
 * TruncateSingulars. Zero shows as a dash with KB per day.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class StorageEstimationConverter : IValueConverter
    {
        private const string UnknownBitrate = "-";
        private const string EstimationLimitsFormat = "{0} - {1} {2}";
        private const string UnknownBitrateFormat = "{0} {1}";

        private const double ConvertThreshold = 1d;
        private const double ByteConvertFactor = 1024d;
        private const double GigabyteFactor = 1024d*1024d;
        private const double UpperLimitFactor = 2d;
        /// <summary>
        /// A factor of one makes the lower bound equal to the input.
        /// </summary>
        private const double LowerLimitFactor = 1d;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            var kilobytesPerDay = (double) value;

            if (kilobytesPerDay == 0)
            {
                return string.Format(culture, UnknownBitrateFormat, UnknownBitrate, Resources.StorageEstimationConverter_KB_per_day);
            }
            
            //Find the magnitude of the data
            var upperLimit = kilobytesPerDay*UpperLimitFactor;
            var lowerLimit = kilobytesPerDay * LowerLimitFactor;

            // Because the lower bound is rounded up before the test, any positive amount up to one
            // GB becomes 1, which is not above the threshold. For example, 10,546,875 KB is 10.06
            // GB, rounded up to 11, with an upper bound of 21, giving "11 - 21" GB.
            var roundedGb = RoundUp(lowerLimit / GigabyteFactor);

            if (roundedGb > ConvertThreshold)
            {
                var roundedGbLimit = RoundUp(upperLimit / GigabyteFactor);
                return string.Format(culture, EstimationLimitsFormat, roundedGb, roundedGbLimit, Resources.StorageEstimationConverter_GB_per_day);
            }
            
            // For example, 500,000 KB falls through the GB test (it rounds up to 1) and gives
            // 488.28 MB. That is shown as 480, and the upper 976.56 as 970.
            var roundedMb = lowerLimit / ByteConvertFactor;
            if (roundedMb > ConvertThreshold)
            {
                var roundedMbLimit = TruncateSingulars(upperLimit / ByteConvertFactor);
                return string.Format(culture, EstimationLimitsFormat, TruncateSingulars(roundedMb), roundedMbLimit, Resources.StorageEstimationConverter_MB_per_day);
            }

            // For example, 800 KB gives 0.78 MB, so the output is 800 - 1600 in KB.
            return string.Format(culture, EstimationLimitsFormat, TruncateSingulars(lowerLimit), TruncateSingulars(upperLimit), Resources.StorageEstimationConverter_KB_per_day);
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
        /// Values above 10 lose their last digit, so 488.28 becomes 480. Values of 10 or less are
        /// rounded by Math.Round, which by default rounds halves to even, so 2.5 becomes 2.
        /// </summary>
        private static double TruncateSingulars(double value)
        {
            //Truncate the tens if value is bigger than 10
            if (value > 10)
            {
                return Math.Truncate(value/10)*10;
            }

            //Round to integer
            return Math.Round(value);

        }
    }
}
