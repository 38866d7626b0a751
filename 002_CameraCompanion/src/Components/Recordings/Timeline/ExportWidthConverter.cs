/*
 * Multi-binding converter that gives the absolute distance between two double values, so either
 * order works; for example, start 300 and end 120 give 180.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CameraCompanion.Components.Recordings.Timeline
{
    public class ExportWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Unless exactly two non-null, set values arrive, this returns Binding.DoNothing and
            // the target keeps its value. The converter is one-way only.
            if (values.Length != 2 || values.Any(value => value == null || value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var start = (double)values[0];
            var end = (double)values[1];

            return Math.Abs(start - end);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
