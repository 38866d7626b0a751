/*
 * Centres a tick label on its tick in a multi-binding by subtracting half the label's rendered
 * width from the tick offset, e.g. offset 300 and width 40 give 280. Only one-way binding works,
 * since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CameraCompanion.Components.Recordings.Timeline
{
    public class TickTextOffsetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // While any input is still null or unset, Binding.DoNothing keeps the target's current
            // value instead of failing the double casts.
            if (values.Any(value => value == null || value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var offset = (double) values[0];
            var actualWidth = (double) values[1];
            return offset - (actualWidth/2.0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
