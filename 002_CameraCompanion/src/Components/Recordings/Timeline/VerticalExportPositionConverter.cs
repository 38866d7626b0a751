/*
 * Multi-binding converter that multiplies an int by a double; for example, 3 and 24.5 give 73.5.
 * The first value must be boxed as an int, or the cast throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CameraCompanion.Components.Recordings.Timeline
{
    public class VerticalExportPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns Binding.DoNothing unless exactly two non-null, set values arrive.
            // ConvertBack is unsupported.
            if (values.Length != 2 || values.Any(value => value == null || value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var start = (int)values[0];
            var async = (double)values[1];

            return start * async;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
