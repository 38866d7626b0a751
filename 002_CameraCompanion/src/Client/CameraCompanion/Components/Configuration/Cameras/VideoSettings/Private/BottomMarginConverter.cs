/*
 * Converts a bound pair of doubles, a bottom position and a view height, into a Thickness that has
 * only a negative bottom margin. Converting back always throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal class BottomMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If the values array is null or does not hold exactly two values, the target is left
            // unchanged.
            if (values == null || values.Count() != 2)
            {
                return Binding.DoNothing;
            }

            // Both values must be boxed doubles, or the unboxing casts throw.
            var panoramaProjectionBottomPosition = (double)values[0];
            var viewHeight = (double)values[1];

            // For example, 0.25 and 400 give a bottom margin of -100.
            return new Thickness(0, 0, 0, -1 * panoramaProjectionBottomPosition * viewHeight);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
