/*
 * Multi-value converter that maps a value within its minimum and maximum onto a rotation from −54
 * to +54 degrees.
 */
namespace CameraCompanion.Components.Recordings.ToolBar
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class SpeedValuesToAngleConverter : IMultiValueConverter
    {
        private const int TotalAngle = 108;
        private const int AngleOffset = -54;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The bindings must supply Value, Minimum and Maximum in that order as boxed doubles,
            // or the unboxing casts throw; for example, value 5 with range 0 to 10 gives factor
            // 0.5, and 0.5 × 108 − 54 = 0°.
            var value = (double)values[0];
            var minimum = (double)values[1];
            var maximum = (double)values[2];
            var totalInterval = maximum - minimum;
            var distance = value - minimum;
            var factor = distance / totalInterval;
            var result = factor * TotalAngle + AngleOffset;
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; converting an angle back is not supported.
            throw new NotSupportedException();
        }
    }
}
