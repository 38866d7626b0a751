using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CameraCompanion.Common.UI.Converters
{
    internal class WidthAggregationConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the values.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any input is missing or unset, the target keeps its current value.
            if (values.Any(value => value == null || value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            // Returns the largest positive input. For example, 0, 120 and 80 give 120. Max
            // compares the original objects, so they must share a comparable type. If no input is
            // positive, Max yields null and the update is skipped.
            return values.Where(value => System.Convert.ToInt32(value, CultureInfo.InvariantCulture) > 0)
                         .Max()
                   ??
                   Binding.DoNothing;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
